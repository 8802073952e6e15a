/*
 * Converts gamepad one, or the keyboard when no gamepad is connected, into UserAction flags and a
 * steering vector from -1 to 1. Process sets the flags to the buttons' held state, fills the
 * deltas, and applies rumble. ProcessEx instead raises each flag only on the call where a press is
 * released, for one-shot menu input, and leaves the deltas alone. Both write the same flag table
 * that IsUserAction reads, so callers see the result of whichever ran last. Keyboard input goes
 * through a fixed action-to-key table filled in the constructor.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace SkyBurner
{
    public class UserInputState
    {
        /// <summary>
        /// Every action that is read must be present in all three tables. The key table's Get and
        /// the dictionary indexers throw for a missing entry, and Add throws on a duplicate.
        /// </summary>
        public UserInputState()
        {
            m_fDeltaX = m_fDeltaY = m_fVibration = 0;
            // A rate of 0.05 per millisecond at a 16 ms frame gives a step of 0.8. Holding a key
            // from 0 therefore reaches 0.8 in one frame and 1 in the next.
            m_fKeyboardSensibility = 0.05f;
            m_keyMapping.Add(UserAction.Left, Keys.A);
            m_keyMapping.Add(UserAction.Right, Keys.D);
            m_keyMapping.Add(UserAction.Up, Keys.W);
            m_keyMapping.Add(UserAction.Down, Keys.S);
            m_keyMapping.Add(UserAction.ButtonA, Keys.RightShift);
            m_keyMapping.Add(UserAction.ButtonB, Keys.End);
            m_keyMapping.Add(UserAction.ButtonX, Keys.X);
            m_keyMapping.Add(UserAction.ButtonY, Keys.Y);
            m_keyMapping.Add(UserAction.RightTrigger, Keys.Enter);
            m_keyMapping.Add(UserAction.LeftTrigger, Keys.Delete);
            m_keyMapping.Add(UserAction.RightShoulder, Keys.O);
            m_keyMapping.Add(UserAction.LeftShoulder, Keys.P);
            m_keyMapping.Add(UserAction.Start, Keys.Home);
            m_keyMapping.Add(UserAction.Back, Keys.Back);

            // Current flag per action, as returned by IsUserAction.
            m_actionBag.Add(UserAction.Left, false);
            m_actionBag.Add(UserAction.Right, false);
            m_actionBag.Add(UserAction.Up, false);
            m_actionBag.Add(UserAction.Down, false);
            m_actionBag.Add(UserAction.ButtonA, false);
            m_actionBag.Add(UserAction.ButtonB, false);
            m_actionBag.Add(UserAction.ButtonX, false);
            m_actionBag.Add(UserAction.ButtonY, false);
            m_actionBag.Add(UserAction.RightTrigger, false);
            m_actionBag.Add(UserAction.LeftTrigger, false);
            m_actionBag.Add(UserAction.RightShoulder, false);
            m_actionBag.Add(UserAction.LeftShoulder, false);
            m_actionBag.Add(UserAction.Start, false);
            m_actionBag.Add(UserAction.Back, false);

            // Records a press that has not yet been released. Only ProcessEx uses it.
            m_actionPressed.Add(UserAction.Left, false);
            m_actionPressed.Add(UserAction.Right, false);
            m_actionPressed.Add(UserAction.Up, false);
            m_actionPressed.Add(UserAction.Down, false);
            m_actionPressed.Add(UserAction.ButtonA, false);
            m_actionPressed.Add(UserAction.ButtonB, false);
            m_actionPressed.Add(UserAction.ButtonX, false);
            m_actionPressed.Add(UserAction.ButtonY, false);
            m_actionPressed.Add(UserAction.RightTrigger, false);
            m_actionPressed.Add(UserAction.LeftTrigger, false);
            m_actionPressed.Add(UserAction.RightShoulder, false);
            m_actionPressed.Add(UserAction.LeftShoulder, false);
            m_actionPressed.Add(UserAction.Start, false);
            m_actionPressed.Add(UserAction.Back, false);
        }
        /// <summary>
        /// Clears the deltas, rumble and every flag. Indexing the flags by loop counter requires
        /// UserAction values to run from 0 with no gaps. Pending presses are not cleared, so a
        /// press held across Reset still fires on release in ProcessEx.
        /// </summary>
        public void Reset()
        {
            m_fDeltaX = m_fDeltaY = m_fVibration = 0;
            for (int i = 0; i < m_actionBag.Keys.Count; i++)
                m_actionBag[(UserAction)i] = false;
        }

        public void Process(GameTime gameTime)
        {
            // Only the first gamepad is read.
            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
            KeyboardState keyboardState = Keyboard.GetState();

            if (gamePadState.IsConnected)
            {
                // Rumble fades by 0.05 each frame it is applied, so an intensity of 1 lasts about
                // 20 frames; after that the motors are set to zero. It only decays while a gamepad
                // is connected.
                if (m_fVibration > 0)
                {
                    GamePad.SetVibration(PlayerIndex.One, m_fVibration, m_fVibration);
                    m_fVibration -= 0.05f;
                }
                else
                    GamePad.SetVibration(PlayerIndex.One, 0, 0);
                // Stick deflection is used directly as the deltas. In neither branch does Process
                // write the Left, Right, Up and Down flags; they keep whatever ProcessEx last set.
                m_fDeltaX = gamePadState.ThumbSticks.Left.X;
                m_fDeltaY = gamePadState.ThumbSticks.Left.Y;
                m_actionBag[UserAction.ButtonA] = gamePadState.Buttons.A == ButtonState.Pressed;
                m_actionBag[UserAction.ButtonB] = gamePadState.Buttons.B == ButtonState.Pressed;
                m_actionBag[UserAction.ButtonX] = gamePadState.Buttons.X == ButtonState.Pressed;
                m_actionBag[UserAction.ButtonY] = gamePadState.Buttons.Y == ButtonState.Pressed;
                // Triggers are analog, so each counts as pressed only above 0.2.
                m_actionBag[UserAction.RightTrigger] = (gamePadState.Triggers.Right > 0.2f);
                m_actionBag[UserAction.LeftTrigger] = gamePadState.Triggers.Left > 0.2f;
                m_actionBag[UserAction.RightShoulder] = gamePadState.Buttons.RightShoulder == ButtonState.Pressed;
                m_actionBag[UserAction.LeftShoulder] = gamePadState.Buttons.LeftShoulder == ButtonState.Pressed;
                m_actionBag[UserAction.Start] = gamePadState.Buttons.Start == ButtonState.Pressed;
                m_actionBag[UserAction.Back] = gamePadState.Buttons.Back == ButtonState.Pressed;
            }
            else
            {
                // Keyboard deltas ramp by the rate times the elapsed milliseconds while a key is
                // held. They do not fall back to 0 when the key is released, so the last value
                // persists.
                if (keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.Up)))
                {
                    // Each step is clamped, so the value never overshoots past 1.
                    if (m_fDeltaY < 1)
                        m_fDeltaY = MathHelper.Clamp(m_fDeltaY + m_fKeyboardSensibility * gameTime.ElapsedGameTime.Milliseconds, -1, 1);
                    else
                        m_fDeltaY = 1;
                }

                // If Up and Down are both held, the increase and decrease in the same call mostly
                // cancel out.
                if (keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.Down)))
                {
                    if (m_fDeltaY > -1)
                        m_fDeltaY = MathHelper.Clamp(m_fDeltaY - m_fKeyboardSensibility * gameTime.ElapsedGameTime.Milliseconds, -1, 1);
                    else
                        m_fDeltaY = -1;
                }

                if (keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.Right)))
                {
                    if (m_fDeltaX < 1)
                        m_fDeltaX = MathHelper.Clamp(m_fDeltaX + m_fKeyboardSensibility * gameTime.ElapsedGameTime.Milliseconds, -1, 1);
                    else
                        m_fDeltaX = 1;

                }

                if (keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.Left)))
                {
                    if (m_fDeltaX > -1)
                        m_fDeltaX = MathHelper.Clamp(m_fDeltaX - m_fKeyboardSensibility * gameTime.ElapsedGameTime.Milliseconds, -1, 1);
                    else
                        m_fDeltaX = -1;
                }

                // Keyboard flags are true for every frame the mapped key is held.
                m_actionBag[UserAction.ButtonA] = keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.ButtonA));
                m_actionBag[UserAction.ButtonB] = keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.ButtonB));
                m_actionBag[UserAction.ButtonX] = keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.ButtonX));
                m_actionBag[UserAction.ButtonY] = keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.ButtonY));
                m_actionBag[UserAction.RightTrigger] = keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.RightTrigger));
                m_actionBag[UserAction.LeftTrigger] = keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.LeftTrigger));
                m_actionBag[UserAction.RightShoulder] = keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.RightShoulder));
                m_actionBag[UserAction.LeftShoulder] = keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.LeftShoulder));
                m_actionBag[UserAction.Start] = keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.Start));
                m_actionBag[UserAction.Back] = keyboardState.IsKeyDown(m_keyMapping.Get(UserAction.Back));
            }
        }

        /// <summary>
        /// Clears the flag, then sets it only when a release arrives after a recorded press. For
        /// example, pressed, pressed, released gives false, false, true, and false after that.
        /// </summary>
        private void CheckAction(bool pActionPressed, bool pActionReleased, UserAction pUserAction)
        {
            m_actionBag[pUserAction] = false;
            if (pActionPressed)
            {
                m_actionPressed[pUserAction] = true;
            }
            if (pActionReleased)
            {
                if (m_actionPressed[pUserAction])
                {
                    m_actionBag[pUserAction] = true;
                    m_actionPressed[pUserAction] = false;
                }
            }
        }

        /// <summary>
        /// For a key, the pressed and released conditions are exact opposites, so one call always
        /// sees one or the other.
        /// </summary>
        private void CheckKeyboardAction(KeyboardState pKeyboardState, UserAction pUserAction)
        {
            CheckAction(pKeyboardState.IsKeyDown(m_keyMapping.Get(pUserAction)), pKeyboardState.IsKeyUp(m_keyMapping.Get(pUserAction)), pUserAction);
        }
        public void ProcessEx(GameTime gameTime)
        {
            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
            KeyboardState keyboardState = Keyboard.GetState();

            if (gamePadState.IsConnected)
            {
                float analogTreshold = 0.5f;
                // A stick direction counts as pressed past 0.5 but as released only at exactly 0.
                // The stick must therefore come fully back to centre before the move fires. The
                // triggers are not checked here, so their flags keep the value last set by
                // Process.
                CheckAction(gamePadState.ThumbSticks.Left.X <= -analogTreshold, gamePadState.ThumbSticks.Left.X == 0, UserAction.Left);
                CheckAction(gamePadState.ThumbSticks.Left.X >= analogTreshold, gamePadState.ThumbSticks.Left.X == 0, UserAction.Right);
                CheckAction(gamePadState.ThumbSticks.Left.Y >= analogTreshold, gamePadState.ThumbSticks.Left.Y == 0, UserAction.Up);
                CheckAction(gamePadState.ThumbSticks.Left.Y <= -analogTreshold, gamePadState.ThumbSticks.Left.Y == 0, UserAction.Down);
                CheckAction(gamePadState.Buttons.A == ButtonState.Pressed, gamePadState.Buttons.A != ButtonState.Pressed, UserAction.ButtonA);
                CheckAction(gamePadState.Buttons.B == ButtonState.Pressed, gamePadState.Buttons.B != ButtonState.Pressed, UserAction.ButtonB);
                CheckAction(gamePadState.Buttons.X == ButtonState.Pressed, gamePadState.Buttons.X != ButtonState.Pressed, UserAction.ButtonX);
                CheckAction(gamePadState.Buttons.Y == ButtonState.Pressed, gamePadState.Buttons.Y != ButtonState.Pressed, UserAction.ButtonY);
                CheckAction(gamePadState.Buttons.Start == ButtonState.Pressed, gamePadState.Buttons.Start != ButtonState.Pressed, UserAction.Start);
                CheckAction(gamePadState.Buttons.Back == ButtonState.Pressed, gamePadState.Buttons.Back != ButtonState.Pressed, UserAction.Back);
                CheckAction(gamePadState.Buttons.RightShoulder == ButtonState.Pressed, gamePadState.Buttons.RightShoulder != ButtonState.Pressed, UserAction.RightShoulder);
                CheckAction(gamePadState.Buttons.LeftShoulder == ButtonState.Pressed, gamePadState.Buttons.LeftShoulder != ButtonState.Pressed, UserAction.LeftShoulder);
                m_prevGamePadState = gamePadState;
            }
            else
            {
                // Same actions as the gamepad branch, again without the triggers.
                CheckKeyboardAction(keyboardState, UserAction.Left);
                CheckKeyboardAction(keyboardState, UserAction.Right);
                CheckKeyboardAction(keyboardState, UserAction.Up);
                CheckKeyboardAction(keyboardState, UserAction.Down);
                CheckKeyboardAction(keyboardState, UserAction.ButtonA);
                CheckKeyboardAction(keyboardState, UserAction.ButtonB);
                CheckKeyboardAction(keyboardState, UserAction.ButtonX);
                CheckKeyboardAction(keyboardState, UserAction.ButtonY);
                CheckKeyboardAction(keyboardState, UserAction.Start);
                CheckKeyboardAction(keyboardState, UserAction.Back);
                CheckKeyboardAction(keyboardState, UserAction.RightShoulder);
                CheckKeyboardAction(keyboardState, UserAction.LeftShoulder);
            }
        }

        /// <summary>
        /// Throws for an action that has no entry in the flag table.
        /// </summary>
        public bool IsUserAction(UserAction pAction)
        {
            return m_actionBag[pAction];
        }

        /// <summary>
        /// Process applies this intensity and lowers it by 0.05 per call while a gamepad is
        /// connected. ProcessEx does not apply it.
        /// </summary>
        public void Rumble(float fIntensity)
        {
            m_fVibration = fIntensity;
        }
        /// <summary>
        /// Ranges from -1 to 1 and is updated only by Process.
        /// </summary>
        public float DeltaX
        {
            get { return m_fDeltaX;}
        }
        public float DeltaY
        {
            get { return m_fDeltaY; }
        }
        /// <summary>
        /// Keyboard delta ramp rate, per millisecond of elapsed game time.
        /// </summary>
        public float KeyboardSensibility
        {
            get { return m_fKeyboardSensibility; }
            set { m_fKeyboardSensibility = value; }
        }
        System.Collections.Generic.Dictionary<UserAction, bool> m_actionBag = new Dictionary<UserAction, bool>();
        System.Collections.Generic.Dictionary<UserAction, bool> m_actionPressed = new Dictionary<UserAction, bool>();
        float m_fDeltaX, m_fDeltaY;

        float m_fVibration;
        float m_fKeyboardSensibility;

        /// <summary>
        /// Maps each action to one key. Add throws if an action is mapped twice, and Get throws for
        /// an action with no mapping.
        /// </summary>
        class KeyMapping
        {
            System.Collections.Generic.Dictionary<UserAction, Keys> m_keyMappings;

            public KeyMapping()
            {
                m_keyMappings = new Dictionary<UserAction, Keys>();
            }
            public void Add(UserAction pUserAction, Keys pKey)
            {
                m_keyMappings.Add(pUserAction, pKey);
            }

            public Keys Get(UserAction pUserAction)
            {
                return m_keyMappings[pUserAction];
            }
        }
        KeyMapping m_keyMapping = new KeyMapping();

        GamePadState m_prevGamePadState;
    }
}
