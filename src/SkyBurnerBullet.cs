/*
 * Models shots that the world moves, draws and removes. The base class ages a bullet by the
 * frame's elapsed milliseconds and steps it along its direction, and Alive turns false once the
 * lifetime is used up. The sprite shot draws through the shared point-sprite shader. The rocket
 * draws a lit model and drags a smoke emitter with it, and the homing rocket bends its direction
 * toward the player before the base move. Collision uses a sphere rebuilt from the current
 * position and radius on every read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
    /// <summary>
    /// A shot flying in a straight line: it moves Speed units per millisecond along its direction
    /// and lives LifeTime milliseconds. SkyBurnerWorld tests its sphere against the player and
    /// the enemies.
    /// </summary>
    public class SkyBurnerBulletBase : SkyBurnerWorldObject
    {
        /// <summary>
        /// This vector is not normalized here, so its length scales the speed. The homing rocket is
        /// the exception: it normalizes the direction every frame.
        /// </summary>
        protected Vector3 m_vDirection;
        protected float m_fSpeed;
        protected float m_fLifeTime;
        protected float m_fDamage;
        protected float m_fRadius;

        public bool Alive
        {
            // A lifetime of exactly 0 counts as dead, and the last update can leave it negative.
            get { return m_fLifeTime > 0; }
        }

        public float Damage
        {
            get { return m_fDamage; }
        }

        public BoundingSphere BoundingSphere
        {
            // A new sphere is built on each read, so it tracks the position without storing
            // anything.
            get { return new BoundingSphere(m_vPosition, m_fRadius); }
        }

        public SkyBurnerBulletBase(BaseGame game, SkyBurnerWorld pSkyBurnerWorld, Vector3 vPosition, Vector3 vDirection, float fSpeed, float fLifeTime, float fDamage, float fRadius)
            : base(game, pSkyBurnerWorld)
        {
            m_vPosition = vPosition;
            m_vDirection = vDirection;
            m_fSpeed = fSpeed;
            m_fLifeTime = fLifeTime;
            m_fDamage = fDamage;
            m_fRadius = fRadius;
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            // ElapsedGameTime.Milliseconds is the whole-millisecond part of the TimeSpan, so a
            // 16.7 ms frame counts as 16.
            m_fLifeTime -= gameTime.ElapsedGameTime.Milliseconds;
            // Example: a Speed of 0.5 with a unit direction over a 16 ms frame moves the bullet 8
            // units.
            m_vPosition += m_vDirection * (m_fSpeed * gameTime.ElapsedGameTime.Milliseconds);
        }

        /// <summary>
        /// Called when the world removes the bullet.
        /// </summary>
        public virtual void OnDead()
        {
        }
    }

    /// <summary>
    /// Laser shot drawn as one coloured point sprite.
    /// </summary>
    public class SkyBurnerBulletSprite : SkyBurnerBulletBase
    {
        private Texture2D m_bulletTexture;
        private Vector4 m_vColor;
        private PointSpriteShader m_pointSpriteShader;

        public SkyBurnerBulletSprite(BaseGame game, SkyBurnerWorld pSkyBurnerWorld, Texture2D pTexture, Vector3 vPosition, Vector3 vDirection, float fSpeed, float fLifeTime, float fDamage, float fRadius, Vector3 vColor)
            : base(game, pSkyBurnerWorld, vPosition, vDirection, fSpeed, fLifeTime, fDamage, fRadius)
        {
            m_bulletTexture = pTexture;
            // The shot is drawn fully opaque, with alpha fixed at 1.
            m_vColor = new Vector4(vColor.X, vColor.Y, vColor.Z, 1.0f);
            // The shader is looked up once per bullet by its registered name. The cast requires
            // that name to map to a PointSpriteShader.
            m_pointSpriteShader = (PointSpriteShader)m_Game.ShadersManager.GetShader("PointSpriteShader");
        }

        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            // The sprite size is the collision diameter, so a radius of 2 draws a point of size 4.
            m_pointSpriteShader.Draw(gameTime, pActiveCamera, m_bulletTexture, m_vPosition, m_fRadius * 2.0f, m_vColor);
        }
    }

    /// <summary>
    /// Rocket model turned by its rotation, trailing a smoke emitter that is turned off when the
    /// rocket dies.
    /// </summary>
    public class SkyBurnerRocketBullet : SkyBurnerBulletBase
    {
        private MOODModel m_rocketModel;
        private MOODBlinnPhongShader m_moodBlinnPhongShader;
        private Vector3 m_vSunLightPosition;
        private Matrix m_mxRotation;
        private ParticleEmitterBase m_smokeEmitter;

        public SkyBurnerRocketBullet(BaseGame game, SkyBurnerWorld pSkyBurnerWorld, Vector3 vSunLightPosition, Matrix mxRotation, Vector3 vPosition, Vector3 vDirection, float fSpeed, float fLifeTime, float fDamage, float fRadius, ParticleEmitterBase pSmokeEmitter)
            : base(game, pSkyBurnerWorld, vPosition, vDirection, fSpeed, fLifeTime, fDamage, fRadius)
        {
            m_vSunLightPosition = vSunLightPosition;
            m_mxRotation = mxRotation;
            m_smokeEmitter = pSmokeEmitter;
            // The emitter is moved to the spawn point straight away, so it starts at the rocket
            // before the first Update.
            m_smokeEmitter.Position = m_vPosition;
            // Each rocket creates its own MOODModel from the file.
            m_rocketModel = new MOODModel(game, "Data\\Models\\rocket.mood");
            m_moodBlinnPhongShader = (MOODBlinnPhongShader)m_Game.ShadersManager.GetShader("BlinnPhongShader");
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            base.Update(gameTime, pActiveCamera);

            // This is set after the base move, so the smoke follows the rocket's position for this
            // frame.
            m_smokeEmitter.Position = m_vPosition;
        }

        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            // Rotation is applied before translation, so the model turns about its own origin and
            // is then moved to the position. m_mxRotation is set only in the constructor.
            m_rocketModel.WorldMatrix = m_mxRotation * Matrix.CreateTranslation(m_vPosition);
            m_rocketModel.ViewMatrix = Matrix.CreateLookAt(pActiveCamera.Position, pActiveCamera.LookAt, pActiveCamera.Up);
            m_rocketModel.ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(pActiveCamera.FOV, pActiveCamera.AspectRatio, pActiveCamera.NearPlane, pActiveCamera.FarPlane);

            // The camera position also serves as the eye position for the specular term.
            m_moodBlinnPhongShader.Draw(gameTime, pActiveCamera, pActiveCamera.Position, m_vSunLightPosition, m_rocketModel);
        }

        public override void OnDead()
        {
            // The smoke already emitted dies out; the manager drops the emitter afterwards.
            m_smokeEmitter.Active = false;
        }
    }

    /// <summary>
    /// Homing rocket: before each move its direction turns a little toward the player.
    /// </summary>
    public class SkyBurnerRocketBulletPlayerTarget : SkyBurnerRocketBullet
    {
        private const float m_fHomingFactor = 0.05f;

        public SkyBurnerRocketBulletPlayerTarget(BaseGame game, SkyBurnerWorld pSkyBurnerWorld, Vector3 vSunLightPosition, Matrix mxRotation, Vector3 vPosition, Vector3 vDirection, float fSpeed, float fLifeTime, float fDamage, float fRadius, ParticleEmitterBase pSmokeEmitter)
            : base(game, pSkyBurnerWorld, vSunLightPosition, mxRotation, vPosition, vDirection, fSpeed, fLifeTime, fDamage, fRadius, pSmokeEmitter)
        {
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            Vector3 vToPlayer = Vector3.Normalize(m_skyBurnerWorld.Player.Position - m_vPosition);
            // Lerp with 0.05 moves the direction 5% of the way toward the player, and the result
            // is then renormalized. From (1,0,0) toward (0,1,0) it becomes (0.95,0.05,0), which
            // normalizes to about (0.9986,0.0526,0).
            m_vDirection = Vector3.Normalize(Vector3.Lerp(m_vDirection, vToPlayer, m_fHomingFactor));

            // Steering happens before the base move, so this frame already flies along the new
            // direction.
            base.Update(gameTime, pActiveCamera);
        }
    }
}
