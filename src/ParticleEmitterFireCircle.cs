/*
 * Spawns particles at successive points on a circle of radius 2 around the emitter in the XY
 * plane. Each one moves along +Y with a grey colour that is never changed before drawing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
    public class ParticleEmitterFireCircle : ParticleEmitterBase
    {
        /// <summary>
        /// Angle in radians, advanced by 0.1 per spawned particle and never wrapped. Sin and cos
        /// repeat anyway, so wrapping is not needed.
        /// </summary>
        float m_fRotation;
        Vector3 m_vRotationPosition = new Vector3();
        public ParticleEmitterFireCircle()
        {
            m_fRotation = 0;
        }

        protected override Particle OnCreateParticle(int nParticleCount, int nParticleIndex)
        {
            // An angle of 0 places the particle at (X, Y + 2). A full turn takes about 63 spawns,
            // since 2π / 0.1 ≈ 62.8.
            m_vRotationPosition.X = Position.X + 2*((float) Math.Sin(m_fRotation));
            m_vRotationPosition.Y = Position.Y + 2*((float) Math.Cos(m_fRotation));
            m_vRotationPosition.Z = Position.Z;
            m_fRotation += 0.1f;
            // The shared position vector is passed by value, so later spawns do not move particles
            // already created.
            return new Particle(m_vRotationPosition,
                Vector3.UnitY,
                this.m_currConfig.ParticleLife,
                this.m_currConfig.ParticleSpeed,
                this.m_currConfig.ParticleSize,
                new Vector4(0.5f, 0.5f, 0.5f, 1));
        }

        /// <summary>
        /// Draws every particle unchanged.
        /// </summary>
        protected override bool OnBeforeDrawParticle(int nParticleCount, int nParticleIndex, Particle pParticleToDraw)
        {
            return true;
        }

    }
}
