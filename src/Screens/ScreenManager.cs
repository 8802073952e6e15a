/*
 * Keeps a list of screens and one active screen, and forwards each frame's Update and Draw to that
 * screen with a null camera. ActivateScreen deactivates the current screen before activating the
 * new one, so only one screen is marked active at a time. ActivateScreen must run before the first
 * Update or Draw, because both call the active screen without a null check.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using System.Collections.ObjectModel;

namespace SkyBurner.Screens
{
    public class ScreenManager : DrawableGameComponent
    {
        protected SkyBurnerScreenBase m_activeScreen;

        protected Collection<SkyBurnerScreenBase> m_screenList = new Collection<SkyBurnerScreenBase>();

        public ScreenManager(BaseGame game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public void AddScreen(SkyBurnerScreenBase pScreenBase)
        {
            m_screenList.Add(pScreenBase);
        }

        /// <summary>
        /// Checks every screen in the list. If several share the ID, each is activated in turn and
        /// the last one stays active. If none match, the current screen is unchanged. Activating
        /// the screen that is already active calls Deactivate and then Activate on it.
        /// </summary>
        public void ActivateScreen(SkyBurnerScreenID pScreenToActivate)
        {
            foreach (SkyBurnerScreenBase s in m_screenList)
            {
                if (s.ID == pScreenToActivate)
                {
                    if (m_activeScreen != null)
                        m_activeScreen.Deactivate();

                    s.Activate();
                    m_activeScreen = s;
                }
            }
        }

        /// <summary>
        /// Returns the first screen with the ID, or null if none has it.
        /// </summary>
        public SkyBurnerScreenBase GetScreen(SkyBurnerScreenID pScreenID)
        {
            foreach (SkyBurnerScreenBase s in m_screenList)
            {
                if (s.ID == pScreenID)
                    return s;
            }

            return null;
        }

        public override void Update(GameTime gameTime)
        {
            m_activeScreen.Update(gameTime, null);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            m_activeScreen.Draw(gameTime, null);

            base.Draw(gameTime);
        }
    }
}
