// Stand-in for Microsoft's XNA framework: keyboard, mouse and gamepads. Keyboard and mouse follow
// the game window's key and mouse events; gamepads report not connected. The entries through
// which the window sets the state (Keyboard.SetKey, Mouse.SetState) and GamePad.SetState are
// public, so that a test can press a key or a button.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Keyboard, Mouse and GamePad each hold process-wide static state, which the Set methods
    /// overwrite and GetState copies out. The keyboard's key set is locked, so key events and reads
    /// from other threads do not interleave. A pad keeps a vibration only while its state says it
    /// is connected.
    /// </summary>
    public enum ButtonState { Released, Pressed }

    /// <summary>Windows virtual-key codes, as XNA numbers its keys.</summary>
    public enum Keys
    {
        None = 0, Back = 8, Tab = 9, Enter = 13, Pause = 19, CapsLock = 20, Escape = 27, Space = 32,
        PageUp = 33, PageDown = 34, End = 35, Home = 36, Left = 37, Up = 38, Right = 39, Down = 40, Insert = 45, Delete = 46,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        NumPad0 = 96, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        F1 = 112, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 160, RightShift = 161, LeftControl = 162, RightControl = 163, LeftAlt = 164, RightAlt = 165
    }

    public struct KeyboardState
    {
        private Keys[] m_Down;
        public KeyboardState(params Keys[] p_Keys) { m_Down = (Keys[])p_Keys.Clone(); }
        public bool IsKeyDown(Keys p_Key) { return m_Down != null && Array.IndexOf(m_Down, p_Key) >= 0; }
        public Keys[] GetPressedKeys() { return m_Down == null ? new Keys[0] : (Keys[])m_Down.Clone(); }
    }

    public static class Keyboard
    {
        private static HashSet<Keys> g_Down = new HashSet<Keys>();

        public static KeyboardState GetState()
        {
            lock (g_Down)
                return new KeyboardState(g_Down.ToArray());
        }

        public static void SetKey(Keys p_Key, bool p_Down)
        {
            lock (g_Down)
            {
                if (p_Down) g_Down.Add(p_Key);
                else g_Down.Remove(p_Key);
            }
        }

        internal static Keys FromWindow(System.Windows.Forms.Keys p_Key)
        {
            switch (p_Key)
            {
                // Shift, Control and Alt always map to the left key, so the right-hand keys never
                // show as down; XNA tells left and right apart.
                case System.Windows.Forms.Keys.ShiftKey: return Keys.LeftShift;
                case System.Windows.Forms.Keys.ControlKey: return Keys.LeftControl;
                case System.Windows.Forms.Keys.Menu: return Keys.LeftAlt;
                case System.Windows.Forms.Keys.Return: return Keys.Enter;
            }
            return (Keys)(int)p_Key;
        }
    }

    public struct MouseState
    {
        public int X, Y;
        public int ScrollWheelValue;
        public ButtonState LeftButton, MiddleButton, RightButton;

        /// <summary>
        /// The X1 and X2 button states are dropped here, unlike XNA's MouseState, which keeps them
        /// as XButton1 and XButton2.
        /// </summary>
        public MouseState(int p_X, int p_Y, int p_Wheel, ButtonState p_Left, ButtonState p_Middle, ButtonState p_Right, ButtonState p_X1, ButtonState p_X2)
        {
            X = p_X; Y = p_Y; ScrollWheelValue = p_Wheel; LeftButton = p_Left; MiddleButton = p_Middle; RightButton = p_Right;
        }
    }

    public static class Mouse
    {
        private static MouseState g_State;

        public static MouseState GetState() { return g_State; }
        public static void SetState(MouseState p_State) { g_State = p_State; }

        public static void SetPosition(int p_X, int p_Y)
        {
            g_State.X = p_X;
            g_State.Y = p_Y;
        }

        internal static void SetFromWindow(System.Windows.Forms.MouseEventArgs e, bool? p_Down)
        {
            MouseState l_State = g_State;
            l_State.X = e.X;
            l_State.Y = e.Y;
            l_State.ScrollWheelValue += e.Delta;
            if (p_Down.HasValue)
            {
                ButtonState l_B = p_Down.Value ? ButtonState.Pressed : ButtonState.Released;
                if (e.Button == System.Windows.Forms.MouseButtons.Left) l_State.LeftButton = l_B;
                if (e.Button == System.Windows.Forms.MouseButtons.Right) l_State.RightButton = l_B;
                if (e.Button == System.Windows.Forms.MouseButtons.Middle) l_State.MiddleButton = l_B;
            }
            g_State = l_State;
        }
    }

    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32, LeftStick = 64, RightStick = 128,
        LeftShoulder = 256, RightShoulder = 512, A = 4096, B = 8192, X = 16384, Y = 32768
    }

    public struct GamePadButtons
    {
        private Buttons m_Buttons;
        public GamePadButtons(Buttons p_Buttons) { m_Buttons = p_Buttons; }
        private ButtonState Get(Buttons p_B) { return (m_Buttons & p_B) != 0 ? ButtonState.Pressed : ButtonState.Released; }
        public ButtonState A { get { return Get(Buttons.A); } }
        public ButtonState B { get { return Get(Buttons.B); } }
        public ButtonState X { get { return Get(Buttons.X); } }
        public ButtonState Y { get { return Get(Buttons.Y); } }
        public ButtonState Start { get { return Get(Buttons.Start); } }
        public ButtonState Back { get { return Get(Buttons.Back); } }
        public ButtonState LeftShoulder { get { return Get(Buttons.LeftShoulder); } }
        public ButtonState RightShoulder { get { return Get(Buttons.RightShoulder); } }
        public ButtonState LeftStick { get { return Get(Buttons.LeftStick); } }
        public ButtonState RightStick { get { return Get(Buttons.RightStick); } }
    }

    public struct GamePadDPad
    {
        public ButtonState Up, Down, Left, Right;
        public GamePadDPad(ButtonState p_Up, ButtonState p_Down, ButtonState p_Left, ButtonState p_Right) { Up = p_Up; Down = p_Down; Left = p_Left; Right = p_Right; }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left, Right;
        public GamePadThumbSticks(Vector2 p_Left, Vector2 p_Right) { Left = p_Left; Right = p_Right; }
    }

    public struct GamePadTriggers
    {
        public float Left, Right;
        public GamePadTriggers(float p_Left, float p_Right) { Left = p_Left; Right = p_Right; }
    }

    public struct GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;

        public GamePadState(GamePadThumbSticks p_Sticks, GamePadTriggers p_Triggers, GamePadButtons p_Buttons, GamePadDPad p_DPad)
        {
            IsConnected = true; ThumbSticks = p_Sticks; Triggers = p_Triggers; Buttons = p_Buttons; DPad = p_DPad;
        }
    }

    public static class GamePad
    {
        private static GamePadState[] g_States = new GamePadState[4];
        private static Vector2[] g_Vibration = new Vector2[4];

        public static GamePadState GetState(PlayerIndex p_Index) { return g_States[(int)p_Index]; }
        public static void SetState(PlayerIndex p_Index, GamePadState p_State) { g_States[(int)p_Index] = p_State; }

        public static bool SetVibration(PlayerIndex p_Index, float p_Left, float p_Right)
        {
            if (!g_States[(int)p_Index].IsConnected)
                return false;
            g_Vibration[(int)p_Index] = new Vector2(p_Left, p_Right);
            return true;
        }

        /// <summary>The motor speeds last set on a connected pad (X left, Y right).</summary>
        public static Vector2 GetVibration(PlayerIndex p_Index) { return g_Vibration[(int)p_Index]; }
    }
}
