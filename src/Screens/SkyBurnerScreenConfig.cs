/*
 * Toggles the game's audio and returns to the main menu. Each Update handles at most one action:
 * Left or Right flips SoundManager.Enabled and starts or stops the music to match, and ButtonA or
 * Back hands control to the main screen. Draw reads the same Enabled flag on every frame, so the
 * label follows the last toggle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner.Screens
{
    /// <summary>
    /// Audio setting: Left or Right switches the audio on or off; ButtonA or Back returns to the
    /// main menu.
    /// </summary>
    public class SkyBurnerScreenConfig : SkyBurnerScreenBase
    {
        public SkyBurnerScreenConfig(BaseGame game, ScreenManager pScreenManager, int nScreenID, bool bActive)
            : base(game, pScreenManager, nScreenID, bActive)
        {
            m_screenTexture = m_Game.ContentManager.Load<Texture2D>(@"Data\Screens\SkyBurnerMainScreen2");
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            base.Update(gameTime, pActiveCamera);

            // Left and Right both toggle. Because of the else-if, a frame that toggles never also
            // leaves the screen.
            if (m_Game.UserInputState.IsUserAction(UserAction.Left) ||
                m_Game.UserInputState.IsUserAction(UserAction.Right))
            {
                // The click is requested before Enabled changes, so it goes out under the old
                // setting.
                m_Game.SoundManager.PlaySound("Click");

                if (m_Game.SoundManager.Enabled)
                {
                    // The music is stopped while the manager still plays, then it goes silent.
                    m_Game.SoundManager.StopBackgroundMusic();
                    m_Game.SoundManager.Enabled = false;
                }
                else
                {
                    // Enabled is set before the theme is requested, so the music starts on an
                    // enabled manager.
                    m_Game.SoundManager.Enabled = true;
                    m_Game.SoundManager.PlayBackgroundMusic("MainTheme");
                }
            }
            else if (m_Game.UserInputState.IsUserAction(UserAction.ButtonA) ||
                     m_Game.UserInputState.IsUserAction(UserAction.Back))
            {
                m_Game.SoundManager.PlaySound("Highlight");
                m_screenManager.ActivateScreen(SkyBurnerScreenID.sbs_Main);
            }
        }

        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            base.Draw(gameTime, pActiveCamera);
            m_Game.BitmapFont.PrintCenterX(40, "sky burner   config", 32);
            m_Game.BitmapFont.PrintCenterX(200, m_Game.SoundManager.Enabled ? "audio on" : "audio off", 32);
        }
    }
}
