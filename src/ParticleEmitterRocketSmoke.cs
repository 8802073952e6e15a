/*
 * Emits near-white smoke particles from the emitter position in random XY directions. Each
 * particle grows every time it is drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
    public class ParticleEmitterRocketSmoke : ParticleEmitterBase
    {
        /// <summary>
        /// One generator shared by all instances, so emitters created together do not repeat the
        /// same directions.
        /// </summary>
        private static Random s_rng = new Random();

        public ParticleEmitterRocketSmoke()
        {
        }

        protected override Particle OnCreateParticle(int nParticleCount, int nParticleIndex)
        {
            int ang = s_rng.Next(360);
            return new Particle(this.Position, 
                new Vector3((float)Math.Sin(MathHelper.ToRadians(ang)), (float)Math.Cos(MathHelper.ToRadians(ang)), 0), 
                this.m_currConfig.ParticleLife, 
                this.m_currConfig.ParticleSpeed, 
                this.m_currConfig.ParticleSize, 
                new Vector4(0.9f, 0.9f, 0.9f, 1));
        }

        protected override bool OnBeforeDrawParticle(int nParticleCount, int nParticleIndex, Particle pParticleToDraw)
        {
            // Growth compounds per draw call, not per unit of time. After 35 draws a particle is
            // about twice its starting size (1.02^35 ≈ 2.0).
            pParticleToDraw.Size *= 1.02f;
            return true;
        }

    }
}
