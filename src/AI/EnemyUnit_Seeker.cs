/*
 * Drives a unit that flies in from 200 units ahead of the player, stops at a set gap, then shadows
 * the player sideways while firing twin bullets back along -Z. Update runs a small state machine:
 * Stand closes the Z gap, and Move drifts X and Y toward a periodically sampled player position,
 * banks by the sideways offset and fires on an interval. The player sample and its timestamp are
 * refreshed before the switch on every Update, and both drive the Move step. IsAlive depends only
 * on the state, while hits drain energy at a quarter of the bullet's damage.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner.AI
{
    public class EnemyUnit_Seeker : EnemyUnitBase
    {
        private Vector3 m_vLaserColor = new Vector3(1, 0.2f, 0);

        /// <summary>
        /// Stand approaches and Move tracks and fires; Escape and Dead have empty cases in Update,
        /// and Dead is the state IsAlive checks.
        /// </summary>
        enum EnemyUnitStatus
        {
            Stand, Move, Escape,
            Dead
        };

        private float m_fPlayerPositionCheckInterval;
        private float m_fMinDistanceFromPlayer;
        private float m_fUnitSpeed;

        private float m_fFireInterval;
        private float m_fFireRadius;
        private float m_fFireDamage;
        private float m_fFireSpeed;
        private float m_fFireLifeTime;

        private EnemyUnitStatus m_currentStatus;
        private float m_fInitialDistance;
        private Vector3 m_vLastPlayerPosition;
        /// <summary>
        /// Total game milliseconds at the last player sample; it is also the time origin of the
        /// lerp weight in Move.
        /// </summary>
        private float m_fLastTickMove;
        private float m_fLastTickFire;

        /// <summary>
        /// Fraction of the way toward the sampled player position covered this frame; never
        /// negative.
        /// </summary>
        private float m_fLerp;

        private Vector3 m_vFirePositionOffset;

        private float m_fRotation;
        /// <summary>
        /// Bank angle about Z used in the world matrix, set in Move from the sideways offset to the
        /// player.
        /// </summary>
        public float Rotation { get { return m_fRotation; /* radian */} } 

        private Texture2D m_bulletTexture;

        public EnemyUnit_Seeker()
        {
        }

        public override void Initialize(BaseGame pGame, EnemyAIHandlerBase pEnemyAIHandlerBase, int nUnitIndex, StarFighter pPlayerStarFighter, BoundingBoxEx pBoundingBoxEx, XMLPropertyBag pCfgPropertyBag)
        {
            base.Initialize(pGame, pEnemyAIHandlerBase, nUnitIndex, pPlayerStarFighter, pBoundingBoxEx, pCfgPropertyBag);

            m_currentStatus = EnemyUnitStatus.Stand;

            m_fLastTickMove = 0;
            m_fLastTickFire = 0;
            m_fRotation = 0;

            m_fPlayerPositionCheckInterval = pCfgPropertyBag.GetValue<Single>("PlayerPositionCheckInterval", XMLPropertyBagValueType.vtFloat);
            m_fMinDistanceFromPlayer = pCfgPropertyBag.GetValue<Single>("MinDistanceFromPlayer", XMLPropertyBagValueType.vtFloat);
            m_fUnitSpeed = pCfgPropertyBag.GetValue<Single>("UnitSpeed", XMLPropertyBagValueType.vtFloat);

            m_fFireInterval = pCfgPropertyBag.GetValue<Single>("FireInterval", XMLPropertyBagValueType.vtFloat);
            m_fFireRadius = pCfgPropertyBag.GetValue<Single>("FireRadius", XMLPropertyBagValueType.vtFloat);
            m_fFireDamage = pCfgPropertyBag.GetValue<Single>("FireDamage", XMLPropertyBagValueType.vtFloat);
            m_fFireSpeed = pCfgPropertyBag.GetValue<Single>("FireSpeed", XMLPropertyBagValueType.vtFloat);
            m_fFireLifeTime = pCfgPropertyBag.GetValue<Single>("FireLifeTime", XMLPropertyBagValueType.vtFloat);

            // Bullets start level with the unit, FireRadius + 3 units ahead of it along -Z.
            m_vFirePositionOffset = new Vector3(0, 0, -m_fFireRadius - 3.0f);

            // Texture
            m_bulletTexture = m_Game.ContentManager.Load<Texture2D>(@"Data\Textures\bullet_sprite_01");

            // Starts straight ahead of the player, at the same X and Y and 200 units further along
            // Z.
            m_vPosition = new Vector3(pPlayerStarFighter.Position.X, pPlayerStarFighter.Position.Y, pPlayerStarFighter.Position.Z + 200);
            m_vDirection = -Vector3.UnitZ;
        }

        public override void Update(GameTime gameTime, StarFighter pPlayerStarFighter, SkyBurnerWorld pWorld)
        {
            base.Update(gameTime, pPlayerStarFighter, pWorld);

            // Resamples the player once PlayerPositionCheckInterval ms have passed since the last
            // sample; because m_fLastTickMove starts at 0, the first sample is taken when total
            // time first exceeds the interval.
            if (gameTime.TotalGameTime.TotalMilliseconds - m_fLastTickMove > m_fPlayerPositionCheckInterval)
            {
                m_vLastPlayerPosition = pPlayerStarFighter.Position;
                m_fLastTickMove = (float)gameTime.TotalGameTime.TotalMilliseconds;
            }

            switch (m_currentStatus)
            {
                case EnemyUnitStatus.Stand:
                    {
                        m_fInitialDistance = m_vPosition.Z - pPlayerStarFighter.Position.Z;
                        // Scaled by the frame time, so the unit closes in at a steady speed.
                        m_vPosition.Z -= m_fUnitSpeed * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        // Snapping to exactly MinDistanceFromPlayer removes any overshoot from the
                        // last step; for example, a gap of 98 with a minimum of 100 becomes 100
                        // before tracking starts.
                        if (m_vPosition.Z - pPlayerStarFighter.Position.Z <= m_fMinDistanceFromPlayer)
                        {
                            m_vPosition.Z = pPlayerStarFighter.Position.Z + m_fMinDistanceFromPlayer;
                            m_currentStatus = EnemyUnitStatus.Move;
                        }
                    }
                    break;
                case EnemyUnitStatus.Move:
                    {
                        float distance = m_vPosition.Z - pPlayerStarFighter.Position.Z;
                        // Lerp weight falls as time passes since the last sample; e.g. MinDistance
                        // 100, 50 ms after a sample gives (100 - 50)/100 * 0.1 = 0.05. Later in
                        // the interval it stays at 0, so the unit never moves away from the sample.
                        m_fLerp = Math.Max(0.0f, ((m_fLastTickMove + m_fMinDistanceFromPlayer - (float)gameTime.TotalGameTime.TotalMilliseconds) / m_fMinDistanceFromPlayer) * 0.1f);

                        // Only X and Y follow the sample; Z is left to the clamp below.
                        Vector3 newPos = Vector3.Lerp(m_vPosition, m_vLastPlayerPosition, m_fLerp);
                        m_vPosition.X = newPos.X;
                        m_vPosition.Y = newPos.Y;
                        // Bank grows with the sideways offset from the live player position: 10
                        // units to the right gives 0.15 rad.
                        m_fRotation = (m_vPosition.X - pPlayerStarFighter.Position.X) * 0.015f;

                        // Z is pulled in only when the gap has fallen to the minimum, so the unit
                        // keeps pace as the player advances but holds still if the gap widens.
                        if (distance <= m_fMinDistanceFromPlayer)
                        {
                            m_vPosition.Z = pPlayerStarFighter.Position.Z + m_fMinDistanceFromPlayer;
                        }

                        if (pPlayerStarFighter.Status == StarFighterStatus.Alive)
                        {
                            if (gameTime.TotalGameTime.TotalMilliseconds - m_fLastTickFire > m_fFireInterval)
                            {
                                var vLaserDirection = -Vector3.UnitZ;
                                var vBulletPosition = m_vPosition + m_vFirePositionOffset;
                                // Two bullets 1.4 units apart, each 0.7 to one side of the muzzle
                                // point, both flying along -Z.
                                pWorld.AddBullet(new SkyBurnerBulletSprite(m_Game, m_enemyAIHandlerBase.SkyBurnerWorld, m_bulletTexture, new Vector3(vBulletPosition.X - 0.7f, vBulletPosition.Y, vBulletPosition.Z), vLaserDirection, m_fFireSpeed, m_fFireLifeTime, m_fFireDamage, m_fFireRadius, m_vLaserColor), SkyBurnerWorld.BulletFrom.Enemy);
                                pWorld.AddBullet(new SkyBurnerBulletSprite(m_Game, m_enemyAIHandlerBase.SkyBurnerWorld, m_bulletTexture, new Vector3(vBulletPosition.X + 0.7f, vBulletPosition.Y, vBulletPosition.Z), vLaserDirection, m_fFireSpeed, m_fFireLifeTime, m_fFireDamage, m_fFireRadius, m_vLaserColor), SkyBurnerWorld.BulletFrom.Enemy);

                                m_fLastTickFire = (float)gameTime.TotalGameTime.TotalMilliseconds;
                            }
                        }
                    }
                    break;
                case EnemyUnitStatus.Escape:
                    {

                    }
                    break;
                case EnemyUnitStatus.Dead:
                    {

                    }
                    break;
            }

            // Rotation comes before translation, so the unit banks about its own centre.
            m_mxWorld = Matrix.CreateRotationZ(m_fRotation) * Matrix.CreateTranslation(m_vPosition);
        }

        public override bool IsAlive()
        {
            return m_currentStatus != EnemyUnitStatus.Dead;
        }

        public override void OnCollision(SkyBurnerBulletBase pBullet)
        {
            base.OnCollision(pBullet);

            // A quarter of the damage on top of base.OnCollision: a damage-10 bullet takes 2.5
            // energy.
            m_fEnergy -= pBullet.Damage * 0.25f;
        }
    }
}
