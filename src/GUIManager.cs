/*
 * Manages a stack of modal popups. Only the newest popup receives input, while all are drawn
 * oldest first so newer ones lie on top. A blur post-screen effect stays active while at least one
 * popup is open. BaseGame reads IsPopupVisible to stop updating its components, so the game stands
 * still until ClosePopup empties the list. A popup reports OK or Cancel through its
 * IGUIManagerEvent callback and never removes itself from the list.
 */
using System.Collections.ObjectModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SkyBurner
{
    public class GUIPopup : BaseObject
    {
        protected Texture2D m_popupBackground;
        protected Rectangle m_sourceRect;
        protected Rectangle m_destRect;
        protected GUIButtons m_guiButtons;
        protected string[] m_splittedMessage;
        protected IGUIManagerEvent m_IGUIManagerEvent;

        public GUIPopup(BaseGame pGame, Vector2 pPosition, Rectangle pRectSize, Texture2D pBackground, IGUIManagerEvent pIGUIManagerEvent)
            : base(pGame)
        {
            m_IGUIManagerEvent = pIGUIManagerEvent;
            m_popupBackground = pBackground;
            m_sourceRect = new Rectangle(0, 0, pBackground.Width, pBackground.Height);
            // Only the width and height of pRectSize are used, with the position taken from
            // pPosition; the whole background texture is stretched into this rectangle.
            m_destRect = new Rectangle((int)pPosition.X, (int)pPosition.Y, pRectSize.Width, pRectSize.Height);
        }

        public virtual void Update(GameTime gameTime)
        {
            // ButtonA is checked first, so if both buttons are reported in one frame only OK is
            // sent.
            if (m_Game.UserInputState.IsUserAction(UserAction.ButtonA))
            {
                m_IGUIManagerEvent.OnGUIPopupClick(this, GUIButtons.btOK);
            }
            else if (m_Game.UserInputState.IsUserAction(UserAction.ButtonB))
            {
                m_IGUIManagerEvent.OnGUIPopupClick(this, GUIButtons.btCancel);
            }
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch pSpriteBatch)
        {
            // Each popup opens and closes its own sprite batch, so popups are drawn in separate
            // batches in list order.
            pSpriteBatch.Begin();
            pSpriteBatch.Draw(m_popupBackground, m_destRect, m_sourceRect, Color.White);
            pSpriteBatch.End();
        }
    }

    public class GUIManager: BaseObject
    {
        public bool IsPopupVisible
        {
            get { return m_popupList.Count > 0; }
        }

        public GUIManager(BaseGame pGame)
            : base(pGame)
        {
            m_popupList = new Collection<GUIPopup>();
            m_screenBlurShader = new PostScreenEffectBlur(m_Game, 1.0f);
        }

        public void Update(GameTime gameTime)
        {
            // Only the topmost popup handles input; the older popups wait beneath it.
            if (m_popupList.Count > 0)
            {
                m_popupList[m_popupList.Count - 1].Update(gameTime);
            }
        }

        public void Draw(GameTime gameTime)
        {
            foreach(GUIPopup pGuiPopup in m_popupList)
            {
                pGuiPopup.Draw(gameTime, m_Game.SpriteBatch);
            }
        }

        public void ShowPopup(Vector2 pPosition, Rectangle pRectSize, Texture2D pPopupTexture, IGUIManagerEvent pIGUIManagerEvent)
        {
            // The blur is added only for the first popup, so stacking more popups does not add it
            // again.
            if (m_popupList.Count == 0)
            {
                m_Game.PostScreenEffectsManager.AddPostScreenEffect(m_screenBlurShader);
            }

            ShowPopup(new GUIPopup(m_Game, pPosition, pRectSize, pPopupTexture, pIGUIManagerEvent));
        }

        /// <summary>
        /// Unlike the overload above, adding a popup here leaves the post-screen effects unchanged.
        /// </summary>
        public void ShowPopup(GUIPopup pGUIPopup)
        {
            m_popupList.Add(pGUIPopup);
        }

        public void ClosePopup()
        {
            // Removes the newest popup, and removes the blur once no popup remains.
            m_popupList.RemoveAt(m_popupList.Count - 1);

            if (m_popupList.Count == 0)
            {
                m_Game.PostScreenEffectsManager.RemovePostScreenEffect(m_screenBlurShader);
            }
        }

        protected Collection<GUIPopup> m_popupList;
        private PostScreenEffectBase m_screenBlurShader;
    }
}
