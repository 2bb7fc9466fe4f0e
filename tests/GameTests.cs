/*
 * Drives the game loop, the controllers, players, cursor, message queue, windows and buttons.
 * Input comes from the static Keyboard, Mouse and GamePad states that the tests set directly;
 * every test shares them, so a test that touches input calls Engine.ResetInput before and after.
 * The small subclasses here count or record the calls the engine makes into them, so a test can
 * check how often and in which order each part is reached.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SybeVan.Xna;
using SybeVan.Xna.Descriptors.UI;
using SybeVan.Xna.ui;
using Xunit;

namespace SybeVan.Tests
{
    /// <summary>
    /// 004: the game loop, input and players, and the UI.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Records each engine call in order; Init notes whether the sprite batch already exists,
        /// and Update and Draw skip the base so only the call is kept.
        /// </summary>
        private class CountingSprite : TW2DSprite
        {
            public List<string> Calls = new List<string>();
            public override bool Init() { Calls.Add("Init:" + (ResMgr.SpriteBatch != null)); return base.Init(); }
            public override void Update(GameTime p_GT) { Calls.Add("Update"); }
            public override void Draw(GameTime p_GT) { Calls.Add("Draw"); }
        }

        /// <summary>
        /// Counts its updates and still calls the base, so its controller keeps reading input.
        /// </summary>
        private class CountingPlayer : TWPlayer
        {
            public int Updates;
            public CountingPlayer() : base(TWControllerType.Keyboard) { }
            public override void Update(GameTime p_GT) { Updates++; base.Update(p_GT); }
        }

        /// <summary>
        /// Both players and the sprite are created before base.Initialize. The test then finds the
        /// first player as MainPlayer and both in TWObject.Players in creation order, and finds
        /// that the sprite's Init already had a sprite batch.
        /// </summary>
        private class LoopGame : TWGame
        {
            public CountingSprite Sprite = new CountingSprite();
            public CountingPlayer First, Second;
            public bool SameDevice;
            public int Frames;

            protected override void Initialize()
            {
                First = new CountingPlayer();
                Second = new CountingPlayer();
                TWObject.UIMgr.Add(Sprite);
                base.Initialize();
                // Read after base.Initialize, once the graphics device exists.
                SameDevice = TWObject.GfxDevice == TWObject.GfxMgr.GraphicsDevice && TWObject.GfxDevice != null;
            }

            protected override void Update(GameTime p_GT)
            {
                base.Update(p_GT);
                // Exit on the fifth update, so each counter below reads 5.
                if (++Frames == 5)
                    Exit();
            }
        }

        [Fact]
        public void GameLoop_RunsUiAudioAndEveryPlayer()
        {
            Engine.ResetInput();
            using (LoopGame l_Game = new LoopGame())
            {
                l_Game.Content.RootDirectory = PlayerProcess.TempDir();
                l_Game.Run();
                Assert.True(l_Game.SameDevice);
                Assert.Same(l_Game.First, TWObject.MainPlayer);
                Assert.Equal(new[] { l_Game.First, l_Game.Second }, TWObject.Players);
                Assert.Equal(5, l_Game.First.Updates);
                Assert.Equal(5, l_Game.Second.Updates);
                Assert.Equal("Init:True", l_Game.Sprite.Calls[0]);
                Assert.Equal(new[] { "Update", "Draw" }, l_Game.Sprite.Calls.GetRange(1, 2));
                Assert.Equal(5, l_Game.Sprite.Calls.FindAll(c => c == "Update").Count);
            }
        }

        [Fact]
        public void Controller_KeyboardMovesAndClampsToItsRect()
        {
            Engine.ResetInput();
            TWController l_Ctrl = new TWController(TWControllerType.Keyboard);
            // The rect allows X from 0 to 2 and Y from -5 to 5.
            l_Ctrl.BoundingRect = new Rectangle(0, -5, 2, 10);
            Keyboard.SetKey(Keys.Right, true);
            Keyboard.SetKey(Keys.Left, true);
            Keyboard.SetKey(Keys.Up, true);
            Keyboard.SetKey(Keys.LeftControl, true);
            l_Ctrl.Update();
            // Left wins over Right: X would be -1 and is clamped to the rect's left.
            Assert.Equal(-1f, l_Ctrl.DX);
            Assert.Equal(0f, l_Ctrl.X);
            // Up raises Y by 1 and LeftControl acts as the A button.
            Assert.Equal(1f, l_Ctrl.Y);
            Assert.True(l_Ctrl.ABtn);
            Keyboard.SetKey(Keys.Left, false);
            // Right alone for five updates: X would reach 5 and is held at 2; Y would reach 6 and
            // is held at 5, the rect's bottom.
            for (int i = 0; i < 5; i++)
                l_Ctrl.Update();
            Assert.Equal(2f, l_Ctrl.X);
            Assert.Equal(5f, l_Ctrl.Y);
            Engine.ResetInput();
        }

        [Fact]
        public void Controller_MouseGivesDeltasFromTheRecentredCursor()
        {
            Engine.ResetInput();
            TWController l_Ctrl = new TWController(TWControllerType.Mouse);
            Mouse.SetState(new MouseState(300, 300, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            l_Ctrl.Update();
            Mouse.SetState(new MouseState(310, 295, 120, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            // The first update set the baseline at (300, 300); this one reads 10 right and 5 up
            // from it, the wheel's 120 comes out negated as DAltX, and the left button is A.
            l_Ctrl.Update();
            Assert.Equal(10f, l_Ctrl.DX);
            Assert.Equal(-5f, l_Ctrl.DY);
            Assert.Equal(-120f, l_Ctrl.DAltX);
            Assert.True(l_Ctrl.ABtn);
            // The controller puts the cursor back at 300, so the next delta starts again from
            // there; GetMousePos scales the two axes differently, giving 0.3 and 0.375 from the
            // same 300.
            Assert.Equal(300, Mouse.GetState().X);
            Assert.Equal(new Vector2(0.3f, 0.375f), TWController.GetMousePos());
            Engine.ResetInput();
        }

        [Fact]
        public void Controller_PadReadsItsOwnIndexAndWizzes()
        {
            Engine.ResetInput();
            GamePad.SetState(PlayerIndex.Two, new GamePadState(new GamePadThumbSticks(new Vector2(0.5f, 0.25f), Vector2.Zero),
                new GamePadTriggers(0.8f, 0.2f), new GamePadButtons(Buttons.A | Buttons.Start), new GamePadDPad(ButtonState.Pressed, 0, 0, 0)));
            TWPlayer l_Player = new TWPlayer(TWControllerType.Pad2);
            TWController l_Ctrl = l_Player.Controller;
            l_Ctrl.Update();
            Assert.Equal(PlayerIndex.Two, l_Player.Index);
            Assert.True(l_Player.IsControllerConnected());
            // The triggers act as buttons: 0.8 on the left counts as pressed, 0.2 on the right
            // does not.
            Assert.True(l_Ctrl.ABtn && l_Ctrl.StartBtn && l_Ctrl.LBtn && !l_Ctrl.RBtn);
            // The stick's Y comes out negated as Y but keeps its sign as DY, and the pressed D-pad
            // up gives DPadY -1.
            Assert.Equal(0.5f, l_Ctrl.X);
            Assert.Equal(-0.25f, l_Ctrl.Y);
            Assert.Equal(0.25f, l_Ctrl.DY);
            Assert.Equal(-1, l_Ctrl.DPadY);
            // Wizz sets both motors of the pad to half strength; StopWizz sets them back to zero.
            l_Ctrl.Wizz();
            Assert.Equal(new Vector2(0.5f, 0.5f), GamePad.GetVibration(PlayerIndex.Two));
            l_Ctrl.StopWizz();
            Assert.Equal(Vector2.Zero, GamePad.GetVibration(PlayerIndex.Two));

            // A pad that is not connected keeps its last values.
            TWController l_Pad3 = new TWController(TWControllerType.Pad3);
            l_Pad3.Update();
            Assert.False(l_Pad3.IsConnected);
            Assert.False(l_Pad3.ABtn);
            Engine.ResetInput();
        }

        [Fact]
        public void Controller_StaticQueriesFindWhoPressed()
        {
            Engine.ResetInput();
            Assert.Equal(TWControllerType.NoOne, TWController.WhoPressedAButton());
            Assert.False(TWController.AnyonePressStart());
            // Pad3 presses A and Back with its stick full left, while the keyboard holds Space and
            // Down.
            GamePad.SetState(PlayerIndex.Three, new GamePadState(new GamePadThumbSticks(new Vector2(-1, 0), Vector2.Zero), new GamePadTriggers(), new GamePadButtons(Buttons.A | Buttons.Back), new GamePadDPad()));
            Keyboard.SetKey(Keys.Space, true);
            Keyboard.SetKey(Keys.Down, true);
            // With the pad and the keyboard both pressing A, the pad is the one reported.
            Assert.Equal(TWControllerType.Pad3, TWController.WhoPressedAButton());
            Assert.Equal(TWControllerType.Pad3, TWController.WhoPressedBackButton());
            Assert.True(TWController.AnyonePressLeft());
            Assert.True(TWController.AnyonePressDown());
            Assert.False(TWController.AnyonePressUp());
            GamePad.SetState(PlayerIndex.Three, new GamePadState());
            // Once the pad is cleared, the keyboard's Space is reported as A; neither Space nor
            // Down counts as Back.
            Assert.Equal(TWControllerType.Keyboard, TWController.WhoPressedAButton());
            Assert.False(TWController.AnyonePressBack());
            Engine.ResetInput();
        }

        [Fact]
        public void Player_CanBuyTheGameOnlyInTrial()
        {
            TWPlayer l_Player = new TWPlayer(TWControllerType.Keyboard);
            // The setup simulates trial mode and CanBuyTheGame follows it; the finally restores
            // trial mode for the tests that run after.
            Assert.True(Guide.IsTrialMode);
            Assert.True(l_Player.CanBuyTheGame());
            try
            {
                Guide.SimulateTrialMode = false;
                Assert.False(l_Player.CanBuyTheGame());
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void Cursor_FollowsTheMainPlayerWithinItsRect()
        {
            Engine.Run(p_Game =>
            {
                // The player is made before the cursor's Init, which takes that player's
                // controller.
                TWPlayer l_Player = new TWPlayer(TWControllerType.Keyboard);
                TWCursor l_Cursor = new TWCursor { BoundingRect = new Rectangle(0, 0, 25, 100) };
                l_Cursor.Init();
                Assert.Same(l_Player.Controller, l_Cursor.Controller);
                Keyboard.SetKey(Keys.Right, true);
                Keyboard.SetKey(Keys.Down, true);
                // The player reads its controller once; each of the four cursor updates then moves
                // by the same held input, 10 per axis.
                l_Player.Update(Engine.Time(0));
                l_Cursor.Update(Engine.Time(0));
                Assert.Equal(new Vector2(10, 10), l_Cursor.Position);
                for (int i = 0; i < 3; i++)
                    l_Cursor.Update(Engine.Time(0));
                // Three more steps would reach (40, 40); X is held at the rect's width of 25 while
                // Y fits within 100.
                Assert.Equal(new Vector2(25, 40), l_Cursor.Position);
                Engine.ResetInput();
            });
        }

        /// <summary>
        /// Tags each call with the update count at that moment, so the test reads a timeline of
        /// when messages were shown and hidden.
        /// </summary>
        private class Handler : TWIMessageHandler
        {
            public int Updates;
            public List<string> Events = new List<string>();
            public int ShowMessage(TWMessage p_Msg) { Events.Add(Updates + ":show " + p_Msg.Title + "/" + p_Msg.Message); return 2; }
            public int HideMessage() { Events.Add(Updates + ":hide"); return 1; }
        }

        [Fact]
        public void MessageMgr_ShowsQueuedMessagesOneByOne()
        {
            TWMessageMgr l_Mgr = new TWMessageMgr { MessageDuration = 3 };
            Handler l_Handler = new Handler();
            l_Mgr.SetHandler(l_Handler);
            l_Mgr.ShowMessage("first", 0);
            l_Mgr.ShowMessage("Title", "second", 1);
            for (l_Handler.Updates = 1; l_Handler.Updates <= 12; l_Handler.Updates++)
                l_Mgr.Update(Engine.Time(0));
            // The second message is shown only after the first is hidden: first shown on update 1
            // and hidden on 8, the next shown on 10.
            Assert.Equal(new[] { "1:show /first", "8:hide", "10:show Title/second" }, l_Handler.Events);
        }

        [Fact]
        public void Window_ShowAndHideMoveThroughTheStates()
        {
            TWUIWnd l_Wnd = new TWUIWnd();
            l_Wnd.Hide();
            Assert.False(l_Wnd.IsVisible());
            // Show only makes the window visible; it counts as displayed after OnDisplayed, and
            // Hide likewise keeps it visible until OnHidden.
            l_Wnd.Show();
            Assert.True(l_Wnd.IsVisible() && !l_Wnd.IsDisplayed());
            l_Wnd.OnDisplayed();
            l_Wnd.Show();
            Assert.True(l_Wnd.IsDisplayed());
            l_Wnd.Hide();
            Assert.True(l_Wnd.IsVisible() && !l_Wnd.IsDisplayed());
            l_Wnd.OnHidden();
            Assert.False(l_Wnd.IsVisible());

            TWLayoutItemDescr l_Item = new TWLayoutItemDescr { Position = new Rectangle(5, 6, 70, 80) };
            // The rectangle's X and Y become Position and its Width and Height become Size.
            l_Wnd.SetPosition(l_Item);
            Assert.Equal(new Vector2(5, 6), l_Wnd.Position);
            Assert.Equal(new Vector2(70, 80), l_Wnd.Size);
        }

        private class Page : TWUIPage
        {
            public List<string> Commands = new List<string>();
            public override void OnCommand(string p_Command, TWControllerType p_Player) { Commands.Add(p_Command + ":" + p_Player); }
        }

        [Fact]
        public void Button_SendsOneCommandPerPressWhileFocused()
        {
            Engine.ResetInput();
            Page l_Page = new Page();
            TWUIButton l_Button = new TWUIButton("go", "Go") { Parent = l_Page };
            Keyboard.SetKey(Keys.Space, true);
            l_Button.Update(Engine.Time(0));
            Assert.Empty(l_Page.Commands);
            l_Button.HasFocus = true;
            // Held for 10 updates, Space sends one command: the button then waits 10 updates.
            for (int i = 0; i < 10; i++)
                l_Button.Update(Engine.Time(0));
            Assert.Equal(new[] { "go:Keyboard" }, l_Page.Commands);
            Keyboard.SetKey(Keys.Space, false);
            // Enter also presses the button, and by this update the wait after the first command
            // is over, so it sends again at once.
            Keyboard.SetKey(Keys.Enter, true);
            l_Button.Update(Engine.Time(0));
            Assert.Equal(new[] { "go:Keyboard", "go:Keyboard" }, l_Page.Commands);
            Engine.ResetInput();
        }
    }
}
