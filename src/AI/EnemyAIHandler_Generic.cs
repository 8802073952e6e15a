/*
 * Spawns a configured number of enemy units one at a time, updates and draws them with floating
 * energy bars, and resolves bullet and player hits against them. Initialize must run first: it
 * calls the base setup, then reads Model, UnitCount and UnitSpawnInterval from m_cfgPropertyBag,
 * and Start resets the spawn timer. Update creates each unit by reflection from
 * m_unitHandlerClassName and appends it to the shared m_enemyUnitList. The collision handlers
 * address units by their index in that same list. The handler stays alive while units remain to be
 * spawned or in the list.
 */
using System;
using System.Runtime.Remoting;
using System.Xml.XPath;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SkyBurner.AI
{
    public class EnemyAIHandler_Generic : EnemyAIHandlerBase
    {
        #region Members
        private MOODBlinnPhongShader m_moodBlinnPhongShader;
        private int m_nUnitCount;
        private float m_fUnitSpawnInterval;
        private float m_fLastUnitSpawnTick;
        #endregion

        public EnemyAIHandler_Generic()
        {

        }
        #region EnemyAIHandlerBase
        public override void Initialize(BaseGame game, string pUnitHandlerClass, SkyBurnerWorld pSkyBurnerWorld, XmlNode pConfigNode)
        {
            base.Initialize(game, pUnitHandlerClass, pSkyBurnerWorld, pConfigNode);

            m_enemyUnitModel = new MOODModel(game, m_cfgPropertyBag.GetValue<string>("Model", XMLPropertyBagValueType.vtString));
            // The energy bar floats 0.2 above the top of the model's bounding box, and Draw adds
            // this height to each unit's Y.
            m_fEnergyPosY = m_enemyUnitModel.BoundingBox.Max.Y + 0.2f;

            m_moodBlinnPhongShader = (MOODBlinnPhongShader)m_Game.ShadersManager.GetShader("BlinnPhongShader");

            // UnitCount is counted down once per spawn, so it holds the number of units still to
            // create.
            m_nUnitCount = m_cfgPropertyBag.GetValue<int>("UnitCount", XMLPropertyBagValueType.vtInteger);
            m_fUnitSpawnInterval = m_cfgPropertyBag.GetValue<float>("UnitSpawnInterval", XMLPropertyBagValueType.vtFloat);
        }
        public override void Start(Vector3 pPlayerPosition)
        {
            // The first unit appears as soon as total game time passes UnitSpawnInterval, because
            // the timer starts at 0.
            m_fLastUnitSpawnTick = 0;
        }
        public override void Update(GameTime gameTime, StarFighter pPlayerStarFighter, SkyBurnerWorld pWorld)
        {
            if(m_nUnitCount > 0)
            {
                // With an interval of 500 and the last tick at 0, a unit spawns at 501 ms and the
                // next at over 1001 ms. At most one unit spawns per Update.
                if ((float)gameTime.TotalGameTime.TotalMilliseconds - m_fLastUnitSpawnTick > m_fUnitSpawnInterval)
                {
                    m_fLastUnitSpawnTick = (float)gameTime.TotalGameTime.TotalMilliseconds;

                    // The null assembly name makes the type be looked up in the executing
                    // assembly, and it needs a public parameterless constructor.
                    ObjectHandle handle = Activator.CreateInstance(null, m_unitHandlerClassName);
                    EnemyUnitBase pEnemyUnit = (EnemyUnitBase)handle.Unwrap();
                    // The unit index passed is the remaining count, so a UnitCount of 5 gives
                    // indices 5, 4, 3, 2, 1, whose parity EnemyUnit_Simple uses to pick a side.
                    pEnemyUnit.Initialize(m_Game, this, m_nUnitCount, pPlayerStarFighter, m_enemyUnitModel.BoundingBox, m_cfgPropertyBag);
                    m_enemyUnitList.Add(pEnemyUnit);

                    m_nUnitCount--;
                }
            }
            // The index advances only for survivors, because RemoveAt shifts later units down one
            // slot. Dead units are removed without a final Update.
            for(int i=0; i<m_enemyUnitList.Count; )
            {
                EnemyUnitBase pUnit = m_enemyUnitList[i];
                if (pUnit.IsAlive() == false)
                {
                    m_enemyUnitList.RemoveAt(i);
                    continue;
                }
                pUnit.Update(gameTime, pPlayerStarFighter, pWorld);
                i++;
            }
        }
        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            // View and projection are built once per frame and shared by every unit and energy
            // bar.
            m_mxView = Matrix.CreateLookAt(pActiveCamera.Position, pActiveCamera.LookAt, pActiveCamera.Up);
            m_mxProjection = Matrix.CreatePerspectiveFieldOfView(pActiveCamera.FOV, pActiveCamera.AspectRatio, pActiveCamera.NearPlane, pActiveCamera.FarPlane);

            foreach (EnemyUnitBase s in m_enemyUnitList)
            {
                m_enemyUnitModel.WorldMatrix = s.WorldMatrix;
                m_enemyUnitModel.ViewMatrix = m_mxView;
                m_enemyUnitModel.ProjectionMatrix = m_mxProjection;

                // The light position moves with each unit, so every unit is lit from the same sun
                // offset relative to itself.
                m_moodBlinnPhongShader.Draw(gameTime, pActiveCamera, pActiveCamera.Position, s.Position + m_vSunLightPosition, m_enemyUnitModel);

                if (s.ShowEnergyBar)
                {
                    // Energy 50 gives a bar half the model's unit width and 0.1 tall. Energy is
                    // not clamped, so values outside 0 to 100 stretch or mirror the bar.
                    m_energyBarModel.WorldMatrix = Matrix.CreateScale(s.Energy / 100.0f, 0.1f, 1.0f) * Matrix.CreateTranslation(s.Position.X, s.Position.Y + m_fEnergyPosY, s.Position.Z);
                    m_energyBarModel.ViewMatrix = m_mxView;
                    m_energyBarModel.ProjectionMatrix = m_mxProjection;

                    // All four material terms get the same colour, which runs from the low-energy
                    // colour at 0 to the full-energy colour at 100.
                    m_energyBarModel.Materials[0].Ambient = Vector4.Lerp(m_lowEnergyColor, m_fullEnergyColor, s.Energy / 100.0f);
                    m_energyBarModel.Materials[0].Emissive = Vector4.Lerp(m_lowEnergyColor, m_fullEnergyColor, s.Energy / 100.0f);
                    m_energyBarModel.Materials[0].Diffuse = Vector4.Lerp(m_lowEnergyColor, m_fullEnergyColor, s.Energy / 100.0f);
                    m_energyBarModel.Materials[0].Specular = Vector4.Lerp(m_lowEnergyColor, m_fullEnergyColor, s.Energy / 100.0f);

                    m_energyBarModel.Draw(gameTime, pActiveCamera);
                }
            }
        }
        /// <summary>
        /// pEnemyID is a list index. Removing it shifts every later unit's index down by one.
        /// </summary>
        protected void DestroyUnit(int pEnemyID)
        {
            ParticleEmitterBase pParticleEmitterBase = m_skyBurnerWorld.ParticleSystemManager.CreateEmitter("Explosion");
            pParticleEmitterBase.Position = m_enemyUnitList[pEnemyID].Position;

            m_Game.SoundManager.PlaySound("Explosion3");

            SkyBurnerGlobal.AddScore(100);

            m_enemyUnitList.RemoveAt(pEnemyID);
        }
        public override void EnemyUnitHandleCollision(int pEnemyID, SkyBurnerBulletBase pBullet)
        {
            // OnCollision lowers the energy before it is tested, so a hit that drops it to 0 or
            // below destroys the unit in the same call.
            m_enemyUnitList[pEnemyID].OnCollision(pBullet);

            if(m_enemyUnitList[pEnemyID].Energy > 0)
            {
                m_Game.SoundManager.PlaySound("Metal");
            }
            else
            {
                DestroyUnit(pEnemyID);
            }
        }
        public override void EnemyUnitHandleCollisionWithPlayer(int pEnemyID, StarFighter pPlayerStarFighter)
        {
            // Ramming the player destroys the unit whatever its energy and still awards the 100
            // points.
            DestroyUnit(pEnemyID);
        }
        public override bool IsAlive()
        {
            return m_nUnitCount > 0 || m_enemyUnitList.Count > 0;
        }
        #endregion
    }
}
