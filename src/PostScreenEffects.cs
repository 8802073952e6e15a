using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
    /// <summary>
    /// One effect wrapped around the sprite pass that PostScreenEffectsManager drives: Begin,
    /// Draw of the scene texture, End.
    /// </summary>
    public class PostScreenEffectBase : BaseObject
    {
        protected Effect m_effect;

        /// <summary>
        /// Always true: an effect stays in the manager until it is removed.
        /// </summary>
        public bool Active
        {
            get { return true; }
        }

        public PostScreenEffectBase(BaseGame game, string pEffectAsset)
            : base(game)
        {
            m_effect = m_Game.ContentManager.Load<Effect>(pEffectAsset);
        }

        public void Begin(GameTime gameTime, SpriteBatch pSpriteBatch)
        {
            pSpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            m_effect.Begin();
            m_effect.CurrentTechnique.Passes[0].Begin();
        }

        public void Draw(GameTime gameTime, SpriteBatch pSpriteBatch, Rectangle pScreenRect, Texture2D pScreenTexture)
        {
            m_effect.Parameters["ScreenTexture"].SetValue(pScreenTexture);
            pSpriteBatch.Draw(pScreenTexture, pScreenRect, Color.White);
        }

        public void End(SpriteBatch pSpriteBatch)
        {
            pSpriteBatch.End();
            m_effect.CurrentTechnique.Passes[0].End();
            m_effect.End();
        }
    }

    /// <summary>
    /// Blurs the whole screen, under the popups.
    /// </summary>
    public class PostScreenEffectBlur : PostScreenEffectBase
    {
        public PostScreenEffectBlur(BaseGame game, float fBlurAmount)
            : base(game, "Data\\Shaders\\PostScreenBlur")
        {
            m_effect.Parameters["BlurAmount"].SetValue(fBlurAmount);
        }
    }

    /// <summary>
    /// Motion blur of the scene while flying.
    /// </summary>
    public class PostScreenEffectMotionBlur : PostScreenEffectBase
    {
        public PostScreenEffectMotionBlur(BaseGame game, float fBlurAmount)
            : base(game, "Data\\Shaders\\PostScreenMotionBlur")
        {
            m_effect.Parameters["BlurAmount"].SetValue(fBlurAmount);
        }
    }
}
