/*
 * Brings a unit in from 200 units ahead of the player along an elliptical weave, then circles it
 * in the horizontal plane in front of the player on a widening, rising path while it fires twin
 * bullets. Update moves the unit from Stand to Spin to Escape to Dead. Stand weaves and closes in
 * until the player is within MinDistanceFromPlayer plus RotationRadius. Spin orbits a centre that
 * follows the player's Z until the unit climbs to Y 5, and Escape waits until the player is more
 * than 50 units past it. IsAlive is false only in Dead, and hits drain energy at five times the
 * bullet damage.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner.AI
{
    public class EnemyUnit_Spin : EnemyUnitBase
    {
        private Vector3 m_vLaserColor = new Vector3(1, 1, 0);

        enum EnemyUnitStatus
        {
            Stand, Spin, Escape,
            Dead
        };

        private Vector3 m_vRotationSpan;
        private float m_fRotationRadius;
        private float m_fMinDistanceFromPlayer;
        private float m_fEndTime;

        private float m_fFireRadius;
        private float m_fFireDamage;
        private float m_fFireSpeed;
        private float m_fFireLifeTime;
        private float m_fFireInterval;
        private float m_fUnitSpeed;

        /// <summary>
        /// Captured on entering Spin; its X and Y become the fixed centre of the orbit.
        /// </summary>
        private Vector3 m_vPivot;
        private EnemyUnitStatus m_currentStatus;
        /// <summary>
        /// Orbit angle in radians, advanced 0.02 per Update, so a full circle takes about 314
        /// Updates.
        /// </summary>
        private float m_fRotationStep;
        private float m_fLastTickFire;

        /// <summary>
        /// Per-millisecond climb rate during Spin, grown by 0.001 every Update.
        /// </summary>
        private float m_fVerticalMove;

        /// <summary>
        /// Phase of the Stand weave, advanced 0.08 per Update.
        /// </summary>
        private float m_fStandMoveStep;
        private float m_fVerticalSpeed;

        private ContentManager m_contentManager;
        private int m_nFireFrequency;

        private Vector3 m_vFirePositionOffset;

        private Texture2D m_bulletTexture;

        public EnemyUnit_Spin()
        {
        }

        public override void Initialize(BaseGame pGame, EnemyAIHandlerBase pEnemyAIHandlerBase, int nUnitIndex, StarFighter pPlayerStarFighter, BoundingBoxEx pBoundingBoxEx, XMLPropertyBag pCfgPropertyBag)
        {
            base.Initialize(pGame, pEnemyAIHandlerBase, nUnitIndex, pPlayerStarFighter, pBoundingBoxEx, pCfgPropertyBag);

            m_currentStatus = EnemyUnitStatus.Stand;

            m_fRotationStep = 0;
            m_fStandMoveStep = 0;

            m_contentManager = new ContentManager(m_Game.Services);
            m_fLastTickFire = 0;
            m_fEnergy = 100;
            m_fVerticalMove = 0;

            var rnd = new Random(nUnitIndex);
            m_nFireFrequency = rnd.Next(2) + 2;

            m_vRotationSpan = pCfgPropertyBag.GetValue<Vector3>("RotationSpan", XMLPropertyBagValueType.vtVector3);
            m_fRotationRadius = pCfgPropertyBag.GetValue<Single>("RotationRadius", XMLPropertyBagValueType.vtFloat);
            m_fMinDistanceFromPlayer = pCfgPropertyBag.GetValue<Single>("MinDistanceFromPlayer", XMLPropertyBagValueType.vtFloat);
            m_fEndTime = pCfgPropertyBag.GetValue<Single>("EndTime", XMLPropertyBagValueType.vtFloat);

            m_fFireRadius = pCfgPropertyBag.GetValue<Single>("FireRadius", XMLPropertyBagValueType.vtFloat);
            m_fFireDamage = pCfgPropertyBag.GetValue<Single>("FireDamage", XMLPropertyBagValueType.vtFloat);
            m_fFireSpeed = pCfgPropertyBag.GetValue<Single>("FireSpeed", XMLPropertyBagValueType.vtFloat);
            m_fFireLifeTime = pCfgPropertyBag.GetValue<Single>("FireLifeTime", XMLPropertyBagValueType.vtFloat);
            m_fFireInterval = pCfgPropertyBag.GetValue<Single>("FireInterval", XMLPropertyBagValueType.vtFloat);
            m_fUnitSpeed = pCfgPropertyBag.GetValue<Single>("UnitSpeed", XMLPropertyBagValueType.vtFloat);
            m_fVerticalSpeed = pCfgPropertyBag.GetValue<Single>("UnitVerticalSpeed", XMLPropertyBagValueType.vtFloat);

            // Bullets start 0.25 below the unit and FireRadius + 2 units ahead of it along -Z.
            m_vFirePositionOffset = new Vector3(0, -0.25f, -m_fFireRadius - 2.0f);

            // Texture
            m_bulletTexture = m_Game.ContentManager.Load<Texture2D>(@"Data\Textures\bullet_sprite_02");

            // Starts at X 0, level with the player and 200 units ahead along Z.
            m_vPosition = new Vector3(0, pPlayerStarFighter.Position.Y, pPlayerStarFighter.Position.Z + 200);
            m_vDirection = -Vector3.UnitZ;
        }

        public override void Update(GameTime gameTime, StarFighter pPlayerStarFighter, SkyBurnerWorld pWorld)
        {
            base.Update(gameTime, pPlayerStarFighter, pWorld);

            switch (m_currentStatus)
            {
                case EnemyUnitStatus.Stand:
                    {
                        // Measured in full 3D before this frame's move, so the switch below reacts
                        // to last frame's position.
                        var fDistancePlayer = Vector3.Distance(pPlayerStarFighter.Position, m_vPosition);
                        // The weave ignores the player's X and Y: the unit traces an ellipse
                        // around the origin with half-widths 4 in X and 1.5 in Y, one lap every
                        // 2π/0.08 ≈ 79 Updates, tied to frame count rather than time.
                        m_vPosition.X = 4f * (float)Math.Sin(m_fStandMoveStep);
                        m_vPosition.Y = 1.5f * (float)Math.Cos(m_fStandMoveStep);
                        m_vPosition.Z -= m_fUnitSpeed * gameTime.ElapsedGameTime.Milliseconds;

                        m_fStandMoveStep += 0.08f;

                        if (fDistancePlayer <= m_fMinDistanceFromPlayer + m_fRotationRadius)
                        {
                            m_currentStatus = EnemyUnitStatus.Spin;
                            // Snapped to MinDistanceFromPlayer ahead; the Spin orbit starts at
                            // this same Z, so the unit does not jump.
                            m_vPosition.Z = pPlayerStarFighter.Position.Z + m_fMinDistanceFromPlayer;
                            m_vPivot = m_vPosition;
                        }
                    }
                    break;
                case EnemyUnitStatus.Spin:
                    {
                        // Orbit centre: X and Y come from the pivot, and Z sits RotationRadius
                        // beyond the snap point, re-anchored to the player's Z each frame.
                        Vector3 vSlinkPosition = pPlayerStarFighter.Position;
                        vSlinkPosition.X = m_vPivot.X;
                        vSlinkPosition.Y = m_vPivot.Y;
                        vSlinkPosition.Z = pPlayerStarFighter.Position.Z + m_fMinDistanceFromPlayer + m_fRotationRadius;

                        Matrix mxRotation = Matrix.CreateRotationY(m_fRotationStep);
                        // Rotating -Z by θ about Y gives (-sin θ, 0, -cos θ): at θ = 0 the unit
                        // sits at the pivot, and at θ = π it is 2·RotationRadius further from the
                        // player.
                        Vector3 vRotatedPosition = Vector3.Transform(-Vector3.UnitZ, mxRotation);

                        m_vPosition.X = vSlinkPosition.X + (m_fRotationRadius * vRotatedPosition.X);
                        // Y is not accumulated: it is the pivot height plus the climb rate times
                        // this frame's milliseconds, so a rate of 0.2 with a 16 ms frame puts the
                        // unit 3.2 above the pivot.
                        m_vPosition.Y = vSlinkPosition.Y + m_fVerticalMove * gameTime.ElapsedGameTime.Milliseconds;
                        m_vPosition.Z = vSlinkPosition.Z + (m_fRotationRadius * vRotatedPosition.Z);
                        m_fRotationStep += 0.02f;
                        // Radius and climb rate grow every Update, so the circle widens into a
                        // spiral while the unit rises.
                        m_fRotationRadius += 0.01f;
                        m_fVerticalMove += 0.001f;

                        if (pPlayerStarFighter.Status == StarFighterStatus.Alive)
                        {
                            if ((gameTime.TotalGameTime.TotalMilliseconds - m_fLastTickFire) > m_fFireInterval)
                            {
                                var vLaserDirection = -Vector3.UnitZ;
                                var vBulletPosition = m_vPosition + m_vFirePositionOffset;
                                // Two bullets 2 units apart, one on each side of the muzzle point,
                                // both flying along -Z.
                                pWorld.AddBullet(new SkyBurnerBulletSprite(m_Game, m_enemyAIHandlerBase.SkyBurnerWorld, m_bulletTexture, new Vector3(vBulletPosition.X - 1, vBulletPosition.Y, vBulletPosition.Z), vLaserDirection, m_fFireSpeed, m_fFireLifeTime, m_fFireDamage, m_fFireRadius, m_vLaserColor), SkyBurnerWorld.BulletFrom.Enemy);
                                pWorld.AddBullet(new SkyBurnerBulletSprite(m_Game, m_enemyAIHandlerBase.SkyBurnerWorld, m_bulletTexture, new Vector3(vBulletPosition.X + 1, vBulletPosition.Y, vBulletPosition.Z), vLaserDirection, m_fFireSpeed, m_fFireLifeTime, m_fFireDamage, m_fFireRadius, m_vLaserColor), SkyBurnerWorld.BulletFrom.Enemy);
                                
                                m_fLastTickFire = (float)gameTime.TotalGameTime.TotalMilliseconds;
                            }
                        }

                        // Reaching height 5 ends the orbit; with 16 ms frames and a pivot at Y 0,
                        // the climb rate must reach 5/16 ≈ 0.31, which takes about 313 Updates,
                        // roughly one full circle.
                        if (m_vPosition.Y >= 5.0f)
                        {
                            m_currentStatus = EnemyUnitStatus.Escape;
                        }
                    }
                    break;
                case EnemyUnitStatus.Escape:
                    {
                        // Nothing in this case moves the unit; it becomes Dead once the player's Z
                        // is more than 50 beyond its own.
                        if (m_vPosition.Z < pPlayerStarFighter.Position.Z - 50)
                        {
                            m_currentStatus = EnemyUnitStatus.Dead;
                        }
                    }
                    break;
            }

            // Translation only, so unlike the Seeker this unit is drawn without rotation.
            m_mxWorld = Matrix.CreateTranslation(m_vPosition);
        }

        public override bool IsAlive()
        {
            return m_currentStatus != EnemyUnitStatus.Dead;
        }

        public override void OnCollision(SkyBurnerBulletBase pBullet)
        {
            base.OnCollision(pBullet);

            // Five times the damage on top of base.OnCollision: two damage-10 bullets use up the
            // 100 energy set in Initialize.
            m_fEnergy -= pBullet.Damage * 5;
        }
    }
}
