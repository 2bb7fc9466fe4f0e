// Microsoft XNA
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SybeVan.Xna
{
    //
    // SybeVan XBOX 360 CONTROLLER CLASS
    // Simple controller interface designed for SybeVan developers.
    // Requires:        Microsoft XNA library
    // Date begun:      07/03/10    
    // Date end:        ongoing
    // Notes:
    //      Values for X: 0.0 / +1.0 (L -> R)    DAltX: MOUSE WHEEL!!!!
    //      Values for Y: 0.0 / +1.0 (Down-> Up)
    //
    public class TWController
    {
        /// <summary>
        /// X and Y hold a position: the keyboard and pad branches of Update add to it every frame,
        /// while the mouse branch overwrites it with the pointer position. AltX and AltY do the
        /// same for the second stick, or hold the negated scroll wheel value for the mouse.
        /// </summary>
        public float X, AltX;
        public float Y, AltY;

        /// <summary>
        /// The D values are this frame's change: key presses of -1, 0 or +1, raw stick values, or
        /// for the mouse, movement since the last recentre and scroll change since the last Update.
        /// </summary>
        public float DX;
        public float DAltX;
        public float DY;
        public float DAltY;

        public float LTrigger;
        public float RTrigger;
        public int DPadX;
        public int DPadY;

        /// <summary>
        /// Previous values are only read by the mouse branch to turn positions into deltas. They
        /// start at zero, so the first mouse frame's DX equals the full pointer X.
        /// </summary>
        protected float PrevX, PrevAltX;
        protected float PrevY, PrevAltY;

        public bool ABtn, BBtn, XBtn, YBtn;
        public bool LBtn, RBtn;
        public bool LShoulder, RShoulder;
        public bool StartBtn, BackBtn;
        public bool LStickBtn, RStickBtn;

        /// <summary>
        /// The default is replaced by the constructor argument, so it only matters to code that
        /// reads the field before construction finishes.
        /// </summary>
        public TWControllerType m_CType = TWControllerType.Mouse;
        /// <summary>
        /// Only the gamepad branch of Update writes this, so keyboard and mouse controllers always
        /// report true.
        /// </summary>
        public bool IsConnected = true;

        /// <summary>
        /// While Width stays zero, as it does for Rectangle.Empty, Update does no clamping.
        /// </summary>
        public Rectangle BoundingRect = Rectangle.Empty;

        public TWController(TWControllerType p_Type)
        {
            m_CType = p_Type;
        }

        //
        // SETTYPE: Sets this controller to use a different input 
        //
        public void SetType(TWControllerType p_Type)
        {
            // Changing type keeps every position, delta and Prev value, so the first Update in the
            // new mode can see a jump based on the old mode's values.
            m_CType = p_Type;
        }
        //
        // UPDATE: called once per frame.
        //
        public void Update()
        {
            // NoOne returns before the bounding rectangle clamp too, so every field keeps its last
            // value.
            if (m_CType == TWControllerType.NoOne) return;

            if (m_CType == TWControllerType.Keyboard)
            {
                KeyboardState state = Keyboard.GetState();

                // Deltas are cleared every frame, so released keys give zero. For opposite keys
                // held together the later test wins: Right and Left both down gives DX = -1.
                DX = DY = DAltY = DAltX = 0;

                if (state.IsKeyDown(Keys.Right)) DX = 1.0f;     // Arrowkeys => Left Stick
                if (state.IsKeyDown(Keys.Left)) DX = -1.0f;
                if (state.IsKeyDown(Keys.Up)) DY = 1.0f;
                if (state.IsKeyDown(Keys.Down)) DY = -1.0f;

                if (state.IsKeyDown(Keys.D)) DAltX = 1.0f;     // D/Q/Z/S => Right Stick
                if (state.IsKeyDown(Keys.Q)) DAltX = -1.0f;
                if (state.IsKeyDown(Keys.Z)) DAltY = 1.0f;
                if (state.IsKeyDown(Keys.S)) DAltY = -1.0f;

                // Positions grow by one unit per frame while a key is held: holding Right for 60
                // frames raises X by 60, before any clamp.
                X += DX;
                Y += DY;
                AltX += DAltX;
                AltY += DAltY;

                ABtn = state.IsKeyDown(Keys.LeftControl);           // A & B => LEFT CONTROL & ALT
                BBtn = state.IsKeyDown(Keys.LeftAlt);

                XBtn = state.IsKeyDown(Keys.LeftShift);             // X => LEFT SHIFT
                StartBtn = state.IsKeyDown(Keys.Enter);             // Start => ENTER
                BackBtn = state.IsKeyDown(Keys.Escape);             // Back => ESCAPE

                LBtn = state.IsKeyDown(Keys.A);                     // Left Btn => A
                RBtn = state.IsKeyDown(Keys.P);                     // R Btn => P

                // Keyboard triggers are either 0 or exactly 0.5, which never passes the pad
                // branch's greater-than-0.5 button test.
                LTrigger = LBtn ? 0.5f : 0;
                RTrigger = RBtn ? 0.5f : 0;
            }
            else if (m_CType == TWControllerType.Mouse)
            {
                MouseState state = Mouse.GetState();

                // Absolute pointer coordinates, read before the pointer is moved back to 300,300
                // at the end of this branch.
                X = state.X;
                Y = state.Y;

                // The wheel value is negated and written to both axes, so DAltX and DAltY are
                // always equal in mouse mode. Rolling the wheel from 120 to 240 gives AltX = -240
                // and DAltX = -120.
                AltX = AltY = -state.ScrollWheelValue;

                ABtn = state.LeftButton == ButtonState.Pressed;
                BBtn = state.RightButton == ButtonState.Pressed;
                XBtn = state.MiddleButton == ButtonState.Pressed;

                KeyboardState kb_state = Keyboard.GetState();
                StartBtn = kb_state.IsKeyDown(Keys.Enter);
                BackBtn = kb_state.IsKeyDown(Keys.Escape);

                // DX is measured against the previous frame's PrevX, which after the first frame
                // is always 300. A pointer at 310 gives DX = 10.
                DX = X - PrevX;
                DY = Y - PrevY;

                DAltX = AltX - PrevAltX;
                DAltY = AltY - PrevAltY;

                LBtn = kb_state.IsKeyDown(Keys.A);
                RBtn = kb_state.IsKeyDown(Keys.P);

                // Prev is set to the point the pointer is about to be moved to, so the next
                // frame's delta measures movement away from that centre. Without the recentre the
                // pointer would stop at the window edge.
                PrevX = PrevY = 300;
                PrevAltX = AltX;
                PrevAltY = AltY;

                Mouse.SetPosition(300, 300);
            }
            else
            {
                // The controller type is cast straight to a PlayerIndex, so this branch relies on
                // each pad member of TWControllerType having the numeric value of the matching
                // player index.
                GamePadState state = GamePad.GetState((PlayerIndex)m_CType);

                IsConnected = state.IsConnected;
                // A disconnected pad updates nothing but IsConnected, so buttons, triggers and
                // positions keep their values from the last connected frame.
                if (IsConnected)
                {
                    ABtn = state.Buttons.A == ButtonState.Pressed;
                    BBtn = state.Buttons.B == ButtonState.Pressed;
                    XBtn = state.Buttons.X == ButtonState.Pressed;
                    YBtn = state.Buttons.Y == ButtonState.Pressed;

                    StartBtn = state.Buttons.Start == ButtonState.Pressed;
                    BackBtn = state.Buttons.Back == ButtonState.Pressed;

                    LTrigger = state.Triggers.Left;
                    RTrigger = state.Triggers.Right;
                    // A trigger counts as a pressed button only above half travel: 0.5 gives false
                    // and 0.51 gives true.
                    LBtn = LTrigger > 0.5f ;        // Should work better for games..
                    RBtn = RTrigger > 0.5f ;

                    LShoulder = state.Buttons.LeftShoulder == ButtonState.Pressed;
                    RShoulder = state.Buttons.RightShoulder == ButtonState.Pressed;

                    // Y and AltY go down when the stick is pushed up, since XNA reports up as
                    // positive. DY and DAltY below keep the stick's own sign, so the position and
                    // delta have opposite signs on the vertical axes.
                    X += state.ThumbSticks.Left.X;
                    Y -= state.ThumbSticks.Left.Y;
                    AltX += state.ThumbSticks.Right.X;
                    AltY -= state.ThumbSticks.Right.Y;

                    LStickBtn = state.Buttons.LeftStick == ButtonState.Pressed;
                    RStickBtn = state.Buttons.RightStick == ButtonState.Pressed;

                    DX = state.ThumbSticks.Left.X;
                    DY = state.ThumbSticks.Left.Y;
                    DAltX = state.ThumbSticks.Right.X;
                    DAltY = state.ThumbSticks.Right.Y;

                    // The pad branch never reads these Prev values; they only matter if the type
                    // is later switched to Mouse.
                    PrevX = X;
                    PrevY = Y;
                    PrevAltX = AltX;
                    PrevAltY = AltY;

                    // Up takes precedence over Down, and up is -1, which matches the
                    // downward-growing Y above.
                    if (state.DPad.Up == ButtonState.Pressed) DPadY = -1;
                    else if (state.DPad.Down == ButtonState.Pressed) DPadY = 1;
                    else DPadY = 0;

                    // Left is tested first, so Left and Right together give -1.
                    if (state.DPad.Left == ButtonState.Pressed) DPadX = -1;
                    else if (state.DPad.Right == ButtonState.Pressed) DPadX = 1;
                    else DPadX = 0;
                }
            }

            // Clamping runs after every branch except NoOne and covers the primary axes only; AltX
            // and AltY are never limited.
            if (BoundingRect.Width > 0)     // BoundingBox was defined
            {
                // Rectangle.Right and Bottom are Left + Width and Top + Height, so the limits are
                // inclusive. For a rectangle at 0,0 sized 800 by 600, X = 900 becomes 800 and Y =
                // -5 becomes 0. A zero Height pins Y to Top.
                if (X < BoundingRect.Left) X = BoundingRect.Left;
                if (X > BoundingRect.Right) X = BoundingRect.Right;
                if (Y < BoundingRect.Top) Y = BoundingRect.Top;
                if (Y > BoundingRect.Bottom) Y = BoundingRect.Bottom;
            }
        }

        //
        // GETPADSTATE: retrieves the XNA gamepad state.
        //
        public bool GetPadState(out GamePadState p_Ret)
        {
            // Returns true only for the four pad types. Any other type still fills p_Ret, because
            // an out parameter must be assigned, and that state is player one's and should not be
            // used.
            bool state = true;
            
            switch (m_CType)
            {
                case TWControllerType.Pad1:
                    p_Ret = GamePad.GetState(PlayerIndex.One);
                    break;

                case TWControllerType.Pad2:
                    p_Ret = GamePad.GetState(PlayerIndex.Two);
                    break;

                case TWControllerType.Pad3:
                    p_Ret = GamePad.GetState(PlayerIndex.Three);
                    break;

                case TWControllerType.Pad4:
                    p_Ret = GamePad.GetState(PlayerIndex.Four);
                    break;

                default:
                    p_Ret = GamePad.GetState(PlayerIndex.One);
                    state = false;
                    break;
            }

            return state;
        }

        //
        // WIZZ: makes the controller wizzz
        //
        public void Wizz()
        {
            GamePadState s;
            // Keyboard, mouse and NoOne stop here, and so does a pad that is not connected.
            if (!GetPadState(out s)) return;
            if (!s.IsConnected) return;
            // Both motors are set to half strength and stay on until StopWizz sets them to zero.
            GamePad.SetVibration((PlayerIndex)m_CType, 0.5f, 0.5f);
        }

        //
        // STOPWIZZ: stops the controllers wizzz
        //
        public void StopWizz()
        {
            // Non-pad types are skipped because they have no PlayerIndex to cast to. Every other
            // type goes through the same cast as Update.
            switch (m_CType)
            {
                case TWControllerType.Mouse:
                case TWControllerType.Keyboard:
                case TWControllerType.NoOne:break;
                default: GamePad.SetVibration((PlayerIndex)m_CType, 0, 0); break;
            }
        }
        
        //
        // WHOPRESSEDABUTTON: determines which controller is pressing the "A" button.
        //
        public static TWControllerType WhoPressedAButton()
        {
            GamePadState state;

            // Pads are checked in order from player one to player four, so when several are
            // pressed the lowest wins. Only after all four is the mouse left button checked, and
            // then the Space key.
            state = GamePad.GetState(PlayerIndex.One);
            if (state.IsConnected && state.Buttons.A == ButtonState.Pressed)
                return TWControllerType.Pad1;

            state = GamePad.GetState(PlayerIndex.Two);
            if (state.IsConnected && state.Buttons.A == ButtonState.Pressed)
                return TWControllerType.Pad2;

            state = GamePad.GetState(PlayerIndex.Three);
            if (state.IsConnected && state.Buttons.A == ButtonState.Pressed)
                return TWControllerType.Pad3;

            state = GamePad.GetState(PlayerIndex.Four);
            if (state.IsConnected && state.Buttons.A == ButtonState.Pressed)
                return TWControllerType.Pad4;
                
            // The mouse counts here even when no controller is in mouse mode, and Space is the
            // keyboard's A for this test only, while Update maps A to LeftControl.
            if( Mouse.GetState().LeftButton == ButtonState.Pressed )
                return TWControllerType.Mouse;

            if (Keyboard.GetState().IsKeyDown(Keys.Space))
                return TWControllerType.Keyboard;

            return TWControllerType.NoOne;
        }

        //
        // WHOPRESSEDBBUTTON: determines which controller is pressing the "B" button.
        //
        public static TWControllerType WhoPressedBButton()
        {
            GamePadState state;

            state = GamePad.GetState(PlayerIndex.One);
            if (state.IsConnected && state.Buttons.B == ButtonState.Pressed)
                return TWControllerType.Pad1;

            state = GamePad.GetState(PlayerIndex.Two);
            if (state.IsConnected && state.Buttons.B == ButtonState.Pressed)
                return TWControllerType.Pad2;

            state = GamePad.GetState(PlayerIndex.Three);
            if (state.IsConnected && state.Buttons.B == ButtonState.Pressed)
                return TWControllerType.Pad3;

            state = GamePad.GetState(PlayerIndex.Four);
            if (state.IsConnected && state.Buttons.B == ButtonState.Pressed)
                return TWControllerType.Pad4;

            // Unlike A, the keyboard test here uses the same key that Update maps to B, LeftAlt.
            if (Mouse.GetState().RightButton == ButtonState.Pressed)
                return TWControllerType.Mouse;

            if (Keyboard.GetState().IsKeyDown(Keys.LeftAlt))
                return TWControllerType.Keyboard;

            return TWControllerType.NoOne;
        }

        //
        // WHOPRESSEDSTARTBUTTON: determines which controller is pressing START.
        //
        public static TWControllerType WhoPressedStartButton()
        {
            GamePadState state;

            state = GamePad.GetState(PlayerIndex.One);
            // Start has no mouse fallback: only the four pads and Enter are checked, so Mouse is
            // never returned.
            if (state.IsConnected && state.Buttons.Start == ButtonState.Pressed) return TWControllerType.Pad1;     
            state = GamePad.GetState(PlayerIndex.Two);
            if (state.IsConnected && state.Buttons.Start == ButtonState.Pressed) return TWControllerType.Pad2;
            state = GamePad.GetState(PlayerIndex.Three);
            if (state.IsConnected && state.Buttons.Start == ButtonState.Pressed) return TWControllerType.Pad3;
            state = GamePad.GetState(PlayerIndex.Four);
            if (state.IsConnected && state.Buttons.Start == ButtonState.Pressed) return TWControllerType.Pad4;
            if (Keyboard.GetState().IsKeyDown(Keys.Enter)) return TWControllerType.Keyboard;
            return TWControllerType.NoOne;
        }

        //
        // WHOPRESSEDBACKBUTTON: determines which controller is pressing BACK.
        //
        public static TWControllerType WhoPressedBackButton()
        {
            GamePadState state;

            state = GamePad.GetState(PlayerIndex.One);
            // As with Start, only the four pads and then Escape are checked.
            if (state.IsConnected && state.Buttons.Back == ButtonState.Pressed) return TWControllerType.Pad1;
            state = GamePad.GetState(PlayerIndex.Two);
            if (state.IsConnected && state.Buttons.Back == ButtonState.Pressed) return TWControllerType.Pad2;
            state = GamePad.GetState(PlayerIndex.Three);
            if (state.IsConnected && state.Buttons.Back == ButtonState.Pressed) return TWControllerType.Pad3;
            state = GamePad.GetState(PlayerIndex.Four);
            if (state.IsConnected && state.Buttons.Back == ButtonState.Pressed) return TWControllerType.Pad4;
            if (Keyboard.GetState().IsKeyDown(Keys.Escape)) return TWControllerType.Keyboard;
            return TWControllerType.NoOne;
        }

        //
        // ANYONEPRESSDOWN: Determines whether any controller is pressing DOWN.
        //
        public static bool AnyonePressDown()
        {
            GamePadState state;

            // A pad counts if its left stick reads any negative Y, so even a small push down
            // returns true. Connected pads are checked in player order and then the Down arrow
            // key. D-pads are not checked.
            state = GamePad.GetState(PlayerIndex.One);
            if (state.IsConnected && state.ThumbSticks.Left.Y < 0)    return true;

            state = GamePad.GetState(PlayerIndex.Two);
            if (state.IsConnected && state.ThumbSticks.Left.Y < 0)    return true;

            state = GamePad.GetState(PlayerIndex.Three);
            if (state.IsConnected && state.ThumbSticks.Left.Y < 0)    return true;

            state = GamePad.GetState(PlayerIndex.Four);
            if (state.IsConnected && state.ThumbSticks.Left.Y < 0)    return true;

            if (Keyboard.GetState().IsKeyDown(Keys.Down))             return true;

            if (Keyboard.GetState().IsKeyDown(Keys.Down))
                return true;

            return false;
        }

        //
        // ANYONEPRESSUP: Determines whether any controller is pressing UP.
        //
        public static bool AnyonePressUp()
        {
            GamePadState state;

            state = GamePad.GetState(PlayerIndex.One);
            // Same test as AnyonePressDown with the sign reversed: any positive left stick Y or
            // the Up arrow key returns true.
            if (state.IsConnected && state.ThumbSticks.Left.Y > 0)    return true;

            state = GamePad.GetState(PlayerIndex.Two);
            if (state.IsConnected && state.ThumbSticks.Left.Y > 0)    return true;

            state = GamePad.GetState(PlayerIndex.Three);
            if (state.IsConnected && state.ThumbSticks.Left.Y > 0)    return true;

            state = GamePad.GetState(PlayerIndex.Four);
            if (state.IsConnected && state.ThumbSticks.Left.Y > 0)    return true;

            if (Keyboard.GetState().IsKeyDown(Keys.Up))               return true;

            KeyboardState kstate = Keyboard.GetState();
            if (kstate.IsKeyDown(Keys.Up))                            return true;

            return false;
        }

        //
        // ANYONEPRESSLEFT: Determines whether any controller is pressing LEFT.
        //
        public static bool AnyonePressLeft()
        {
            GamePadState state;

            state = GamePad.GetState(PlayerIndex.One);
            // Any negative left stick X on a connected pad, or the Left arrow key, returns true.
            if (state.IsConnected && state.ThumbSticks.Left.X < 0)    return true;

            state = GamePad.GetState(PlayerIndex.Two);
            if (state.IsConnected && state.ThumbSticks.Left.X < 0)    return true;

            state = GamePad.GetState(PlayerIndex.Three);
            if (state.IsConnected && state.ThumbSticks.Left.X < 0)    return true;

            state = GamePad.GetState(PlayerIndex.Four);
            if (state.IsConnected && state.ThumbSticks.Left.X < 0)    return true;

            if (Keyboard.GetState().IsKeyDown(Keys.Left))             return true;

            KeyboardState kstate = Keyboard.GetState();
            if (kstate.IsKeyDown(Keys.Left))                          return true;

            return false;
        }

        //
        // ANYONEPRESSRIGHT: Determines whether any controller is pressing RIGHT.
        //
        public static bool AnyonePressRight()
        {
            GamePadState state;

            state = GamePad.GetState(PlayerIndex.One);
            // Any positive left stick X on a connected pad, or the Right arrow key, returns true.
            if (state.IsConnected && state.ThumbSticks.Left.X > 0)    return true;

            state = GamePad.GetState(PlayerIndex.Two);
            if (state.IsConnected && state.ThumbSticks.Left.X > 0)    return true;

            state = GamePad.GetState(PlayerIndex.Three);
            if (state.IsConnected && state.ThumbSticks.Left.X > 0)    return true;

            state = GamePad.GetState(PlayerIndex.Four);
            if (state.IsConnected && state.ThumbSticks.Left.X > 0)    return true;

            if (Keyboard.GetState().IsKeyDown(Keys.Right))            return true;

            KeyboardState kstate = Keyboard.GetState();
            if (kstate.IsKeyDown(Keys.Right))                          return true;

            return false;
        }

        //
        // ANYONEPRESSSTART: Determines whether anybody pressed START.
        //
        public static bool AnyonePressStart()
        {
            // True exactly when WhoPressedStartButton finds a pad or the Enter key, so the same
            // checks and order apply.
            if (WhoPressedStartButton() == TWControllerType.NoOne) return false;
            return true;
        }

        //
        // ANYONEPRESSBACK: Determines whether anybody pressed BACK.
        //
        public static bool AnyonePressBack()
        {
            // True exactly when WhoPressedBackButton finds a pad or the Escape key.
            if (WhoPressedBackButton() == TWControllerType.NoOne) return false;
            return true;
        }

        //
        // GETMOUSEPOS: Gets the scaled XY mouse position.
        //
        public static Vector2 GetMousePos()
        {
            // The mouse is read directly, whatever type any controller is set to.
            MouseState state = Mouse.GetState();
            // X is divided by 1000 and Y by 800, so a pointer at 500,400 gives 0.5,0.5. Positions
            // past those values give results above 1, and nothing clamps them.
            Vector2 ret = new Vector2(state.X / 1000.0f, state.Y / 800.0f);
            return ret;
        }
    }
}
