/*
 * Draws text from two single-row sprite sheets of square glyph cells: letters A–Z in one texture,
 * digits 0–9 plus '.' in the other, both loaded through the game's content manager at
 * construction. Print upper-cases the message, maps each supported character to its cell and draws
 * it scaled to pSize inside its own SpriteBatch Begin/End pair. PrintCenterX derives a centred X
 * from the viewport width and hands off to Print.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SkyBurner
{
    public class BitmapFont : BaseObject
    {
        /// <summary>
        /// Edge length in texels of one glyph cell, shared by both sheets; cell n starts at texel x
        /// = n * m_nFontSize.
        /// </summary>
        private int m_nFontSize;
        private Texture2D m_bitmapFontLetters;
        private Texture2D m_bitmapFontNumbers;

        public BitmapFont(BaseGame game, string pBitmapFontLetters,string pBitmapFontNumbers, int pFontSize)
            : base (game)
        {
            m_nFontSize = pFontSize;
            m_bitmapFontLetters = m_Game.ContentManager.Load<Texture2D>(pBitmapFontLetters);
            m_bitmapFontNumbers = m_Game.ContentManager.Load<Texture2D>(pBitmapFontNumbers);
        }


        /// <summary>
        /// The pen moves pSize + 1 pixels per string position, so skipped characters such as spaces
        /// still leave a gap: "A B" at X=10, pSize=20 draws A at 10 and B at 52. Begin and End are
        /// called here, so this must not run while another Begin on the same SpriteBatch is open.
        /// </summary>
        public void Print(int X, int Y, string pMessage, int pSize)
        {
            // bitmap font is composed of letters in upper case
            char[] characters = pMessage.ToUpper().ToCharArray();
            m_Game.SpriteBatch.Begin();
            for (int i = 0; i < characters.Length; i++)
            {
                if (characters[i] >= 'A' && characters[i] <= 'Z')
                {
                    int index = (characters[i] - 'A');

                    // source rectangle inside bitmap font
                    Rectangle sr = new Rectangle(index * m_nFontSize, 0, m_nFontSize, m_nFontSize);
                    Rectangle dr = new Rectangle(X + i * (pSize + 1), Y, pSize, pSize);

                    m_Game.SpriteBatch.Draw(m_bitmapFontLetters, dr, sr, Color.White);
                }
                else
                {
                    if ((characters[i] >= '0' && characters[i] <= '9') || characters[i] == '.')
                    {
                        int index;
                        if (characters[i] == '.')
                        {
                            // '.' uses the cell right after '9', so the numbers sheet needs eleven
                            // cells.
                            index = 10;
                        }
                        else
                        {
                            index = (characters[i] - '0');
                        }

                        // source rectangle inside bitmap font
                        Rectangle sr = new Rectangle(index * m_nFontSize, 0, m_nFontSize, m_nFontSize);
                        Rectangle dr = new Rectangle(X + i * (pSize + 1), Y, pSize, pSize);

                        m_Game.SpriteBatch.Draw(m_bitmapFontNumbers, dr, sr, Color.White);
                    }
                }
            }
            m_Game.SpriteBatch.End();
        }


        public void PrintCenterX(int Y, string pMessage, int pSize)
        {
            // Counts pSize + 1 pixels per character: a viewport 800 wide with "Game Over" (9
            // chars) at size 48 gives (800 - 441) / 2 = 179, with integer division truncating.
            int X = (m_Game.GraphicsDevice.Viewport.Width - (pMessage.Length * (pSize + 1))) / 2;
            Print(X, Y, pMessage, pSize);
        }
    }    
}
