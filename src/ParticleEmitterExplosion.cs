/*
 * Spawns explosion particles at the emitter position, each heading in a random direction in the XY
 * plane with a grey colour. Before each draw the colour is replaced by a two-stage fade from
 * yellow through dark red to near black, keyed on the particle's remaining Life. The fade's
 * midpoint is half the configured life, recomputed each time a particle is created.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
    public class ParticleEmitterExplosion : ParticleEmitterBase
    {
        /// <summary>
        /// Shared by all instances, so emitters created at nearly the same moment do not draw
        /// identical direction sequences.
        /// </summary>
        private static Random s_rng = new Random();
        float m_fHalfLife;
        Vector4 m_vStartColor = new Vector4(1, 1, 0, 1);
        Vector4 m_vMidColor = new Vector4(0.5f, 0, 0, 1);
        Vector4 m_vEndColor = new Vector4(0.1f, 0, 0, 1);
        public ParticleEmitterExplosion()
        {
        }

        protected override Particle OnCreateParticle(int nParticleCount, int nParticleIndex)
        {
            // Picks a whole degree from 0 to 359. The direction (sin, cos, 0) is unit length; for
            // example, 90 gives (1, 0, 0).
            int ang = s_rng.Next(360);
            m_fHalfLife = m_currConfig.ParticleLife * 0.5f;
            return new Particle(this.Position,
                new Vector3((float)Math.Sin(MathHelper.ToRadians(ang)), (float)Math.Cos(MathHelper.ToRadians(ang)), 0),
                this.m_currConfig.ParticleLife,
                this.m_currConfig.ParticleSpeed,
                this.m_currConfig.ParticleSize,
                new Vector4(0.5f, 0.5f, 0.5f, 1));
        }

        protected override bool OnBeforeDrawParticle(int nParticleCount, int nParticleIndex, Particle pParticleToDraw)
        {
            // With a life of 2 the half-life is 1. A Life of 2 gives the start colour and a Life
            // of 1 gives the mid colour. A Life of 1.5 gives t = 1 - 0.5/1 = 0.5, halfway from
            // start to mid. A Life of 0.5 gives t = 0.5 between mid and end, and 0 gives the end
            // colour.
            if (pParticleToDraw.Life > m_fHalfLife)
                pParticleToDraw.Color = Vector4.Lerp(m_vStartColor, m_vMidColor, 1-((pParticleToDraw.Life - m_fHalfLife) / m_fHalfLife));
            else
                pParticleToDraw.Color = Vector4.Lerp(m_vMidColor, m_vEndColor, 1-(pParticleToDraw.Life / m_fHalfLife));
            // Returning true lets every particle be drawn.
            return true;
        }

    }
}
