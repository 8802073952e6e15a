/*
 * Shows a fixed credits page over the shared menu background and waits for ButtonA or Back to
 * return to the main menu. Update checks input after the base update, and Draw prints centred text
 * on top of what the base draws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner.Screens
{
    /// <summary>
    /// Shows the game's name, version and author; ButtonA or Back returns to the main menu.
    /// </summary>
    public class SkyBurnerScreenCredits : SkyBurnerScreenBase
    {
        public SkyBurnerScreenCredits(BaseGame game, ScreenManager pScreenManager, int nScreenID, bool bActive)
            : base(game, pScreenManager, nScreenID, bActive)
        {
            m_screenTexture = m_Game.ContentManager.Load<Texture2D>(@"Data\Screens\SkyBurnerMainScreen2");
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            base.Update(gameTime, pActiveCamera);

            if (m_Game.UserInputState.IsUserAction(UserAction.ButtonA) ||
                m_Game.UserInputState.IsUserAction(UserAction.Back))
            {
                m_Game.SoundManager.PlaySound("Highlight");
                // The sound is requested before the switch, so it plays as this screen is left.
                m_screenManager.ActivateScreen(SkyBurnerScreenID.sbs_Main);
            }
        }

        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            base.Draw(gameTime, pActiveCamera);
            m_Game.BitmapFont.PrintCenterX(40, "sky burner   credits", 32);
            // The game's Version is read on every draw rather than stored in this screen.
            m_Game.BitmapFont.PrintCenterX(200, string.Format("SkyBurner Game ver {0}", m_Game.Version), 16);
            m_Game.BitmapFont.PrintCenterX(240, "by Jane Doe", 16);
        }
    }
}
