using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SybeVan.Xna;

namespace SybeVan.Tests
{
    /// <summary>
    /// A TWGame for the 004 tests, with its content in a fresh folder that is also the working
    /// directory. Run calls the test's body at the end of Initialize, as a game's own Initialize
    /// would, then exits before the window shows.
    /// </summary>
    internal class Engine : TWGame
    {
        private Action<Engine> m_Body;
        public string Dir;

        private Engine(Action<Engine> p_Body)
        {
            m_Body = p_Body;
            Dir = PlayerProcess.TempDir();
            Directory.CreateDirectory(Path.Combine(Dir, "Content"));
            Directory.SetCurrentDirectory(Dir);
            Content.RootDirectory = Path.Combine(Dir, "Content");
        }

        /// <summary>Writes the content that the test needs before the engine starts.</summary>
        public static void Run(Action<string> p_Content, Action<Engine> p_Body)
        {
            ResetInput();
            using (Engine l_Game = new Engine(p_Body))
            {
                if (p_Content != null)
                    p_Content(l_Game.Dir);
                l_Game.Run();
            }
        }

        public static void Run(Action<Engine> p_Body) { Run(null, p_Body); }

        protected override void Initialize()
        {
            base.Initialize();
            Exit();
            m_Body(this);
        }

        /// <summary>One frame of the game loop, as Run makes it.</summary>
        public void Frame(double p_Seconds)
        {
            GameTime l_Time = new GameTime(TimeSpan.FromSeconds(p_Seconds), TimeSpan.FromSeconds(p_Seconds));
            Update(l_Time);
            Draw(l_Time);
        }

        public static GameTime Time(double p_Seconds) { return new GameTime(TimeSpan.FromSeconds(p_Seconds), TimeSpan.FromSeconds(p_Seconds)); }

        public static string Xnb(string p_Dir, string p_Name) { Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(p_Dir, "Content", p_Name))); return Path.Combine(p_Dir, "Content", p_Name + ".xnb"); }

        public static void ResetInput()
        {
            foreach (Keys l_Key in Keyboard.GetState().GetPressedKeys())
                Keyboard.SetKey(l_Key, false);
            Mouse.SetState(new MouseState());
            for (int i = 0; i < 4; i++)
                GamePad.SetState((PlayerIndex)i, new GamePadState());
        }
    }
}
