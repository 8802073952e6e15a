/*
 * Applies a chain of full-screen effects to an already rendered scene texture. Each Draw passes
 * the texture to every effect in insertion order through its Begin, Draw and End calls, and drops
 * any effect that reports itself inactive afterwards. With no effects, the texture is copied to
 * the screen unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SkyBurner
{
    public class PostScreenEffectsManager : BaseObject
    {
        protected Collection<PostScreenEffectBase>      m_effectsList;
        protected Rectangle                             m_screenRect;

        public PostScreenEffectsManager(BaseGame pGame) : base (pGame)
        {
            m_effectsList = new Collection<PostScreenEffectBase>();
            // Screen size is captured once here, so later viewport changes are not reflected.
            m_screenRect = new Rectangle(0, 0, m_Game.GraphicsDevice.Viewport.Width, m_Game.GraphicsDevice.Viewport.Height);
        }

        public void Draw(GameTime gameTime, Texture2D pScreenTexture)
        {
            if(m_effectsList.Count > 0)
            {
                int b = 0;
                // The index advances only when the effect is kept, because Remove shifts later
                // effects down one slot; with effects [a, b] and a finished, b moves to slot 0 and
                // is drawn next.
                while(b < m_effectsList.Count)
                {
                    PostScreenEffectBase ef = m_effectsList[b];
                    ef.Begin(gameTime, m_Game.SpriteBatch);
                    ef.Draw(gameTime, m_Game.SpriteBatch, m_screenRect, pScreenTexture);
                    ef.End(m_Game.SpriteBatch);

                    // remove if dead
                    if (!ef.Active) m_effectsList.Remove(ef);
                    else ++b;
                }
            }
            else
            {
                // Blend mode None makes the copy opaque, and SaveState restores the device state
                // the batch changed once End runs.
                m_Game.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                m_Game.SpriteBatch.Draw(pScreenTexture, m_screenRect, Color.White);
                m_Game.SpriteBatch.End();
            }
        }

        public void AddPostScreenEffect(PostScreenEffectBase pPostScreenEffect)
        {
            m_effectsList.Add(pPostScreenEffect);
        }

        public void RemovePostScreenEffect(PostScreenEffectBase pPostScreenEffect)
        {
            m_effectsList.Remove(pPostScreenEffect);
        }

    }
}
