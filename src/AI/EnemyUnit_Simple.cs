/*
 * Defines an enemy that appears 200 units ahead of the player along Z, offset to one side. It
 * fires pairs of bullets along -Z while the player is inside a small box around it. Initialize
 * reads lifetime and firing settings from the property bag. Update counts the lifetime down and
 * rebuilds the world matrix. IsAlive reports only the lifetime, while bullet hits drain energy
 * from 100 and the handler destroys the unit at zero.
 */
using System;
using System.Xml.XPath;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SkyBurner.AI
{
    public class EnemyUnit_Simple : EnemyUnitBase
    {
        #region Members
        //For firing weapons
        float m_fFireInterval;
        float m_fFireRadius; 
        float m_fFireDamage;
        float m_fFireSpeed;
        float m_fFireLifeTime;
        float m_fLastFireTick;
        Vector3 m_vFirePositionOffset;
        Vector3 m_vLaserColor = new Vector3(1.0f, 1.0f, 0.0f);
        Texture2D m_bulletTexture;
        static Random s_rng = new Random();
        #endregion

        public EnemyUnit_Simple() 
        {

        }
        #region EnemyUnitBase
        public override void Initialize(BaseGame pGame, EnemyAIHandlerBase pEnemyAIHandlerBase, int nUnitIndex, StarFighter pPlayerStarFighter, BoundingBoxEx pBoundingBoxEx, XMLPropertyBag pCfgPropertyBag)
        {
            base.Initialize(pGame, pEnemyAIHandlerBase, nUnitIndex, pPlayerStarFighter, pBoundingBoxEx, pCfgPropertyBag);

            m_fLastFireTick = 0;
            m_fEnergy = 100.0f;
            m_fLifeTime = pCfgPropertyBag.GetValue<float>("LifeTime", XMLPropertyBagValueType.vtFloat);
            m_fFireInterval = pCfgPropertyBag.GetValue<float>("FireInterval", XMLPropertyBagValueType.vtFloat);
            m_fFireRadius = pCfgPropertyBag.GetValue<float>("FireRadius", XMLPropertyBagValueType.vtFloat);
            m_fFireDamage = pCfgPropertyBag.GetValue<float>("FireDamage", XMLPropertyBagValueType.vtFloat);
            m_fFireSpeed = pCfgPropertyBag.GetValue<float>("FireSpeed", XMLPropertyBagValueType.vtFloat);
            m_fFireLifeTime = pCfgPropertyBag.GetValue<float>("FireLifeTime", XMLPropertyBagValueType.vtFloat);

            // Bullets start 0.25 below the unit and FireRadius plus 1.5 ahead along -Z; a radius
            // of 0.5 puts them 2.0 ahead.
            m_vFirePositionOffset = new Vector3(0, -0.25f, -m_fFireRadius - 1.5f);

            m_bulletTexture = m_Game.ContentManager.Load<Texture2D>("Data\\Textures\\bullet_sprite_02");

            // One Random is shared by all units, so units initialized in quick succession still get
            // different offsets.
            Random rnd = s_rng;
            // Even indices spawn up to 40 to the player's right and up to 0.01 lower. Odd indices
            // spawn to the left and slightly higher.
            if (m_nUnitIndex % 2 == 0)
            {
                m_vPosition.X = pPlayerStarFighter.Position.X + (float)rnd.NextDouble() * 40.0f;
                m_vPosition.Y = pPlayerStarFighter.Position.Y - (float)rnd.NextDouble() * 0.01f;
            }
            else
            {
                m_vPosition.X = pPlayerStarFighter.Position.X - (float)rnd.NextDouble() * 40.0f;
                m_vPosition.Y = pPlayerStarFighter.Position.Y + (float)rnd.NextDouble() * 0.01f;
            }
            m_vPosition.Z = pPlayerStarFighter.Position.Z + 200.0f;
        }
        public override void Update(GameTime gameTime, StarFighter pPlayerStarFighter, SkyBurnerWorld pWorld)
        {
            base.Update(gameTime, pPlayerStarFighter, pWorld);

            // LifeTime is in milliseconds. Only the whole-millisecond part of the frame time is
            // subtracted, so a 16.7 ms frame costs 16.
            m_fLifeTime -= gameTime.ElapsedGameTime.Milliseconds;
            if (m_fLifeTime > 0)
            {
                // The firing box spans ±0.5 in X and from 0.2 below to 0.5 above in Y. Z is
                // ignored, so distance ahead never blocks firing.
                bool bIsPlayerInFireRange = pPlayerStarFighter.Position.X >= m_vPosition.X - 0.5f && pPlayerStarFighter.Position.X <= m_vPosition.X + 0.5f && 
                    pPlayerStarFighter.Position.Y >= m_vPosition.Y - 0.2f && pPlayerStarFighter.Position.Y <= m_vPosition.Y + 0.5f;

                if (pPlayerStarFighter.Status == StarFighterStatus.Alive)
                {
                    if (bIsPlayerInFireRange)
                    {
                        // The first shot can fire as soon as game time passes FireInterval,
                        // because m_fLastFireTick starts at 0.
                        if(gameTime.TotalGameTime.TotalMilliseconds - m_fLastFireTick > m_fFireInterval)
                        {
                            Vector3 vFireDirection = -Vector3.UnitZ;
                            Vector3 vPos = m_vPosition + m_vFirePositionOffset;

                            // The two bullets of a volley start 1 unit either side of the fire
                            // point in X.
                            pWorld.AddBullet(new SkyBurnerBulletSprite(m_Game, m_enemyAIHandlerBase.SkyBurnerWorld, m_bulletTexture, new Vector3(vPos.X - 1, vPos.Y, vPos.Z), vFireDirection, m_fFireSpeed, m_fFireLifeTime, m_fFireDamage, m_fFireRadius, m_vLaserColor), SkyBurnerWorld.BulletFrom.Enemy);
                            pWorld.AddBullet(new SkyBurnerBulletSprite(m_Game, m_enemyAIHandlerBase.SkyBurnerWorld, m_bulletTexture, new Vector3(vPos.X + 1, vPos.Y, vPos.Z), vFireDirection, m_fFireSpeed, m_fFireLifeTime, m_fFireDamage, m_fFireRadius, m_vLaserColor), SkyBurnerWorld.BulletFrom.Enemy);

                            // The timer resets only when a volley fires, so a player who re-enters
                            // range after the interval is shot immediately.
                            m_fLastFireTick = (float)gameTime.TotalGameTime.TotalMilliseconds;
                        }
                    }
                }
            }
            // The world matrix is rebuilt even after the lifetime runs out, so Draw keeps a
            // current position until the handler removes the unit.
            m_mxWorld = Matrix.CreateTranslation(m_vPosition);
        }
        public override bool IsAlive()
        {
            // Energy plays no part here; units at zero energy are removed by the handler's
            // collision code instead.
            return m_fLifeTime > 0;
        }
        public override void OnCollision(SkyBurnerBulletBase pBullet)
        {
            base.OnCollision(pBullet);

            // A bullet with damage 4 removes 20 energy, so five such hits take a fresh unit from
            // 100 to 0.
            m_fEnergy -= pBullet.Damage * 5.0f;
        }
        #endregion
    }
}
