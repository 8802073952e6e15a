/*
 * Shows either the hiscore table or an entry form for a new score, depending on Mode. The score to
 * save comes from NewHiscore. In input mode, Left and Right step the letter at the cursor between
 * a and z. A advances the cursor, B steps back, and Y confirms. Back saves the score under a fixed
 * name. Each save adds the score to the shared table, writes it to an XML file and switches to
 * view mode. Update writes the current letter into the three-slot name buffer, which Draw shows as
 * it is.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SkyBurner.Screens
{
    public class SkyBurnerScreenHiScores : SkyBurnerScreenBase
    {
        private SkyBurnerScreenHiScoresMode m_showMode;
        /// <summary>
        /// The letter being chosen for the slot at the cursor.
        /// </summary>
        private char m_currentChar;
        /// <summary>
        /// Cursor from 0 to 3. A value of 3 means all three slots are set, and the next A press
        /// saves.
        /// </summary>
        private int m_nCurrentCharPos;
        private int m_nNewHiscore;
        /// <summary>
        /// Each Activate replaces this buffer with three blanks.
        /// </summary>
        private char[] m_hiscoreNameBuilder = new char[3];

        public SkyBurnerScreenHiScoresMode Mode
        {
            get { return m_showMode; }
            set { m_showMode = value; }
        }
        public int NewHiscore
        {
            get { return m_nNewHiscore; }
            set { m_nNewHiscore = value; }
        }
        /// <summary>
        /// Indexed by the Buttons values.
        /// </summary>
        Texture2D[] m_buttonsTexture = new Texture2D[3];

        /// <summary>
        /// These values are used as array indices, so they must stay 0 to 2.
        /// </summary>
        private enum Buttons
        {
            PadButtonA = 0,
            PadButtonB,
            PadButtonY
        };

        public SkyBurnerScreenHiScores(BaseGame game, ScreenManager pScreenManager, int nScreenID, bool bActive) :
            base(game, pScreenManager, nScreenID, bActive)
        {
            m_showMode = SkyBurnerScreenHiScoresMode.View;
            m_nNewHiscore = 0;

            m_screenTexture = m_Game.ContentManager.Load<Texture2D>(@"Data\Screens\SkyBurnerMainScreen2");

            m_buttonsTexture[(int)Buttons.PadButtonA] = m_Game.ContentManager.Load<Texture2D>(@"Data\Textures\GUI\Pad_Button_A");
            m_buttonsTexture[(int)Buttons.PadButtonB] = m_Game.ContentManager.Load<Texture2D>(@"Data\Textures\GUI\Pad_Button_B");
            m_buttonsTexture[(int)Buttons.PadButtonY] = m_Game.ContentManager.Load<Texture2D>(@"Data\Textures\GUI\Pad_Button_Y");

        }
        public override void Activate()
        {
            base.Activate();
            // The name buffer is cleared to blanks, so letters from an earlier entry, or empty
            // characters, are never saved for letters the player did not set.
            m_hiscoreNameBuilder = new char[] { ' ', ' ', ' ' };
            // Entry restarts at the first slot with the letter a.
            m_currentChar = 'a';
            m_nCurrentCharPos = 0;
        }

        /// <summary>
        /// Errors from adding or writing the score are caught and only printed to the console.
        /// Callers switch to view mode either way. The file path is relative to the working
        /// directory.
        /// </summary>
        private void SaveHiscore(string pHiscoreName)
        {
            HiscoreTable hiscoreTable = HiscoreTable.Instance();
            try
            {
                hiscoreTable.AddScore(m_nNewHiscore, pHiscoreName);
                hiscoreTable.Save("Data\\Config\\Hiscores.xml");
            }
            catch (System.Exception e)
            {
                m_Game.Console.Print("Exception in saving hiscore : " + e.Message);
            }
        }
        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            base.Update(gameTime, pActiveCamera);

            switch (m_showMode)
            {
                case SkyBurnerScreenHiScoresMode.View:
                    // In view mode, A or Back plays a sound and returns to the main screen.
                    if (m_Game.UserInputState.IsUserAction(UserAction.ButtonA) ||
                        m_Game.UserInputState.IsUserAction(UserAction.Back))
                    {
                        m_Game.SoundManager.PlaySound("Highlight");
                        m_screenManager.ActivateScreen(SkyBurnerScreenID.sbs_Main);
                    }
                    return;
                case SkyBurnerScreenHiScoresMode.Input:
                    // Letters stop at a and z rather than wrapping.
                    if (m_Game.UserInputState.IsUserAction(UserAction.Left))
                    {
                        if (m_currentChar > 'a')
                            m_currentChar--;
                    }
                    else if (m_Game.UserInputState.IsUserAction(UserAction.Right))
                    {
                        if (m_currentChar < 'z')
                            m_currentChar++;
                    }
                    else if (m_Game.UserInputState.IsUserAction(UserAction.ButtonA))
                    {
                        // A moves the cursor on from slots 0 to 2 and starts the new slot at a. At
                        // position 3 it saves. So spelling a name takes three A presses, and a
                        // fourth press saves it.
                        if (m_nCurrentCharPos < 3)
                        {
                            m_nCurrentCharPos++;
                            m_currentChar = 'a';
                        }
                        else
                        {
                            SaveHiscore(new string(m_hiscoreNameBuilder));
                            m_showMode = SkyBurnerScreenHiScoresMode.View;
                        }
                    }
                    else if (m_Game.UserInputState.IsUserAction(UserAction.ButtonB))
                    {
                        // At slot 1 or 2, B blanks the current slot and moves back, taking up the
                        // previous slot's letter for further editing. At position 3 it only steps
                        // back to slot 2 and keeps that letter. At slot 0 it does nothing.
                        if (m_nCurrentCharPos > 0 && m_nCurrentCharPos < 3)
                        {
                            m_hiscoreNameBuilder[m_nCurrentCharPos--] = ' ';
                            m_currentChar = m_hiscoreNameBuilder[m_nCurrentCharPos];
                        }
                        else if (m_nCurrentCharPos >= 3)
                        {
                            m_currentChar = m_hiscoreNameBuilder[--m_nCurrentCharPos];
                        }
                    }
                    else if (m_Game.UserInputState.IsUserAction(UserAction.ButtonY))
                    {
                        // Y saves at once. Slots the cursor never reached stay blank.
                        SaveHiscore(new string(m_hiscoreNameBuilder));
                        m_showMode = SkyBurnerScreenHiScoresMode.View;
                    }
                    else if (m_Game.UserInputState.IsUserAction(UserAction.Back))
                    {
                        // Back saves the score under the literal name "abc" instead of the typed
                        // letters.
                        SaveHiscore("abc");
                        m_showMode = SkyBurnerScreenHiScoresMode.View;
                    }

                    // Runs after every branch, so the letter shown always matches the current
                    // choice until the cursor passes slot 2.
                    if (m_nCurrentCharPos < 3)
                    {
                        m_hiscoreNameBuilder[m_nCurrentCharPos] = m_currentChar;
                    }
                    return;
            }
        }

        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            base.Draw(gameTime, pActiveCamera);
            // The title is drawn in both modes.
            m_Game.BitmapFont.PrintCenterX(40, "sky burner   hi score", 32);

            switch (m_showMode)
            {
                case SkyBurnerScreenHiScoresMode.View:
                    HiscoreTable hiscoreTable = HiscoreTable.Instance();
                    for (int i = 0; i < hiscoreTable.ItemCount; i++)
                    {
                        HiscoreItem hiscore = hiscoreTable.GetAt(i);
                        // Rows start at y = 120, 25 pixels apart. The score is right-aligned in
                        // six characters; for example, 1200 prints as "  1200".
                        m_Game.BitmapFont.PrintCenterX(120 + i * 25, string.Format("{0}     {1,6}", hiscore.Name, hiscore.Score), 16);
                    }
                    return;
                case SkyBurnerScreenHiScoresMode.Input:
                    m_Game.BitmapFont.PrintCenterX(100, "congratulation", 32);
                    m_Game.BitmapFont.PrintCenterX(140, "insert you name", 32);
                    m_Game.BitmapFont.PrintCenterX(200, new string(m_hiscoreNameBuilder), 32);
                    // The button icons are sprites, so they are drawn inside their own Begin/End
                    // pair, separate from the bitmap-font text.
                    m_Game.SpriteBatch.Begin();
                    m_Game.SpriteBatch.Draw(m_buttonsTexture[(int)Buttons.PadButtonY], new Rectangle(140, 240, 32, 32), Color.White);
                    m_Game.SpriteBatch.Draw(m_buttonsTexture[(int)Buttons.PadButtonA], new Rectangle(340, 240, 32, 32), Color.White);
                    m_Game.SpriteBatch.Draw(m_buttonsTexture[(int)Buttons.PadButtonB], new Rectangle(540, 240, 32, 32), Color.White);
                    m_Game.SpriteBatch.End();
                    // Each label sits 40 pixels right of its icon at x = 140, 340 and 540, and 10
                    // pixels lower.
                    m_Game.BitmapFont.Print(180, 250, "Confirm", 16);
                    m_Game.BitmapFont.Print(380, 250, "Insert", 16);
                    m_Game.BitmapFont.Print(580, 250, "Delete", 16);
                    return;
            }

                
        }

    }
}
