/*
 * Spawns a rock 200 units ahead of the player at a random spot, sends it in a straight line toward
 * where the player was at spawn, and tumbles it about an axis across its path. Initialize fixes
 * the position, direction, axis and a randomised spin rate. Each Update spends life time, moves
 * and spins the rock while any life is left, and rebuilds the world matrix. IsAlive reports
 * whether life time remains.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner.AI
{
    public class EnemyUnit_Asteroid : EnemyUnitBase
    {
        private float m_fSpeed;
        private float m_fRotationSpeed;
        private Matrix m_mxRotation;
        private Vector3 m_vRotationAxis;
        private float m_fRotationAngle;

        public EnemyUnit_Asteroid()
        {
        }

        public override void Initialize(BaseGame pGame, EnemyAIHandlerBase pEnemyAIHandlerBase, int nUnitIndex, StarFighter pPlayerStarFighter, BoundingBoxEx pBoundingBoxEx, XMLPropertyBag pCfgPropertyBag)
        {
            base.Initialize(pGame, pEnemyAIHandlerBase, nUnitIndex, pPlayerStarFighter, pBoundingBoxEx, pCfgPropertyBag);

            // Energy Bar
            m_bShowEnergyBar = false;

            m_fLifeTime = pCfgPropertyBag.GetValue<Single>("LifeTime", XMLPropertyBagValueType.vtFloat);
            m_fSpeed = pCfgPropertyBag.GetValue<Single>("Speed", XMLPropertyBagValueType.vtFloat);
            m_fRotationSpeed = pCfgPropertyBag.GetValue<Single>("RotationSpeed", XMLPropertyBagValueType.vtFloat);

            // Seeded with the unit index, so a given index always gets the same spawn point and
            // spin rate; X falls in (-50, 50] and Y in (1.5, 3.0].
            var rnd = new Random(nUnitIndex);
            m_vPosition = new Vector3(50 - 100 * (float)rnd.NextDouble(), 3.0f - (float)rnd.NextDouble() * 1.5f, pPlayerStarFighter.Position.Z + 200);
            m_vDirection = pPlayerStarFighter.Position - m_vPosition;
            m_vDirection.Normalize();

            // Crossing the path with Up gives a horizontal axis perpendicular to the path, so the
            // rock spins across its line of travel.
            m_vRotationAxis = Vector3.Cross(m_vDirection, Vector3.Up);
            m_vRotationAxis.Normalize();
            m_fRotationAngle = 0;
            m_fRotationSpeed *= (float)rnd.NextDouble();   // 회전 각속도 빠르기를 랜덤하게 만들어 봄
        }

        public override void Update(GameTime gameTime, StarFighter pPlayerStarFighter, SkyBurnerWorld pWorld)
        {
            // Milliseconds is the whole-millisecond part of the frame time, so LifeTime, Speed and
            // RotationSpeed are per-millisecond values.
            m_fLifeTime -= gameTime.ElapsedGameTime.Milliseconds;
            if (m_fLifeTime > 0)
            {
                m_vPosition += m_fSpeed * gameTime.ElapsedGameTime.Milliseconds * m_vDirection;
                m_fRotationAngle -= m_fRotationSpeed * gameTime.ElapsedGameTime.Milliseconds;
                m_mxRotation = Matrix.CreateFromAxisAngle(m_vRotationAxis, m_fRotationAngle);
            }
            // Rebuilt every frame from the last rotation, so once life runs out the rock holds its
            // final pose.
            m_mxWorld = m_mxRotation * Matrix.CreateTranslation(m_vPosition); 

            base.Update(gameTime, pPlayerStarFighter, pWorld);
        }

        public override bool IsAlive()
        {
            return m_fLifeTime > 0;
        }
    }
}
