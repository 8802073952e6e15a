/*
 * Provides menu-style screens that stretch a background texture over the whole viewport and draw a
 * set of two-state buttons over it. The in-game screen builds a new world from GameLevelFile on
 * each activation and adds a motion-blur effect, then removes the effect on deactivation. While in
 * game, the Back action pauses the game and shows a quit popup that reports back through
 * OnGUIPopupClick.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner.Screens
{
    public class SkyBurnerScreenBase : BaseDrawableObject
    {
        protected Texture2D m_screenTexture;
        protected ScreenManager m_screenManager;

        protected int m_nScreenID;
        protected bool m_bActive;

        public SkyBurnerScreenID ID
        {
            // The ID is stored as an int and cast to the enum on each read.
            get { return (SkyBurnerScreenID)m_nScreenID; }
        }

        public Texture2D ScreenTexture
        {
            get { return m_screenTexture; }
            set { m_screenTexture = value; }
        }

        public bool Active
        {
            get { return m_bActive; }
            set { m_bActive = value; }
        }

        protected Collection<ScreenButton> m_buttonsList = new Collection<ScreenButton>();

        /// <summary>
        /// The screen registers itself with the game as soon as it is built. bActive only sets the
        /// starting value of the flag.
        /// </summary>
        public SkyBurnerScreenBase(BaseGame game, ScreenManager pScreenManager, int nScreenID, bool bActive)
            : base(game)
        {
            m_screenManager = pScreenManager;

            m_nScreenID = nScreenID;
            m_bActive = bActive;

            // Register the screen
            game.RegisterObject(this);
        }

        public override void OnDeviceReset()
        {
            base.OnDeviceReset();
        }

        public void AddButton(Vector2 vPosition, Texture2D pSelectedTexture, Texture2D pNotSelectedTexture, int nButtonID, bool bSelected)
        {
            m_buttonsList.Add(new ScreenButton(vPosition, pSelectedTexture, pNotSelectedTexture, nButtonID, bSelected));
        }

        /// <summary>
        /// Uses two passes, so all buttons are cleared first. Every button with the given ID ends
        /// up selected, and an ID that no button has leaves none selected.
        /// </summary>
        public void SelectButtonByID(int nButtonID)
        {
            // Reset all buttons
            foreach (ScreenButton b in m_buttonsList)
                b.Selected = false;

            // Find the button we need and select it
            foreach (ScreenButton b in m_buttonsList)
            {
                if (b.ID == nButtonID)
                    b.Selected = true;
            }
        }

        public virtual void Activate()
        {
            m_bActive = true;
        }

        public virtual void Deactivate()
        {
            m_bActive = false;
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            base.Update(gameTime, pActiveCamera);
        }

        /// <summary>
        /// The background is drawn first, scaled to the viewport size (for example 800x600), and
        /// the buttons follow in the same batch so they appear on top.
        /// </summary>
        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            m_Game.SpriteBatch.Begin();

            m_Game.SpriteBatch.Draw(m_screenTexture, new Rectangle(0, 0, m_Game.GraphicsDevice.Viewport.Width, m_Game.GraphicsDevice.Viewport.Height), Color.White);

            foreach (ScreenButton b in m_buttonsList)
                b.Draw(m_Game.GraphicsDevice, m_Game.SpriteBatch);

            m_Game.SpriteBatch.End();

            base.Draw(gameTime, pActiveCamera);
        }

        protected class ScreenButton
        {
            private Vector2 m_vPosition;
            private Texture2D m_selectedTexture;
            private Texture2D m_notSelectedTexture;
            private bool m_bSelected;

            private int m_nButtonID;

            public int ID
            {
                get { return m_nButtonID; }
            }
            public bool Selected
            {
                get { return m_bSelected; }
                set { m_bSelected = value; }
            }

            public ScreenButton(Vector2 vPosition, Texture2D pSelectedTexture, Texture2D pNotSelectedTexture, int nButtonID, bool bSelected)
            {
                m_vPosition = vPosition;
                m_selectedTexture = pSelectedTexture;
                m_notSelectedTexture = pNotSelectedTexture;
                m_nButtonID = nButtonID;
                m_bSelected = bSelected;
            }

            public void Draw(GraphicsDevice pGraphicsDevice, SpriteBatch pSpriteBatch)
            {
                // A selected button shows the selected texture; otherwise it shows the
                // not-selected texture.
                if (m_bSelected == true)
                    pSpriteBatch.Draw(m_selectedTexture, m_vPosition, Color.White);
                else
                    pSpriteBatch.Draw(m_notSelectedTexture, m_vPosition, Color.White);
            }
        }
    }

    /// <summary>
    /// Runs a level and acts as the listener for the quit popup.
    /// </summary>
    public class SkyBurnerScreenInGame : SkyBurnerScreenBase, IGUIManagerEvent
    {
        private SkyBurnerWorld m_tcSkyBurnerWorld;

        private string m_gameLevelFile;

        private PostScreenEffectMotionBlur m_postScreenEffectMotionBlur;

        public string GameLevelFile
        {
            get { return m_gameLevelFile; }
            set { m_gameLevelFile = value; }
        }

        public SkyBurnerScreenInGame(BaseGame game, ScreenManager pScreenManager, int nScreenID, bool bActive)
            : base(game, pScreenManager, nScreenID, bActive)
        {
            m_gameLevelFile = "";
            m_postScreenEffectMotionBlur = new PostScreenEffectMotionBlur(m_Game, 0.3f);
        }

        /// <summary>
        /// Called when the IGUIManager uses a popup
        /// </summary>
        /// <param name="pSender">Sender</param>
        /// <param name="pButton">Which button was pressed</param>
        void IGUIManagerEvent.OnGUIPopupClick(Object pSender, GUIButtons pButton)
        {
            // Unpauses and closes the popup for both buttons; only OK leaves the level.
            m_Game.Pause = false;

            m_Game.GUIManager.ClosePopup();

            switch (pButton)
            {
                case GUIButtons.btOK:
                {
                    // Clearing the world makes Update and Draw skip it. Activating the main screen
                    // then calls Deactivate on this screen, which removes the blur effect.
                    m_tcSkyBurnerWorld = null;
                    m_screenManager.ActivateScreen(SkyBurnerScreenID.sbs_Main);
                } break;

                case GUIButtons.btCancel:
                {
                } break;
            }
        }

        /// <summary>
        /// A new world is created and loaded on every activation, so GameLevelFile must be set
        /// beforehand. An empty name is passed to Load as it is.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            m_tcSkyBurnerWorld = new SkyBurnerWorld(m_Game);
            m_tcSkyBurnerWorld.Load(m_gameLevelFile);
            m_Game.PostScreenEffectsManager.AddPostScreenEffect(m_postScreenEffectMotionBlur);
        }

        /// <summary>
        /// Clears the input state and removes the effect that Activate added, so the two calls stay
        /// paired.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            m_Game.UserInputState.Reset();
            m_Game.PostScreenEffectsManager.RemovePostScreenEffect(m_postScreenEffectMotionBlur);
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            // The popup is given this screen as its listener, so its button clicks arrive at
            // OnGUIPopupClick.
            if (m_Game.UserInputState.IsUserAction(UserAction.Back))
            {
                // Pause the game
                m_Game.Pause = true;

                // Show a popup to the player
                m_Game.GUIManager.ShowPopup(new Vector2(100, 150), new Rectangle(0, 0, 600, 240), m_Game.ContentManager.Load<Texture2D>(@"Data\Textures\GUI\PopupQuitGame"), this);
            }

            if (m_tcSkyBurnerWorld != null)
            {
                m_tcSkyBurnerWorld.Update(gameTime);
            }
        }

        /// <summary>
        /// The base Draw is not called here, so no background texture or buttons are drawn; only
        /// the world is.
        /// </summary>
        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            if (m_tcSkyBurnerWorld != null)
            {
                m_tcSkyBurnerWorld.Draw(gameTime);
            }
        }
    }
}
