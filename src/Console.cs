using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
    /// <summary>
    /// In-game console: keeps the latest printed lines that fit on the top half of the screen and,
    /// while Visible, draws them over its background, oldest at the top.
    /// </summary>
    public class Console : BaseObject
    {
        private Texture2D m_backgroundTexture;
        private SpriteFont m_consoleFont;
        private Collection<string> m_lines = new Collection<string>();
        private bool m_bEnabled;
        private bool m_bVisible;

        public bool Enabled
        {
            get { return m_bEnabled; }
            set { m_bEnabled = value; }
        }

        public bool Visible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; }
        }

        public Console(BaseGame game, string pBackgroundTexture, string pFont)
            : base(game)
        {
            m_backgroundTexture = m_Game.ContentManager.Load<Texture2D>(pBackgroundTexture);
            m_consoleFont = m_Game.ContentManager.Load<SpriteFont>(pFont);
            m_bEnabled = true;
            m_bVisible = false;
        }

        /// <summary>
        /// Number of lines that fit on the console, the top half of the viewport.
        /// </summary>
        private int MaxLines
        {
            get { return (m_Game.GraphicsDevice.Viewport.Height / 2) / m_consoleFont.LineSpacing; }
        }

        /// <summary>
        /// Adds a line; the oldest lines are dropped once the console is full.
        /// </summary>
        public void Print(string pMessage)
        {
            m_lines.Add(pMessage);
            while (m_lines.Count > MaxLines)
                m_lines.RemoveAt(0);
        }

        public void Update(GameTime gameTime)
        {
        }

        public void Draw(GameTime gameTime)
        {
            if (m_bVisible == false)
                return;

            m_Game.SpriteBatch.Begin();
            m_Game.SpriteBatch.Draw(m_backgroundTexture, new Rectangle(0, 0, m_Game.GraphicsDevice.Viewport.Width, m_Game.GraphicsDevice.Viewport.Height / 2), Color.White);
            for (int i = 0; i < m_lines.Count; i++)
                m_Game.SpriteBatch.DrawString(m_consoleFont, m_lines[i], new Vector2(4, i * m_consoleFont.LineSpacing), Color.White);
            m_Game.SpriteBatch.End();
        }
    }
}
