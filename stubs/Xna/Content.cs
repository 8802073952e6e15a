// Stand-in for Microsoft XNA Framework 1.0: the content manager. No file is read: Load makes a
// blank placeholder of the asked type, named after the asset (textures have no pixels, effects no code).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Hands out one placeholder per asset name until Unload.
    /// </summary>
    public class ContentManager
    {
        private Dictionary<string, object> m_assets = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider)
        {
        }

        /// <summary>
        /// The placeholder for the asset: a 64x64 Texture2D, a TextureCube, an Effect or a SpriteFont.
        /// </summary>
        public T Load<T>(string assetName)
        {
            object asset;
            if (m_assets.TryGetValue(assetName, out asset) == false)
            {
                if (typeof(T) == typeof(Texture2D))
                    asset = new Texture2D(assetName, 64, 64);
                else if (typeof(T) == typeof(TextureCube))
                    asset = new TextureCube(assetName);
                else if (typeof(T) == typeof(Effect))
                    asset = new Effect();
                else if (typeof(T) == typeof(SpriteFont))
                    asset = new SpriteFont(assetName);
                else
                    throw new NotSupportedException("The XNA stand-in cannot load a " + typeof(T).Name + ": " + assetName);
                m_assets.Add(assetName, asset);
            }
            return (T)asset;
        }

        /// <summary>
        /// Forgets the placeholders: the next Load of a name makes a new one.
        /// </summary>
        public void Unload()
        {
            m_assets.Clear();
        }
    }
}
