using System.Collections.ObjectModel;
using System.Xml;
using Microsoft.Xna.Framework;

namespace SkyBurner.AI
{
    /// <summary>
    /// One enemy attack wave: SkyBurnerEnemyAIManager creates it by class name, initializes it
    /// from the wave's element, starts it when it becomes the active wave, and updates and draws
    /// it until it is no longer alive.
    /// </summary>
    public abstract class EnemyAIHandlerBase : BaseDrawableObject
    {
        protected MOODModel m_enemyUnitModel;
        protected MOODModel m_energyBarModel;
        protected float m_fEnergyPosY;
        protected XMLPropertyBag m_cfgPropertyBag;
        protected string m_unitHandlerClassName;
        protected Collection<EnemyUnitBase> m_enemyUnitList = new Collection<EnemyUnitBase>();
        protected Vector3 m_vSunLightPosition;
        protected Vector4 m_lowEnergyColor;
        protected Vector4 m_fullEnergyColor;
        protected SkyBurnerWorld m_skyBurnerWorld;

        public SkyBurnerWorld SkyBurnerWorld
        {
            get { return m_skyBurnerWorld; }
        }

        public Vector3 SunLightPosition
        {
            get { return m_vSunLightPosition; }
        }

        public EnemyAIHandlerBase()
        {
        }

        /// <summary>
        /// Keeps the unit class name, the world and the wave's settings, and loads the energy bar.
        /// The world's "SunLight" must already be added.
        /// </summary>
        public virtual void Initialize(BaseGame game, string pUnitHandlerClass, SkyBurnerWorld pSkyBurnerWorld, XmlNode pConfigNode)
        {
            Initialize(game);

            m_unitHandlerClassName = pUnitHandlerClass;
            m_skyBurnerWorld = pSkyBurnerWorld;
            m_cfgPropertyBag = new XMLPropertyBag(pConfigNode);

            m_energyBarModel = new MOODModel(game, "Data\\Models\\energy_bar.mood");
            m_vSunLightPosition = pSkyBurnerWorld.GetLight("SunLight").Position;
            m_lowEnergyColor = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);
            m_fullEnergyColor = new Vector4(0.0f, 1.0f, 0.0f, 1.0f);
        }

        public abstract void Start(Vector3 pPlayerPosition);
        public abstract void Update(GameTime gameTime, StarFighter pPlayerStarFighter, SkyBurnerWorld pWorld);
        public abstract bool IsAlive();
        public abstract void EnemyUnitHandleCollision(int pEnemyID, SkyBurnerBulletBase pBullet);
        public abstract void EnemyUnitHandleCollisionWithPlayer(int pEnemyID, StarFighter pPlayerStarFighter);

        public int GetEnemyUnitCount()
        {
            return m_enemyUnitList.Count;
        }

        public EnemyUnitBase GetEnemyUnitAt(int nIndex)
        {
            return m_enemyUnitList[nIndex];
        }
    }
}
