/*
 * Places a rocket-firing unit 500 units ahead of the player, to one side chosen by unit index, and
 * launches player-targeting rockets at a fixed interval while it is still more than 200 units
 * ahead. Initialize reads the fire settings and life time from the config bag and sets the spawn
 * point. Update counts life down, decides when to fire and hands each shot to OnFireRocket, which
 * registers the rocket with the world as an enemy bullet. Hits cost the bomber twice the bullet's
 * damage.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner.AI
{
    public class EnemyUnit_Bomber : EnemyUnitBase
    {
        private Vector3 m_vLaserColor = new Vector3(1, 1, 0);

        private float m_fFireInterval;
        private float m_fFireRadius;
        private float m_fFireDamage;
        private float m_fFireSpeed;
        private float m_fFireLifeTime;

        private float m_fLastFireTick;
        private Vector3 m_vFirePositionOffset;

        public EnemyUnit_Bomber()
        {
        }

        public override void Initialize(BaseGame pGame, EnemyAIHandlerBase pEnemyAIHandlerBase, int nUnitIndex, StarFighter pPlayerStarFighter, BoundingBoxEx pBoundingBoxEx, XMLPropertyBag pCfgPropertyBag)
        {
            base.Initialize(pGame, pEnemyAIHandlerBase, nUnitIndex, pPlayerStarFighter, pBoundingBoxEx, pCfgPropertyBag);
            // Zero means the first rocket leaves as soon as total game time passes FireInterval.
            m_fLastFireTick = 0;
            m_fEnergy = 100;

            m_fLifeTime = pCfgPropertyBag.GetValue<Single>("LifeTime", XMLPropertyBagValueType.vtFloat);
            m_fFireInterval = pCfgPropertyBag.GetValue<Single>("FireInterval", XMLPropertyBagValueType.vtFloat);
            m_fFireRadius = pCfgPropertyBag.GetValue<Single>("FireRadius", XMLPropertyBagValueType.vtFloat);
            m_fFireDamage = pCfgPropertyBag.GetValue<Single>("FireDamage", XMLPropertyBagValueType.vtFloat);
            m_fFireSpeed = pCfgPropertyBag.GetValue<Single>("FireSpeed", XMLPropertyBagValueType.vtFloat);
            m_fFireLifeTime = pCfgPropertyBag.GetValue<Single>("FireLifeTime", XMLPropertyBagValueType.vtFloat);

            // Each rocket spawns 0.25 below the unit and FireRadius + 13 units ahead of it along
            // -Z.
            m_vFirePositionOffset = new Vector3(0, -0.25f, -m_fFireRadius - 13.0f);

            var rnd = new Random();
            // Even indices start up to 40 units right of the player and slightly lower, odd ones
            // up to 40 units left and slightly higher. Random is unseeded here, so the offsets
            // differ from run to run.
            if (m_nUnitIndex % 2 == 0)
            {
                m_vPosition.X = pPlayerStarFighter.Position.X + (float)rnd.NextDouble() * 40;
                m_vPosition.Y = pPlayerStarFighter.Position.Y - (float)rnd.NextDouble() * 0.01f;
            }
            else
            {
                m_vPosition.X = pPlayerStarFighter.Position.X - (float)rnd.NextDouble() * 40;
                m_vPosition.Y = pPlayerStarFighter.Position.Y + (float)rnd.NextDouble() * 0.01f;
            }
                m_vPosition.Z = pPlayerStarFighter.Position.Z + 500;
        }

        protected void OnFireRocket(Vector3 pPosition)
        {
            var particleEmitter = m_enemyAIHandlerBase.SkyBurnerWorld.ParticleSystemManager.CreateEmitter("EnemyRocketSmoke");

            // The rocket is turned half a turn about Y and launched along -Z; the smoke emitter
            // created above is passed in with it.
            m_enemyAIHandlerBase.SkyBurnerWorld.AddBullet(new SkyBurnerRocketBulletPlayerTarget(m_Game, m_enemyAIHandlerBase.SkyBurnerWorld, m_enemyAIHandlerBase.SunLightPosition, Matrix.CreateRotationY(MathHelper.Pi), pPosition, -Vector3.UnitZ, m_fFireSpeed, m_fFireLifeTime, m_fFireDamage, m_fFireRadius, particleEmitter), SkyBurnerWorld.BulletFrom.Enemy);
        }

        public override void Update(GameTime gameTime, StarFighter pPlayerStarFighter, SkyBurnerWorld pWorld)
        {
            base.Update(gameTime, pPlayerStarFighter, pWorld);

            m_fLifeTime -= gameTime.ElapsedGameTime.Milliseconds;
            if (m_fLifeTime > 0)
            {
                // The gap is measured along Z only; with FireInterval 1000 a rocket leaves about
                // once a second, and firing stops once the gap closes to 200 or the player is not
                // alive.
                var fDistance = m_vPosition.Z - pPlayerStarFighter.Position.Z;
                if (pPlayerStarFighter.Status == StarFighterStatus.Alive && fDistance > 200.0f)
                {
                    if ((gameTime.TotalGameTime.TotalMilliseconds - m_fLastFireTick) > m_fFireInterval)
                    {
                        var vBulletPosition = m_vPosition + m_vFirePositionOffset;

                        OnFireRocket(vBulletPosition);

                        m_fLastFireTick = (float)gameTime.TotalGameTime.TotalMilliseconds;
                    }
                }
            }

            m_mxWorld = Matrix.CreateTranslation(m_vPosition);
        }

        public override bool IsAlive()
        {
            return m_fLifeTime > 0;
        }

        public override void OnCollision(SkyBurnerBulletBase pBullet)
        {
            base.OnCollision(pBullet);

            // Applied on top of whatever base.OnCollision does: a damage-10 bullet takes 20 of the
            // 100 energy set in Initialize.
            m_fEnergy -= pBullet.Damage * 2;
        }
    }
}
