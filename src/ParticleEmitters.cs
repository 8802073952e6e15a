/*
 * Simulates and draws point-sprite particles. A Particle moves along its direction at Speed units
 * per second and loses Life in milliseconds. ParticleEmitterBase keeps the live particles and
 * removes expired ones. It spawns new ones on a timer through the abstract OnCreateParticle,
 * following its ParticleEmitterConfig, and draws each through the point sprite shader when
 * OnBeforeDrawParticle allows it. Initialize must be called before Update or Draw, since it
 * supplies the game, config, texture and shaders. An emitter turns inactive when KillAfter passes
 * or, without Loop, after MaxParticleCount spawns, and reports Dead once its last particle has
 * expired.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Content;

namespace SkyBurner
{
    public class Particle
    {
        public Vector3 Position
        {
            get { return m_vPosition; }
        }

        public Vector3 Direction
        {
            get { return m_vDirection; }
        }

        public float Life
        {
            get { return m_fLife; }
            set { m_fLife = value; }
        }

        public float Speed
        {
            get { return m_fSpeed; }
            set { m_fSpeed = value; }
        }

        public float Size
        {
            get { return m_fSize; }
            set { m_fSize = value; }
        }

        public Vector4 Color
        {
            get { return m_particleColor; }
            set { m_particleColor = value; }
        }

        public float AlphaFactor
        {
            get { return m_fAlphaFactor; }
            set { m_fAlphaFactor = value; }
        }

        public Particle(Vector3 vPosition, Vector3 vDirection, float fLife, float fSpeed, float fSize, Vector4 vColor)
        {
            m_vPosition = vPosition;
            m_vDirection = vDirection;
            m_fLife = fLife;
            m_fSpeed = fSpeed;
            m_fSize = fSize;
            m_particleColor = vColor;
            m_fAlphaFactor = 1.0f;
        }

        public void Update(GameTime gameTime)
        {
            // Life counts down in milliseconds and can go below zero; the emitter removes the
            // particle on its next update.
            m_fLife -= gameTime.ElapsedGameTime.Milliseconds;
            // Speed is in units per second. For example, Speed 100 over a 16 ms frame moves the
            // particle by 100 × 16 × 0.001 = 1.6 times Direction, so Direction's length also
            // scales the distance.
            m_vPosition += m_vDirection * (m_fSpeed * gameTime.ElapsedGameTime.Milliseconds * 0.001f);
        }

        private Vector3 m_vPosition;
        private Vector3 m_vDirection;
        private float m_fLife;
        private float m_fSpeed;
        private float m_fSize;
        private Vector4 m_particleColor;
        private float m_fAlphaFactor;
    }

    public abstract class ParticleEmitterBase : BaseDrawableObject
    {
        public bool Dead
        {
            get { return m_bDead; }
        }

        public bool Active
        {
            get { return m_bActive; }
            set { m_bActive = value; }
        }

        public Vector3 Position
        {
            get { return m_vPosition; }
            set { m_vPosition = value; }
        }

        public Texture2D ParticleTexture
        {
            get { return m_particleTexture; }
        }

        /// <summary>
        /// Leaves the game and config unset; Initialize must follow before the emitter is updated
        /// or drawn.
        /// </summary>
        public ParticleEmitterBase()
        {
        }

        public void Initialize(BaseGame pGame, ParticleEmitterConfig pConfig)
        {
            m_Game = pGame;
            m_fLastUpdateTick = 0.0f;
            m_bDead = false;
            m_bActive = true;

            m_currConfig = pConfig;
            m_nParticleSpawned = 0;
            // The texture is loaded through the shared content manager, by the name given in the
            // config.
            m_particleTexture = m_Game.ContentManager.Load<Texture2D>(m_currConfig.ParticleTextureName);
            m_fLifeTime = 0.0f;
            // Shaders are looked up by name in ShadersManager and cast, so each name must map to a
            // shader of the matching type.
            m_moodParticleShader = (MOODParticleShader)m_Game.ShadersManager.GetShader("ParticleShader");
            m_pointSpriteShader = (PointSpriteShader)m_Game.ShadersManager.GetShader("PointSpriteShader");
        }

        /// Called when the DrawableObject must be updated
        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // particle into slot i. A particle whose Life reaches zero during this update stays in
            // the list until the next one.
            for (int i = 0; i < m_ParticleList.Count; )
            {
                if (m_ParticleList[i].Life > 0)
                {
                    m_ParticleList[i].Update(gameTime);
                }
                else
                {
                    m_ParticleList.RemoveAt(i);
                    continue;
                }

                i++;
            }

            // KillAfter is measured against the emitter's accumulated time in milliseconds; a
            // value of zero or less never deactivates the emitter.
            m_fLifeTime += gameTime.ElapsedGameTime.Milliseconds;
            if (m_currConfig.KillAfter > 0.0f && m_fLifeTime > m_currConfig.KillAfter)
            {
                m_bActive = false;
            }

            // An inactive emitter stops spawning but lets its particles run out; Dead becomes true
            // only once the list is empty.
            if (m_bActive == false)
            {
                m_bDead = (m_ParticleList.Count == 0);
                return;
            }

            if (m_bActive == true)
            {
                // Without Loop, spawning is considered only while the live count is under
                // MaxParticleCount. With Loop, only the per-particle check below limits the count.
                if (m_ParticleList.Count < m_currConfig.MaxParticleCount || m_currConfig.Loop == true)
                {
                    // Particles come in bursts: once more than ParticleEmitInterval milliseconds
                    // of game time have passed since the last burst, up to ParticlePerFrame
                    // particles are added. For example, with an interval of 20, 5 per burst and a
                    // MaxParticleCount of 50 without Loop, the tenth burst brings the spawned
                    // total to 50 and deactivates the emitter.
                    if (gameTime.TotalGameTime.TotalMilliseconds - m_fLastUpdateTick > m_currConfig.ParticleEmitInterval)
                    {
                        m_fLastUpdateTick = (float)gameTime.TotalGameTime.TotalMilliseconds;

                        // Generazione particelle
                        for (int i = 0; i < m_currConfig.ParticlePerFrame; i++)
                        {
                            // A MaxParticleCount of 0 spawns nothing, and the check below then
                            // turns an emitter without Loop off at the first emit tick.
                            if (m_currConfig.MaxParticleCount > 0)
                            {
                                if (m_ParticleList.Count < m_currConfig.MaxParticleCount)
                                {
                                    m_nParticleSpawned++;
                                    // The current count is passed as both count and index, because
                                    // the new particle will sit at that index.
                                    m_ParticleList.Add(OnCreateParticle(m_ParticleList.Count, m_ParticleList.Count));
                                }
                            }
                        }

                        // The total ever spawned is compared, not the live count, so an emitter
                        // without Loop stops once MaxParticleCount particles have been spawned.
                        if (m_nParticleSpawned >= m_currConfig.MaxParticleCount && m_currConfig.Loop == false)
                        {
                            m_bActive = false;
                        }
                    }
                }
            }
        }

        /// Called when the DrawableObject must be drawn
        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            // Point sprites are drawn with alpha blending, and the alpha test discards pixels with
            // zero alpha.
            m_Game.GraphicsDevice.RenderState.PointSpriteEnable = true;
            m_Game.GraphicsDevice.RenderState.PointSizeMax = 256.0f;

            m_Game.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            m_Game.GraphicsDevice.RenderState.AlphaBlendOperation = BlendFunction.Add;
            m_Game.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            m_Game.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            m_Game.GraphicsDevice.RenderState.AlphaTestEnable = true;
            m_Game.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.Greater;
            m_Game.GraphicsDevice.RenderState.ReferenceAlpha = 0;

            // Depth testing stays on so solid geometry hides particles, while depth writes are off
            // so particles do not hide each other.
            m_Game.GraphicsDevice.RenderState.DepthBufferEnable = true;
            m_Game.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

            // Walks from the newest particle to the oldest.
            for (int i = m_ParticleList.Count - 1; i >= 0; i--)
            {
                Particle pParticleToDraw = m_ParticleList[i];

                // AlphaFactor is the share of ParticleLife still left. For example, 250 ms left of
                // a 1000 ms life gives 0.25.
                pParticleToDraw.AlphaFactor = pParticleToDraw.Life / m_currConfig.ParticleLife;

                if (OnBeforeDrawParticle(m_ParticleList.Count, i, pParticleToDraw) == true)
                {
                    m_pointSpriteShader.Draw(gameTime, pActiveCamera, this, pParticleToDraw);
                }
            }

            // Point sprites and depth writes are switched back for the draws that follow.
            m_Game.GraphicsDevice.RenderState.PointSpriteEnable = false;
            m_Game.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;

            base.Draw(gameTime, pActiveCamera);
        }

        /// <summary>
        /// Subclasses supply each new particle, and they can skip drawing one by returning false
        /// from OnBeforeDrawParticle.
        /// </summary>
        protected abstract Particle OnCreateParticle(int nParticleCount, int nParticleIndex);
        protected abstract bool OnBeforeDrawParticle(int nParticleCount, int nParticleIndex, Particle pParticleToDraw);

        private float m_fLastUpdateTick;
        private MOODParticleShader m_moodParticleShader;
        private PointSpriteShader m_pointSpriteShader;
        /// <summary>
        /// Counts every particle spawned since Initialize, unlike the live list, which shrinks as
        /// particles expire.
        /// </summary>
        private int m_nParticleSpawned;

        protected ParticleEmitterConfig m_currConfig;
        protected float m_fLifeTime;
        private bool m_bDead;
        private bool m_bActive;
        private Vector3 m_vPosition;
        private Texture2D m_particleTexture;

        private Collection<Particle> m_ParticleList = new Collection<Particle>();
    }
}
