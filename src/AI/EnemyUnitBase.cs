using Microsoft.Xna.Framework;

namespace SkyBurner.AI
{
    /// <summary>
    /// One enemy unit of a wave. Each unit class sets its position, direction and world matrix;
    /// the base keeps its energy and moves its bounding box to the world matrix.
    /// </summary>
    public abstract class EnemyUnitBase : BaseDrawableObject
    {
        protected Vector3 m_vPosition;
        protected Vector3 m_vDirection;
        protected float m_fEnergy;
        protected float m_fLifeTime;
        protected int m_nUnitIndex;
        protected bool m_bShowEnergyBar;
        protected EnemyAIHandlerBase m_enemyAIHandlerBase;
        protected BoundingBoxEx m_boundingBox;

        public Vector3 Position
        {
            get { return m_vPosition; }
        }

        public float Energy
        {
            get { return m_fEnergy; }
        }

        public bool ShowEnergyBar
        {
            get { return m_bShowEnergyBar; }
        }

        public BoundingBoxEx BoundingBox
        {
            get { return m_boundingBox; }
        }

        public EnemyUnitBase()
        {
        }

        /// <summary>
        /// Starts with full energy and its energy bar shown; its box is a copy of the unit
        /// model's box.
        /// </summary>
        public virtual void Initialize(BaseGame pGame, EnemyAIHandlerBase pEnemyAIHandlerBase, int nUnitIndex, StarFighter pPlayerStarFighter, BoundingBoxEx pBoundingBoxEx, XMLPropertyBag pCfgPropertyBag)
        {
            Initialize(pGame);

            m_enemyAIHandlerBase = pEnemyAIHandlerBase;
            m_nUnitIndex = nUnitIndex;
            m_fEnergy = 100.0f;
            m_bShowEnergyBar = true;
            m_boundingBox = new BoundingBoxEx(pBoundingBoxEx.Min, pBoundingBoxEx.Max);
        }

        /// <summary>
        /// Moves the box to the current world matrix.
        /// </summary>
        public virtual void Update(GameTime gameTime, StarFighter pPlayerStarFighter, SkyBurnerWorld pWorld)
        {
            m_boundingBox.Transform(m_mxWorld);
        }

        public abstract bool IsAlive();

        /// <summary>
        /// Each unit class takes its own energy from the bullet.
        /// </summary>
        public virtual void OnCollision(SkyBurnerBulletBase pBullet)
        {
        }
    }
}
