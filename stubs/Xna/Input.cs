// Stand-in for Microsoft XNA Framework 1.0: keyboard and game pad. No device is read: the keyboard
// holds the keys that Game.Run read for the current frame from standard input, and the game pad
// is never connected.
using System;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// The keys the game reads, with XNA's values.
    /// </summary>
    public enum Keys
    {
        Back = 8,
        Enter = 13,
        End = 35,
        Home = 36,
        Delete = 46,
        A = 65,
        D = 68,
        O = 79,
        P = 80,
        S = 83,
        W = 87,
        X = 88,
        Y = 89,
        RightShift = 161,
    }

    public enum ButtonState { Released, Pressed }

    /// <summary>
    /// The keys held in one frame.
    /// </summary>
    public struct KeyboardState
    {
        private Keys[] m_keys;

        internal KeyboardState(Keys[] pKeys)
        {
            m_keys = pKeys;
        }

        public bool IsKeyDown(Keys key)
        {
            return m_keys != null && Array.IndexOf(m_keys, key) >= 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return IsKeyDown(key) == false;
        }
    }

    /// <summary>
    /// The keyboard: its state is the current frame's line of standard input.
    /// </summary>
    public static class Keyboard
    {
        internal static KeyboardState m_state;

        public static KeyboardState GetState()
        {
            return m_state;
        }
    }

    /// <summary>
    /// Thumb stick positions.
    /// </summary>
    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; }
        public Vector2 Right { get; }
    }

    /// <summary>
    /// Trigger positions.
    /// </summary>
    public struct GamePadTriggers
    {
        public float Left { get; }
        public float Right { get; }
    }

    /// <summary>
    /// Button states.
    /// </summary>
    public struct GamePadButtons
    {
        public ButtonState A { get; }
        public ButtonState B { get; }
        public ButtonState X { get; }
        public ButtonState Y { get; }
        public ButtonState Start { get; }
        public ButtonState Back { get; }
        public ButtonState LeftShoulder { get; }
        public ButtonState RightShoulder { get; }
    }

    /// <summary>
    /// State of a game pad; the stand-in's pads are never connected, so everything is at rest.
    /// </summary>
    public struct GamePadState
    {
        public bool IsConnected { get; }
        public GamePadThumbSticks ThumbSticks { get; }
        public GamePadTriggers Triggers { get; }
        public GamePadButtons Buttons { get; }
    }

    /// <summary>
    /// The game pads: none is connected.
    /// </summary>
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return new GamePadState();
        }

        /// <summary>
        /// Does nothing and returns false: there is no pad to shake.
        /// </summary>
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return false;
        }
    }
}
