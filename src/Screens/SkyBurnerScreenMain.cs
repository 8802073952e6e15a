/*
 * Runs the main menu. The constructor builds one button per entry of m_buttonNames. Each Update
 * moves a wrapping selection index and copies it into the base's selected button, and on ButtonA
 * it branches on that index cast to MenuButtons. The array order and the enum values must stay in
 * step, because the same index serves as the button ID, picks the texture name and selects the
 * enum case.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner.Screens
{
    /// <summary>
    /// Main menu: Up and Down move the selection through Start, Hiscores, Credits, Config and
    /// Exit, wrapping around; ButtonA opens the chosen screen or ends the game.
    /// </summary>
    public class SkyBurnerScreenMain : SkyBurnerScreenBase
    {
        private enum MenuButtons
        {
            Start = 0,
            Hiscores,
            Credits,
            Config,
            Exit
        };

        /// <summary>
        /// Each entry also names two textures, Data\Textures\GUI\&lt;name&gt; and
        /// &lt;name&gt;_Selected.
        /// </summary>
        private static readonly string[] m_buttonNames = { "Start", "Hiscores", "Credits", "Config", "Exit" };

        /// <summary>
        /// Kept between visits, so the menu shows the last chosen button again.
        /// </summary>
        private int m_nSelectedButton;

        public SkyBurnerScreenMain(BaseGame game, ScreenManager pScreenManager, int nScreenID, bool bActive)
            : base(game, pScreenManager, nScreenID, bActive)
        {
            m_screenTexture = m_Game.ContentManager.Load<Texture2D>(@"Data\Screens\SkyBurnerMainScreen");

            for (int i = 0; i < m_buttonNames.Length; i++)
            {
                // Button i is placed at (300, 200 + 70i), so Exit, at i = 4, sits at y 480. The
                // final flag is true only for button 0, the same button m_nSelectedButton starts
                // on.
                AddButton(new Vector2(300, 200 + i * 70),
                          m_Game.ContentManager.Load<Texture2D>(@"Data\Textures\GUI\" + m_buttonNames[i] + "_Selected"),
                          m_Game.ContentManager.Load<Texture2D>(@"Data\Textures\GUI\" + m_buttonNames[i]),
                          i, i == 0);
            }

            m_nSelectedButton = (int)MenuButtons.Start;
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            base.Update(gameTime, pActiveCamera);

            // Only one action is handled per Update: Up takes precedence over Down, and both take
            // precedence over ButtonA.
            if (m_Game.UserInputState.IsUserAction(UserAction.Up))
            {
                // Adding Length - 1 before the modulo steps back without going negative: from
                // Start, (0 + 5 - 1) % 5 = 4, which is Exit.
                m_nSelectedButton = (m_nSelectedButton + m_buttonNames.Length - 1) % m_buttonNames.Length;
                SelectButtonByID(m_nSelectedButton);
                m_Game.SoundManager.PlaySound("Click");
            }
            else if (m_Game.UserInputState.IsUserAction(UserAction.Down))
            {
                // From Exit, (4 + 1) % 5 = 0 wraps round to Start.
                m_nSelectedButton = (m_nSelectedButton + 1) % m_buttonNames.Length;
                SelectButtonByID(m_nSelectedButton);
                m_Game.SoundManager.PlaySound("Click");
            }
            else if (m_Game.UserInputState.IsUserAction(UserAction.ButtonA))
            {
                m_Game.SoundManager.PlaySound("Highlight");

                switch ((MenuButtons)m_nSelectedButton)
                {
                    case MenuButtons.Start:
                        m_screenManager.ActivateScreen(SkyBurnerScreenID.sbs_LevelChooser);
                        break;
                    // The hiscores screen is put in View mode before it is activated. The cast
                    // requires the screen registered under sbs_Highscores to be a
                    // SkyBurnerScreenHiScores.
                    case MenuButtons.Hiscores:
                        ((SkyBurnerScreenHiScores)m_screenManager.GetScreen(SkyBurnerScreenID.sbs_Highscores)).Mode = SkyBurnerScreenHiScoresMode.View;
                        m_screenManager.ActivateScreen(SkyBurnerScreenID.sbs_Highscores);
                        break;
                    case MenuButtons.Credits:
                        m_screenManager.ActivateScreen(SkyBurnerScreenID.sbs_Credits);
                        break;
                    case MenuButtons.Config:
                        m_screenManager.ActivateScreen(SkyBurnerScreenID.sbs_Config);
                        break;
                    case MenuButtons.Exit:
                        m_Game.Exit();
                        break;
                }
            }
        }
    }
}
