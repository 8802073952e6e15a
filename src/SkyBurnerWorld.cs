/*
 * Holds one playable level: sky cube, terrain, player fighter, enemy waves, bonuses, bullets and
 * HUD, set up from a world XML file. Construction creates the enemy AI manager and HUD, resets the
 * global scores and seeds the hiscore from the top table entry, so the hiscore table must be
 * loaded first. Load parses the file, creating the terrain and dynamic-code calls by reflection,
 * and registers the drawables only after all sections parse; any exception is stored, after which
 * OnUpdate does nothing and OnDraw shows an error notice. OnUpdate branches on the player status,
 * and OnDraw renders the scene and then the HUD.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using SkyBurner.AI;
using SkyBurner.Screens;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Reflection;
using System.Runtime.Remoting;

namespace SkyBurner
{
    public class SkyBurnerWorld : BaseWorld
    {
        // ********** world objects
        protected SkyCube               m_tcSkyCube;
        /// <summary>
        /// Created by reflection in Load from the Terrain node's Class text.
        /// </summary>
        protected InfiniteTerrainBase   m_tcInfiniteTerrain;

        // ********** player
        protected StarFighter           m_tcStarFighter;
        public SkyCube                  SkyCube
        {
            get { return m_tcSkyCube; }
        }
        public StarFighter              Player
        {
            get { return m_tcStarFighter; }
        }

        // ********** others
        protected SkyBurnerBonusManager m_bounusManager;
        /// <summary>
        /// Created in the constructor, before Load, so Load can add attack waves to it.
        /// </summary>
        protected SkyBurnerEnemyAIManager   m_enemyAIManager;

        // ********** world bullets
        protected Collection<SkyBurnerBulletBase>   m_bulletList = new Collection<SkyBurnerBulletBase>();

        // ********** gameplay hud
        protected SkyBurnerHUD          m_gameHUD;

        // ********** exception msg
        protected String                m_exceptionMessage;


        public SkyBurnerWorld(BaseGame game)
            : base(game)
        {
            // An empty string means no load error; OnUpdate and OnDraw both test against "".
            m_exceptionMessage = "";
            // create
            m_enemyAIManager    = new SkyBurnerEnemyAIManager(m_Game, this);

            // configure camera
            m_Camera.Position   = new Vector3(0.0f, 1.5f, 0.0f);

            // HUD
            m_gameHUD           = new SkyBurnerHUD(m_Game);

            SkyBurnerGlobal.Reset();
            // GetAt(0) throws when the table is empty, so at least one hiscore entry must exist
            // before a world is built.
            SkyBurnerGlobal.HiScore     = HiscoreTable.Instance().GetAt(0).Score;

            // game register object, when it will be destroyed by GC --> dispose
            m_Game.RegisterObject(this);
        }


        /// <summary>
        /// Only the base reset runs; the world adds nothing of its own here.
        /// </summary>
        public override void OnDeviceReset()
        {
            base.OnDeviceReset();
        }


        /// <summary>
        /// Expects SunLight, SkyBox, Terrain and Player sections, with EnemyUnits and DynamicCode
        /// optional; a missing required node surfaces as an exception caught below and stored in
        /// m_exceptionMessage.
        /// </summary>
        public void Load(String pWorld)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(pWorld);
                String[] recordVal;
                XmlNode nposition;

                // ********** world root
                XmlNode root = doc.DocumentElement;

                // ********** sun light
                XmlNode lightSunNode    = root.SelectSingleNode("SunLight");
                nposition               = lightSunNode.SelectSingleNode("Position");
                // Vector texts are split on single spaces and parsed with the invariant culture,
                // so fields must be separated by exactly one space and use '.' as the decimal
                // point; a doubled space yields an empty field that Convert.ToSingle rejects.
                recordVal               = nposition.InnerText.Split(" ".ToCharArray());
                // The light is registered under the key "SunLight", with the second vector set to
                // zero.
                AddLight("SunLight",
                    new BaseWorldLight(       // position
                    new Vector3(
                        Convert.ToSingle(recordVal[0], CultureInfo.InvariantCulture),
                        Convert.ToSingle(recordVal[1], CultureInfo.InvariantCulture),
                        Convert.ToSingle(recordVal[2], CultureInfo.InvariantCulture)),
                    Vector3.Zero
                ));



                // ********** sky cube
                XmlNode skyNode         = root.SelectSingleNode("SkyBox");
                m_tcSkyCube             = new SkyCube(
                                            m_Game,
                                            skyNode.SelectSingleNode("Model").InnerText,
                                            skyNode.SelectSingleNode("Texture").InnerText,
                                            skyNode.SelectSingleNode("Shader").InnerText,
                                            Convert.ToSingle(skyNode.SelectSingleNode("Scale").InnerText, CultureInfo.InvariantCulture)
                                            );

                // ********** infinite terrain
                XmlNode tnode           = root.SelectSingleNode("Terrain");
                String terrClass        = tnode.SelectSingleNode("Class").InnerText;
                // The Class text has the form "assembly:type", so "Asm:Ns.Terrain" asks Activator
                // for type Ns.Terrain in assembly Asm; only the first two parts of the split are
                // used.
                recordVal               = terrClass.Split(":".ToCharArray());
                ObjectHandle handle     = Activator.CreateInstance(recordVal[0], recordVal[1]);
                m_tcInfiniteTerrain     = (InfiniteTerrainBase)handle.Unwrap();
                String scale            = tnode.SelectSingleNode("Scale").InnerText;
                recordVal               = scale.Split(" ".ToCharArray());
                // Initialize must come before Load, which receives the Custom node;
                // SelectSingleNode returns null when that node is absent.
                m_tcInfiniteTerrain.Initialize(m_Game,
                                            Convert.ToSingle(recordVal[0], CultureInfo.InvariantCulture),
                                            Convert.ToSingle(recordVal[1], CultureInfo.InvariantCulture),
                                            Convert.ToSingle(recordVal[2], CultureInfo.InvariantCulture),
                                            Convert.ToInt32(tnode.SelectSingleNode("Size").InnerText),
                                            Convert.ToInt32(tnode.SelectSingleNode("PatchCount").InnerText),
                                            Convert.ToSingle(tnode.SelectSingleNode("Translate").InnerText, CultureInfo.InvariantCulture)
                                            );
                // The Custom subtree is handed over unparsed so each terrain class can read its
                // own settings.
                XmlNode custom          = tnode.SelectSingleNode("Custom");

                m_tcInfiniteTerrain.Load(custom);


                // Lighting is applied after Initialize and Load, so these values are the ones the
                // terrain ends up with.
                String lightDir         = tnode.SelectSingleNode("LightDirection").InnerText;
                recordVal               = lightDir.Split(" ".ToCharArray());
                m_tcInfiniteTerrain.LightDirection = new Vector3(
                                            Convert.ToSingle(recordVal[0], CultureInfo.InvariantCulture),
                                            Convert.ToSingle(recordVal[1], CultureInfo.InvariantCulture),
                                            Convert.ToSingle(recordVal[2], CultureInfo.InvariantCulture)
                                            );

                String lightAmbient     = tnode.SelectSingleNode("LightAmbient").InnerText;
                recordVal               = lightAmbient.Split(" ".ToCharArray());
                m_tcInfiniteTerrain.LightAmbient = new Vector4(
                                            Convert.ToSingle(recordVal[0], CultureInfo.InvariantCulture),
                                            Convert.ToSingle(recordVal[1], CultureInfo.InvariantCulture),
                                            Convert.ToSingle(recordVal[2], CultureInfo.InvariantCulture),
                                            Convert.ToSingle(recordVal[3], CultureInfo.InvariantCulture)
                                            );

                String lightDiffuse     = tnode.SelectSingleNode("LightDiffuse").InnerText;
                recordVal               = lightDiffuse.Split(" ".ToCharArray());
                m_tcInfiniteTerrain.LightDiffuse = new Vector4(
                                            Convert.ToSingle(recordVal[0], CultureInfo.InvariantCulture),
                                            Convert.ToSingle(recordVal[1], CultureInfo.InvariantCulture),
                                            Convert.ToSingle(recordVal[2], CultureInfo.InvariantCulture),
                                            Convert.ToSingle(recordVal[3], CultureInfo.InvariantCulture)
                                            );




                // ********** enemy units
                XmlNode aiNode          = root.SelectSingleNode("EnemyUnits");
                // AIActive is read as an integer: 0 turns the manager off and any other number
                // turns it on.
                if(aiNode != null)
                {
                    m_enemyAIManager.Active = (Convert.ToInt32(aiNode.Attributes["AIActive"].Value) == 0) ? false : true;

                    // Only element children are visited, in document order, each becoming one
                    // attack wave built from its two class attributes and its own node.
                    foreach(XmlNode an in aiNode.SelectNodes("*"))
                    {
                        String  aiClass     = an.Attributes["ControllerClass"].Value;
                        String  euClass     = an.Attributes["UnitControllerClass"].Value;

                        m_enemyAIManager.AddEnemyAttackWave(this.m_Game,aiClass, euClass ,an);
                    }
                }

                // ********** player
                XmlNode nPlayer         = root.SelectSingleNode("Player");
                // The player starts at (0, 1.5, 0), the same height the constructor gives the
                // camera, and reads its settings from the Player node.
                m_tcStarFighter         = new StarFighter(
                                            m_Game,
                                            this,
                                            new Vector3(
                                                0.0f,               // x
                                                1.5f,               // y
                                                0.0f),              // z
                                            nPlayer);

                // ********** bonus manager
                m_bounusManager         = new SkyBurnerBonusManager(m_Game, this);

                // ********** dynamic code
                XmlNode nDynCode        = root.SelectSingleNode("DynamicCode");
                if (nDynCode != null)
                {
                    // Each child element names a public method on m_dynamicCodeManager; it is
                    // called with this world and a property bag built from the child's elements.
                    foreach (XmlNode ndyncode in nDynCode.SelectNodes("*"))
                    {
                        // GetMethod(string) only finds public methods by name; an unknown name is
                        // reported on the console and skipped instead of stopping the load.
                        String methodName = ndyncode.Attributes["InvokeMethod"].Value;
                        MethodInfo method = m_dynamicCodeManager.GetType().GetMethod(methodName);
                        if (method != null)
                        {
                            // An exception thrown inside the invoked method reaches the catch
                            // below wrapped in a TargetInvocationException, so the stored message
                            // is the wrapper's.
                            method.Invoke(m_dynamicCodeManager, new object[] { this, new XMLPropertyBag(ndyncode) });
                        }
                        else
                        {
                            m_Game.Console.Print("SkyBurnerWorld.Load : cannot invoke dyncode method " + methodName);
                        }
                    }
                }

                // ********** we add the object to draw when the maps are fully created
                m_drawableObjects.Add(m_tcSkyCube);
                // All five objects are added only after every section above has parsed, so an
                // exception earlier leaves none of them in m_drawableObjects.
                m_drawableObjects.Add(m_tcInfiniteTerrain);
                m_drawableObjects.Add(m_bounusManager);
                m_drawableObjects.Add(m_enemyAIManager);
                m_drawableObjects.Add(m_tcStarFighter);
            }
            catch (Exception e)
            {
                // A non-empty message makes OnUpdate return at once and OnDraw show the error
                // notice instead of the scene.
                m_exceptionMessage = e.Message;
                m_Game.Console.Print("SkyBurnerWorld.Load : " + e.Message);
                m_Game.Console.Print(e.StackTrace);
            }
        }


        public enum BulletFrom
        {
            Player      = 0,
            Enemy       = 1
        };


        /// <summary>
        /// Bullets from every source go into one list, which OnUpdate advances and collision-tests
        /// and RenderSceneToTexture draws.
        /// </summary>
        public void AddBullet(SkyBurnerBulletBase pBullet, BulletFrom pFrom)
        {
            m_bulletList.Add(pBullet);
        }



        protected override void OnUpdate(GameTime gameTime)
        {
            // After a failed load nothing is updated, since the world objects may not exist.
            if (m_exceptionMessage != "") return;

            switch (m_tcStarFighter.Status)
            {
                case StarFighterStatus.Dead:
                // In both end states the world is frozen; button A leads to the hiscore input
                // screen when the score qualifies, otherwise back to the main screen.
                case StarFighterStatus.LevelComplete:
                    if (m_Game.UserInputState.IsUserAction(UserAction.ButtonA))
                    {
                        HiscoreTable ht = HiscoreTable.Instance();

                        // if its a hiscore record, then screen input will be activated
                        if (ht.IsHiscore(SkyBurnerGlobal.Score))
                        {
                            // Mode and NewHiscore are set before activation so the screen opens in
                            // input mode with the score to record.
                            SkyBurnerScreenHiScores screen = (SkyBurnerScreenHiScores)m_Game.ScreenManager.GetScreen(SkyBurnerScreenID.sbs_Highscores);
                            screen.Mode         = SkyBurnerScreenHiScoresMode.Input;
                            screen.NewHiscore   = SkyBurnerGlobal.Score;
                            m_Game.ScreenManager.ActivateScreen(SkyBurnerScreenID.sbs_Highscores);
                        }
                        else m_Game.ScreenManager.ActivateScreen(SkyBurnerScreenID.sbs_Main);
                    }
                    break;

                // Objects keep updating, but there is no input processing, bullet update,
                // collision test or camera move, so the camera stays where it was when the escape
                // began.
                case StarFighterStatus.Escape:
                    // just fly away, no user input
                    foreach (BaseDrawableObject ro in m_drawableObjects)
                        ro.Update(gameTime, m_Camera);
                    break;

                case StarFighterStatus.Alive:
                // Falling and Exploding still take input and run collisions just like Alive.
                case StarFighterStatus.Falling:
                case StarFighterStatus.Exploding:
                    // Input is processed first so every update below sees this frame's state.
                    m_Game.UserInputState.Process(gameTime);

                    // for each update, we will update all bullets and check collision one bullet by one bullet
                    if (m_bulletList.Count > 0)
                    {
                        int b = 0;
                        // The index advances only when the bullet survives, because RemoveAt
                        // shifts later bullets down; a bullet removed at slot 2 lets the next one,
                        // now at slot 2, be tested at once.
                        while (b < m_bulletList.Count)
                        {
                            if (m_bulletList[b].Alive)
                            {
                                // The bullet moves before the tests, so collisions use its new
                                // position.
                                m_bulletList[b].Update(gameTime, m_Camera);

                                // check collision
                                bool destroy = false;
                                // The assignment makes destroy true on a player hit, and enemy
                                // tests are then skipped for this bullet.
                                if (destroy = m_tcStarFighter.BoundingBox.Intersect(m_bulletList[b].BoundingSphere))
                                {
                                    // hit player
                                    m_tcStarFighter.HandleCollision(m_bulletList[b]);
                                }
                                else
                                {
                                    // check with enemy units
                                    if (m_enemyAIManager.ActiveEnemyAIHandler != null)
                                    {
                                        // For each unit the ram test against the player comes
                                        // first; a ram is handled on both sides, ends the scan and
                                        // leaves destroy false, so the bullet survives. Otherwise
                                        // the bullet is tested against that unit: with units 0 and
                                        // 1 and the bullet inside unit 1, unit 0 fails both tests,
                                        // unit 1 calls EnemyUnitHandleCollision(1, bullet) and the
                                        // bullet is removed.
                                        int neu = m_enemyAIManager.ActiveEnemyAIHandler.GetEnemyUnitCount();
                                        for (int f = 0; f < neu; f++)
                                        {
                                            // test if we hit an enemy unit with the player without shooting
                                            if (m_enemyAIManager.ActiveEnemyAIHandler.GetEnemyUnitAt(f).BoundingBox.Intersect(m_tcStarFighter.BoundingBox))
                                            {
                                                m_tcStarFighter.HandleCollisionWithEnemy(m_enemyAIManager.ActiveEnemyAIHandler.GetEnemyUnitAt(f));
                                                m_enemyAIManager.ActiveEnemyAIHandler.EnemyUnitHandleCollisionWithPlayer(f, m_tcStarFighter);
                                                break;  // no need to test all enemy units, its enough for this round
                                            }
                                            else
                                            {
                                                // hit enemy unit
                                                if (destroy = m_enemyAIManager.ActiveEnemyAIHandler.GetEnemyUnitAt(f).BoundingBox.Intersect(m_bulletList[b].BoundingSphere))
                                                {
                                                    m_enemyAIManager.ActiveEnemyAIHandler.EnemyUnitHandleCollision(f, m_bulletList[b]);
                                                    break; // no need to test all enemy units, its enough for this round
                                                }
                                            }
                                        }
                                    }
                                }

                                // OnDead runs before removal in both the hit and the not-alive
                                // path.
                                if (destroy)
                                {
                                    m_bulletList[b].OnDead();
                                    m_bulletList.RemoveAt(b);
                                }
                                else
                                {
                                    ++b;
                                }
                            }
                            else
                            {
                                // Bullets no longer alive are removed without an update or
                                // collision test.
                                m_bulletList[b].OnDead();
                                m_bulletList.RemoveAt(b);
                            }
                        }
                    }
                    else
                    {
                        // check collision
                        // check with enemy units
                        if (m_enemyAIManager.ActiveEnemyAIHandler != null)
                        {
                            // With no bullets in flight only the ram test between the player and
                            // each enemy unit runs, ending at the first overlap.
                            int neu = m_enemyAIManager.ActiveEnemyAIHandler.GetEnemyUnitCount();
                            for (int f = 0; f < neu; f++)
                            {
                                // test if we hit an enemy unit with the player without shooting
                                if (m_enemyAIManager.ActiveEnemyAIHandler.GetEnemyUnitAt(f).BoundingBox.Intersect(m_tcStarFighter.BoundingBox))
                                {
                                    m_tcStarFighter.HandleCollisionWithEnemy(m_enemyAIManager.ActiveEnemyAIHandler.GetEnemyUnitAt(f));
                                    m_enemyAIManager.ActiveEnemyAIHandler.EnemyUnitHandleCollisionWithPlayer(f, m_tcStarFighter);
                                    break;  // no need to test all enemy units, its enough for this round
                                }
                            }
                        }
                    }

                    // update world objects
                    foreach (BaseDrawableObject ro in m_drawableObjects)
                        ro.Update(gameTime, m_Camera);

                    // update enemy ai
                    m_enemyAIManager.Update(gameTime, m_tcStarFighter, this);
                    // Escape is entered only when the AI manager is active and reports no enemies
                    // left; with AI off the level never ends here.
                    if(m_enemyAIManager.Active && m_enemyAIManager.NoMoreEnemy)
                    {
                        m_tcStarFighter.Status  = StarFighterStatus.Escape;
                    }

                    // camera object
                    if (m_tcStarFighter.Status != StarFighterStatus.Escape)
                    {
                        // The camera follows the player's X, stays 2 units back in Z and keeps its
                        // own height: a player at (3, 1.5, 10) puts the camera at (3, 1.5, 8).
                        m_Camera.Set(
                            m_tcStarFighter.Position.X,
                            m_Camera.Position.Y,
                            m_tcStarFighter.Position.Z - 2.0f
                            );
                    }


                    m_Camera.Rotate(m_tcStarFighter.Roll, Vector3.UnitZ);
                    // The view direction is the unit vector from the camera to the player, so the
                    // camera keeps looking at the fighter after the roll.
                    m_Camera.View = Vector3.Normalize(m_tcStarFighter.Position - m_Camera.Position);

                    break;
            }
        }


        /// <summary>
        /// Draws to whatever render target is currently bound: world objects first, then bullets,
        /// then the end-of-game text over them.
        /// </summary>
        protected void RenderSceneToTexture(GameTime gameTime, GraphicsDevice pGraphicsDevice, Camera pCamera)
        {
            foreach (BaseDrawableObject ro in m_drawableObjects)
                ro.Draw(gameTime, pCamera);

            foreach (SkyBurnerBulletBase b in m_bulletList)
                b.Draw(gameTime, pCamera);

            switch(m_tcStarFighter.Status)
            {
                case StarFighterStatus.Dead:
                    // Centred text at y 250 and size 48; the level-complete lines sit 60 pixels
                    // apart, which is 48 plus a 12-pixel gap.
                    m_Game.BitmapFont.PrintCenterX(250, "Game Over", 48);
                    break;
                case StarFighterStatus.LevelComplete:
                        m_Game.BitmapFont.PrintCenterX(250, "Congratulations", 48);
                        m_Game.BitmapFont.PrintCenterX(310, "Level Complete", 48);
                        break;
            }
        }


        /// <summary>
        /// On a load error only a black screen with a fixed notice is drawn; the message itself was
        /// printed to the console in Load.
        /// </summary>
        protected override void OnDraw(GameTime gameTime)
        {
            if(m_exceptionMessage != "")
            {
                m_Game.GraphicsDevice.Clear(Color.Black);
                // BitmapFont skips the space, leaving a gap between the two words.
                m_Game.BitmapFont.PrintCenterX(10, "Exception caught", 10);
                return;
            }

            RenderSceneToTexture(gameTime, m_Game.GraphicsDevice, m_Camera);
            // The HUD is drawn after the scene so it appears on top.
            m_gameHUD.Draw(gameTime);
        }
    }
}
