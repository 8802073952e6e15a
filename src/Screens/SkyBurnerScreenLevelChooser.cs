/*
 * Lets the player pick a level: entries from an XML list are loaded once in the constructor, each
 * with a preview planet model. Update steps and wraps the selection, goes back to the main screen,
 * or hands the chosen level file to the in-game screen and activates it. Planets are updated and
 * drawn with the screen's own fixed camera rather than the one passed in.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner.Screens
{
    class SkyBurnerScreenLevelChooser : SkyBurnerScreenBase
    {
        /// <summary>
        /// One list entry: the texts shown, the level file handed to the game screen, and a planet
        /// model drawn as its preview. A missing Name, Description, LevelFile or Model element
        /// makes SelectSingleNode return null, and the constructor then throws.
        /// </summary>
        private class SkyBurnerLevel : BaseDrawableObject
        {
            private String m_planetName;
            // --------------------------------------------------
            public String Name
            {
                get { return m_planetName; }
            }
            
            private String m_planetDescription;
            // --------------------------------------------------
            public String Description
            {
                get { return m_planetDescription; }
            }
            
            private String m_planetLevelFile;
            // --------------------------------------------------
            public String LevelFile
            {
                get { return m_planetLevelFile; }
            }
            
            private MOODModel m_planetModel;
            private MOODBlinnPhongShader m_moodBlinnPhongShader;

            /// <summary>
            /// Fixed light position given to the shader on each Draw, so only the planet's rotation
            /// changes its lit side.
            /// </summary>
            Vector3 m_vLightPosition = new Vector3(10.0f, 30.0f, -30.0f);
            
            public SkyBurnerLevel(BaseGame game, XmlNode xmlLevelNode)
                : base(game)
            {
                m_planetName = xmlLevelNode.SelectSingleNode("Name").InnerText;
                m_planetDescription = xmlLevelNode.SelectSingleNode("Description").InnerText;
                m_planetLevelFile = xmlLevelNode.SelectSingleNode("LevelFile").InnerText;

                // Create the model
                String strModelFile = xmlLevelNode.SelectSingleNode("Model").InnerText;

                m_planetModel = new MOODModel(game, strModelFile);

                m_moodBlinnPhongShader = (MOODBlinnPhongShader)m_Game.ShadersManager.GetShader("BlinnPhongShader");

                m_customEffect = game.ContentManager.Load<Effect>(@"Data\Shaders\SkyBurnerStarFighter");

                m_vLightDirection = new Vector3(0.4f, 0.4f, -1.0f);
                m_vLightAmbient = new Vector4(0.3f, 0.3f, 0.4f, 1);
                m_vLightDiffuse = new Vector4(0.9f, 1.0f, 1.0f, 1.0f);
                m_vLightSpecular = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);

            }

            public override void Update(GameTime gameTime, Camera pActiveCamera)
            {
                // The angle is total game time in seconds, so the planet turns one radian per
                // second, and it sits 10 units above the origin in front of the menu camera.
                m_planetModel.WorldMatrix = Matrix.CreateRotationY((float)gameTime.TotalGameTime.TotalSeconds) *
                                            Matrix.CreateTranslation(0.0f,10.0f,0.0f);

                m_planetModel.ViewMatrix = Matrix.CreateLookAt(pActiveCamera.Position, pActiveCamera.LookAt, pActiveCamera.Up);

                m_planetModel.ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(pActiveCamera.FOV,
                                pActiveCamera.AspectRatio, pActiveCamera.NearPlane,
                                pActiveCamera.FarPlane);

            }

            public override void Draw(GameTime gameTime, Camera pActiveCamera)
            {
                // States are set on each draw so the planet renders opaque and with both faces,
                // whatever the previous drawing left set.
                m_Game.GraphicsDevice.RenderState.CullMode = CullMode.None;

                m_Game.GraphicsDevice.RenderState.DepthBufferEnable = true;
                m_Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                m_Game.GraphicsDevice.RenderState.AlphaTestEnable = false;

                m_moodBlinnPhongShader.Draw(gameTime, pActiveCamera, pActiveCamera.Position, m_vLightPosition, m_planetModel);

            }

        }

        // LEVEL CHOOSER START
        Collection<SkyBurnerLevel> m_levelList = new Collection<SkyBurnerLevel>();

        /// <summary>
        /// Looks along +Z from Z = -50; it alone places the planets, and the camera passed to
        /// Update and Draw is ignored for them.
        /// </summary>
        Camera m_cameraMenu;

        int m_nSelectedLevelIndex;

        public SkyBurnerScreenLevelChooser(BaseGame game, ScreenManager pScreenManager, int nScreenID, bool bActive)
            :base(game,pScreenManager, nScreenID,bActive)
        {
            m_cameraMenu = new Camera(game);

            m_cameraMenu.Position = new Vector3(0, 0, -50.0f);
            m_cameraMenu.Up = new Vector3(0, 1, 0);
            m_cameraMenu.View = new Vector3(0, 0, 1);
            m_cameraMenu.NearPlane = 0.1f;
            m_cameraMenu.FarPlane = 1500.0f;
            m_cameraMenu.FOV = MathHelper.PiOver2;

            // Taken once at construction; an 800 by 600 viewport gives 1.333.
            m_cameraMenu.AspectRatio = (float)m_Game.GraphicsDevice.Viewport.Width /
                                         m_Game.GraphicsDevice.Viewport.Height;

            XmlDocument doc = new XmlDocument();
            XmlNode docnode;
            try
            {
                doc.Load(@"Data\Levels\Levels.xml");

                docnode = doc.DocumentElement;

                // Every child of the root becomes a level in document order, which is the order
                // Left and Right step through.
                foreach (XmlNode level in docnode.ChildNodes)
                {
                    m_levelList.Add(new SkyBurnerLevel(m_Game, level));
                }
                

            }
            catch (System.Xml.XmlException e)
            {
                // Only XmlException is caught here: levels added before the failure stay, and the
                // screen still opens with them or with none. Other exceptions leave the
                // constructor.
                m_Game.Console.Print("SkyBurnerScreenLevelChooser.Ctor : " + e.Message);
            }

            m_nSelectedLevelIndex = 0;
        }

        public override void Activate()
        {
            base.Activate();

            // Each activation starts again at the first level.
            m_nSelectedLevelIndex = 0;
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            base.Update(gameTime, pActiveCamera);

            // Right, Left and Back are checked in that order and only one is handled per frame, so
            // the index moves by at most one. The wrap below needs this: with 3 levels, -1 becomes
            // (-1 + 3) % 3 = 2 and 3 becomes 6 % 3 = 0.
            if (m_Game.UserInputState.IsUserAction(UserAction.Right))
            {
                m_nSelectedLevelIndex++;
                m_Game.SoundManager.PlaySound("Click");
            }
            else
                if (m_Game.UserInputState.IsUserAction(UserAction.Left))
                {
                    m_nSelectedLevelIndex--;
                    m_Game.SoundManager.PlaySound("Click");
                }
                else
                    if (m_Game.UserInputState.IsUserAction(UserAction.Back))
                    {
                        m_Game.SoundManager.PlaySound("Highlight");
                        m_screenManager.ActivateScreen(SkyBurnerScreenID.sbs_Main);
                
                    }

            // With no level read there is nothing to choose; Back still returns.
            if (m_levelList.Count == 0)
                return;

            // The index is brought back into range before any use, including ButtonA in the same
            // frame.
            m_nSelectedLevelIndex = (m_nSelectedLevelIndex + m_levelList.Count) % m_levelList.Count;

            // A level starts only if its file exists; otherwise ButtonA has no effect. In both
            // cases the preview is not updated this frame.
            if (m_Game.UserInputState.IsUserAction(UserAction.ButtonA))
            {
                // Is level
                if (File.Exists(m_levelList[m_nSelectedLevelIndex].LevelFile))
                {
                    // The cast assumes the sbs_Game screen is SkyBurnerScreenInGame; its level
                    // file is set before that screen is activated.
                    SkyBurnerScreenInGame screenGame = (SkyBurnerScreenInGame)m_screenManager.GetScreen(SkyBurnerScreenID.sbs_Game);

                    m_Game.SoundManager.PlaySound("Highlight");
                    screenGame.GameLevelFile = m_levelList[m_nSelectedLevelIndex].LevelFile;
                    m_screenManager.ActivateScreen(SkyBurnerScreenID.sbs_Game);
                    return;
                }
            }
            else
            {
                // Only the selected level is updated, so other planets keep their last matrices
                // until chosen again.
                m_levelList[m_nSelectedLevelIndex].Update(gameTime, m_cameraMenu);
            }
        }

        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            m_Game.GraphicsDevice.Clear(Color.Black);

            if (m_levelList.Count == 0)
                return;

            m_levelList[m_nSelectedLevelIndex].Draw(gameTime, m_cameraMenu);

            // Checked every frame, so a level file created on disk becomes playable without
            // reopening the screen.
            if (!File.Exists(m_levelList[m_nSelectedLevelIndex].LevelFile))
            {
                m_Game.BitmapFont.PrintCenterX(200, @"Not Available", 32);
            }

            // Name at the top in size 32, description lower in size 16, both centred horizontally.
            m_Game.BitmapFont.PrintCenterX(10, m_levelList[m_nSelectedLevelIndex].Name, 32);
            m_Game.BitmapFont.PrintCenterX(400, m_levelList[m_nSelectedLevelIndex].Description, 16);
        }

         // LEVEL CHOOSER END
    }
}
