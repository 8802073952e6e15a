/*
 * Configures and starts the concrete game. The constructor reads the screen size and the
 * full-screen flag from the XML config, so they are set on the device manager before the device is
 * created; a load or parse failure leaves the constructor as an exception. Initialize runs the
 * base setup first and then applies the remaining config values. It then loads the font, sounds,
 * shaders and high scores, registers the six screens and shows the main screen with its music.
 */
using System;
using System.Xml;

using SkyBurner.Screens;

namespace SkyBurner
{
    public class SkyBurnerGame : BaseGame
    {
        public SkyBurnerGame()
            : base()
        {
            // Exposed through TexturePath for code that looks up textures.
            m_texturePath = "Data\\Textures";
            XmlDocument xmlDocument = new XmlDocument();

            try
            {
                // Caricamento risorse e inizializzazione parametri da config file
                xmlDocument.Load("Data\\Config\\Config.xml");
                // The property bag is kept so Initialize can read further settings from it.
                m_configPropertyBag = new XMLPropertyBag(xmlDocument.DocumentElement);

                m_graphicsDeviceManager.PreferredBackBufferWidth = m_configPropertyBag.GetValue<int>("ScreenWidth", XMLPropertyBagValueType.vtInteger);
                m_graphicsDeviceManager.PreferredBackBufferHeight = m_configPropertyBag.GetValue<int>("ScreenHeight", XMLPropertyBagValueType.vtInteger);
                // Any non-zero value selects full screen.
                m_graphicsDeviceManager.IsFullScreen = m_configPropertyBag.GetValue<int>("Fullscreen", XMLPropertyBagValueType.vtInteger) != 0;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected override void Initialize()
        {
            // The base call creates the console, sound, shader and screen managers that the steps
            // below use.
            base.Initialize();
            // The printed version is the assembly version read in the BaseGame constructor.
            Console.Print(string.Format("SkyBurner Game ver {0} by Jane Doe", m_Version));
            Console.Print("   http://author-blog.example/");
            Console.Print("");

            // If reading the settings fails, this stays 0 and audio is disabled. Settings read
            // before the failing one keep the values they received.
            int audioEnabled = 0;

            try
            {
                audioEnabled = m_configPropertyBag.GetValue<int>("AudioEnabled", XMLPropertyBagValueType.vtInteger);
                Console.Enabled = m_configPropertyBag.GetValue<int>("ConsoleEnabled", XMLPropertyBagValueType.vtInteger) != 0;
                UserInputState.KeyboardSensibility = m_configPropertyBag.GetValue<float>("KeyboardSensibility", XMLPropertyBagValueType.vtFloat);
            }
            catch (Exception e)
            {
                Console.Print("SkyBurnerGame.Initialize exception: " + e.Message);
            }

            m_bitmapFont = new BitmapFont(this, "Data\\Textures\\HUD\\bw_Letters", "Data\\Textures\\HUD\\bw_Numbers", 26);
            // The enabled flag is set before the sound manager is initialized.
            m_soundManager.Enabled = audioEnabled != 0;
            m_soundManager.Initialize("Data\\Sounds", "SkyBurnerSounds.xgs");
            m_shadersManager.Load("Data\\Shaders\\Shaders.xml");

            // A missing or unreadable high-score file is only reported on the console, and startup
            // continues.
            try
            {
                HiscoreTable.Instance().Load("Data\\Config\\Hiscores.xml");
            }
            catch (Exception e)
            {
                Console.Print("SkyBurnerGame.Initialize Hiscore exception: " + e.Message);
            }

            // Add Screens: Main, LevelChooser, Ingame, Credits, HiScores, Config
            m_screenManager.AddScreen(new SkyBurnerScreenMain(this, m_screenManager, (int)SkyBurnerScreenID.sbs_Main, false));
            m_screenManager.AddScreen(new SkyBurnerScreenLevelChooser(this, m_screenManager, (int)SkyBurnerScreenID.sbs_LevelChooser, false));
            m_screenManager.AddScreen(new SkyBurnerScreenInGame(this, m_screenManager, (int)SkyBurnerScreenID.sbs_Game, false));
            m_screenManager.AddScreen(new SkyBurnerScreenCredits(this, m_screenManager, (int)SkyBurnerScreenID.sbs_Credits, false));
            m_screenManager.AddScreen(new SkyBurnerScreenHiScores(this, m_screenManager, (int)SkyBurnerScreenID.sbs_Highscores, false));
            m_screenManager.AddScreen(new SkyBurnerScreenConfig(this, m_screenManager, (int)SkyBurnerScreenID.sbs_Config, false));

            // Screens are identified by their SkyBurnerScreenID values, and the main screen is
            // activated only after all six are added.
            m_screenManager.ActivateScreen(SkyBurnerScreenID.sbs_Main);
            m_soundManager.PlayBackgroundMusic("MainTheme");
        }

        protected override void LoadGraphicsContent(bool loadAllContent)
        {
        }

        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            // Content loaded through the content manager is released only when all content is
            // being unloaded.
            if (unloadAllContent == true)
            {
                m_contentManager.Unload();
            }
        }

        protected override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        private XMLPropertyBag m_configPropertyBag;
    }
}
