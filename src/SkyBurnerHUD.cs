using Microsoft.Xna.Framework;

namespace SkyBurner
{
    /// <summary>
    /// In-flight head-up display: score and hiscore along the top of the screen, energy, shield
    /// and rockets along the bottom, read from SkyBurnerGlobal.
    /// </summary>
    public class SkyBurnerHUD : BaseObject
    {
        private const int m_nFontSize = 16;
        private const int m_nMargin = 10;

        public SkyBurnerHUD(BaseGame game)
            : base(game)
        {
        }

        /// <summary>
        /// X at which a text ends at the right margin; glyphs step pSize + 1 pixels.
        /// </summary>
        private int RightAlignedX(string pMessage)
        {
            return m_Game.GraphicsDevice.Viewport.Width - m_nMargin - pMessage.Length * (m_nFontSize + 1);
        }

        public void Draw(GameTime gameTime)
        {
            int nBottomY = m_Game.GraphicsDevice.Viewport.Height - m_nMargin - m_nFontSize;
            string hiScore = "hiscore " + SkyBurnerGlobal.HiScore;
            string rockets = "rockets " + SkyBurnerGlobal.Rockets;

            m_Game.BitmapFont.Print(m_nMargin, m_nMargin, "score " + SkyBurnerGlobal.Score, m_nFontSize);
            m_Game.BitmapFont.Print(RightAlignedX(hiScore), m_nMargin, hiScore, m_nFontSize);

            m_Game.BitmapFont.Print(m_nMargin, nBottomY, "energy " + SkyBurnerGlobal.Energy, m_nFontSize);
            m_Game.BitmapFont.PrintCenterX(nBottomY, "shield " + SkyBurnerGlobal.Shield, m_nFontSize);
            m_Game.BitmapFont.Print(RightAlignedX(rockets), nBottomY, rockets, m_nFontSize);
        }
    }
}
