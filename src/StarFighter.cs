/*
 * The player's fighter is a state machine advanced once per frame by Update. Alive moves it by the
 * input deltas and lets it fire. Falling drops it with a fire emitter until it lands. Exploding
 * waits for the explosion emitter to finish, then becomes Dead. Escape speeds it away until it is
 * far enough ahead of the camera for LevelComplete. Bullet and enemy hits go through TakeDamage
 * into the shared energy in SkyBurnerGlobal, which starts the fall; Draw renders the model with
 * the matrices Update last built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using System.Xml;
using SkyBurner.AI;

namespace SkyBurner
{
    /// <summary>
    /// The fighter the player flies: it moves forward along +Z, steers in X and Y, fires lasers
    /// and rockets, falls and explodes when its energy is gone, and escapes when the level is won.
    /// </summary>
    public class StarFighter : SkyBurnerWorldObject
    {
        /// <summary>
        /// Units per millisecond; falling from the top limit of 5.0 takes 5.0 / 0.002 = 2500 ms to
        /// reach the ground.
        /// </summary>
        private const float m_fFallSpeed = 0.002f;
        /// <summary>
        /// Vertical limits, applied only while Alive; Falling and Escape move Y past them.
        /// </summary>
        private const float m_fMinY = 0.5f;
        private const float m_fMaxY = 5.0f;

        private MOODModel m_starFighterModel;
        private MOODBlinnPhongShader m_moodBlinnPhongShader;
        private Texture2D m_laserTexture;
        /// <summary>
        /// RGB tint given to every laser bullet.
        /// </summary>
        private Vector3 m_vLaserColor = new Vector3(0.2f, 1.0f, 0.2f);

        private StarFighterStatus m_status;
        private float m_fRoll;

        private float m_fSpeed;
        private float m_fFireInterval;
        private float m_fFireSpeed;
        private float m_fFireDamage;
        private float m_fFireRadius;
        private float m_fFireLifeTime;
        private float m_fRocketDamage;

        /// <summary>
        /// Total-game-time stamps in ms; starting at 0 means no shot is allowed until total time
        /// exceeds FireInterval.
        /// </summary>
        private float m_fLastFireTick;
        private float m_fLastRocketTick;

        /// <summary>
        /// Created by TakeDamage when the fighter starts falling; the Falling case moves it and
        /// turns it off on landing.
        /// </summary>
        private ParticleEmitterBase m_fireEmitter;
        /// <summary>
        /// Created on landing; the Exploding case polls its Dead flag to finish.
        /// </summary>
        private ParticleEmitterBase m_explosionEmitter;

        /// <summary>
        /// This class never sets Escape itself; that state arrives through this setter.
        /// </summary>
        public StarFighterStatus Status
        {
            get { return m_status; }
            set { m_status = value; }
        }

        /// <summary>
        /// Bank angle in radians.
        /// </summary>
        public float Roll
        {
            get { return m_fRoll; }
        }

        public BoundingBoxEx BoundingBox
        {
            // Fire reads Max.Z from this box to place shots in front of the fighter.
            get { return m_starFighterModel.BoundingBox; }
        }

        /// <summary>
        /// Reads Model, Speed (units per ms), FireInterval (ms), FireSpeed, FireDamage, FireRadius,
        /// FireLifeTime and RocketDamage from the level's Player element.
        /// </summary>
        public StarFighter(BaseGame game, SkyBurnerWorld pSkyBurnerWorld, Vector3 pPosition, XmlNode pPlayerNode)
            : base(game, pSkyBurnerWorld)
        {
            XMLPropertyBag propertyBag = new XMLPropertyBag(pPlayerNode);

            m_vPosition = pPosition;
            m_status = StarFighterStatus.Alive;
            m_fRoll = 0.0f;
            m_fLastFireTick = 0.0f;
            m_fLastRocketTick = 0.0f;

            // Update multiplies Speed by elapsed milliseconds, so it is a per-millisecond rate.
            m_fSpeed = propertyBag.GetValue<float>("Speed", XMLPropertyBagValueType.vtFloat);
            m_fFireInterval = propertyBag.GetValue<float>("FireInterval", XMLPropertyBagValueType.vtFloat);
            m_fFireSpeed = propertyBag.GetValue<float>("FireSpeed", XMLPropertyBagValueType.vtFloat);
            m_fFireDamage = propertyBag.GetValue<float>("FireDamage", XMLPropertyBagValueType.vtFloat);
            m_fFireRadius = propertyBag.GetValue<float>("FireRadius", XMLPropertyBagValueType.vtFloat);
            m_fFireLifeTime = propertyBag.GetValue<float>("FireLifeTime", XMLPropertyBagValueType.vtFloat);
            m_fRocketDamage = propertyBag.GetValue<float>("RocketDamage", XMLPropertyBagValueType.vtFloat);

            m_starFighterModel = new MOODModel(game, propertyBag.GetValue<string>("Model", XMLPropertyBagValueType.vtString));
            // Loaded once here and shared by every laser bullet this fighter fires.
            m_laserTexture = m_Game.ContentManager.Load<Texture2D>("Data\\Textures\\bullet_sprite_01");
            m_moodBlinnPhongShader = (MOODBlinnPhongShader)m_Game.ShadersManager.GetShader("BlinnPhongShader");
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            // Milliseconds is the whole-millisecond part of the TimeSpan, so a 16.7 ms frame
            // counts as 16.
            float fElapsed = gameTime.ElapsedGameTime.Milliseconds;

            switch (m_status)
            {
                case StarFighterStatus.Alive:
                    {
                        UserInputState userInputState = m_Game.UserInputState;

                        // Forward motion is constant; with Speed 0.01 and 16 ms that is 0.16 units
                        // per frame.
                        m_vPosition.Z += m_fSpeed * fElapsed;
                        m_vPosition.X += userInputState.DeltaX * m_fSpeed * fElapsed;
                        // Y is clamped to [0.5, 5.0] while X has no limit.
                        m_vPosition.Y = MathHelper.Clamp(m_vPosition.Y + userInputState.DeltaY * m_fSpeed * fElapsed, m_fMinY, m_fMaxY);
                        // Bank follows sideways input directly; a DeltaX of 1 gives 0.5 rad, and 0
                        // levels the fighter at once.
                        m_fRoll = userInputState.DeltaX * 0.5f;
                    }
                    break;
                case StarFighterStatus.Falling:
                    m_vPosition.Z += m_fSpeed * fElapsed;
                    m_vPosition.Y -= m_fFallSpeed * fElapsed;
                    // Adds 0.1 rad per frame, not per millisecond, so the spin rate follows the
                    // frame rate.
                    m_fRoll += 0.1f;
                    m_fireEmitter.Position = m_vPosition;

                    // On landing the fighter is pinned to Y = 0, the explosion starts, the fire
                    // emitter stops and the state moves to Exploding.
                    if (m_vPosition.Y <= 0.0f)
                    {
                        m_vPosition.Y = 0.0f;
                        m_explosionEmitter = m_skyBurnerWorld.ParticleSystemManager.CreateEmitter("Explosion");
                        m_explosionEmitter.Position = m_vPosition;
                        m_Game.SoundManager.PlaySound("Explosion3");
                        m_fireEmitter.Active = false;
                        m_status = StarFighterStatus.Exploding;
                    }
                    break;
                case StarFighterStatus.Exploding:
                    // Dead waits until the explosion emitter is finished; Draw has already hidden
                    // the model since Exploding began.
                    if (m_explosionEmitter.Dead)
                        m_status = StarFighterStatus.Dead;
                    break;
                case StarFighterStatus.Escape:
                    // Escape flies at twice the normal speed and climbs at half of it, with no Y
                    // limit.
                    m_vPosition.Z += 2.0f * m_fSpeed * fElapsed;
                    m_vPosition.Y += 0.5f * m_fSpeed * fElapsed;

                    // Measured along Z only: the level is complete once the fighter is more than
                    // 100 units ahead of the camera.
                    if (m_vPosition.Z - pActiveCamera.Position.Z > 100.0f)
                        m_status = StarFighterStatus.LevelComplete;
                    break;
            }

            // Roll first, then translation, so the fighter banks in place.
            m_starFighterModel.WorldMatrix = Matrix.CreateRotationZ(m_fRoll) * Matrix.CreateTranslation(m_vPosition);
            // View and projection are rebuilt from the camera every frame, so the model follows
            // any camera change.
            m_starFighterModel.ViewMatrix = Matrix.CreateLookAt(pActiveCamera.Position, pActiveCamera.LookAt, pActiveCamera.Up);
            m_starFighterModel.ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(pActiveCamera.FOV, pActiveCamera.AspectRatio, pActiveCamera.NearPlane, pActiveCamera.FarPlane);
            m_starFighterModel.Update(gameTime, pActiveCamera);

            // Runs after the position update, so shots start from this frame's position.
            if (m_status == StarFighterStatus.Alive)
                Fire(gameTime);
        }

        /// <summary>
        /// RightTrigger fires a laser and LeftTrigger a rocket, each at most once per FireInterval,
        /// from just in front of the fighter's box.
        /// </summary>
        private void Fire(GameTime gameTime)
        {
            // Same clock as the stored fire stamps, so the differences below are elapsed
            // milliseconds.
            float fNow = (float)gameTime.TotalGameTime.TotalMilliseconds;
            // The shot starts at the fighter's X and Y, at a Z of FireRadius beyond the box's
            // front face.
            Vector3 vFirePosition = new Vector3(m_vPosition.X, m_vPosition.Y, BoundingBox.Max.Z + m_fFireRadius);

            // The laser and rocket cooldowns are tracked apart but use the same interval; the
            // strict > means a 200 ms interval allows a shot only after more than 200 ms.
            if (m_Game.UserInputState.IsUserAction(UserAction.RightTrigger) && fNow - m_fLastFireTick > m_fFireInterval)
            {
                m_fLastFireTick = fNow;
                m_skyBurnerWorld.AddBullet(new SkyBurnerBulletSprite(m_Game, m_skyBurnerWorld, m_laserTexture, vFirePosition, Vector3.UnitZ, m_fFireSpeed, m_fFireLifeTime, m_fFireDamage, m_fFireRadius, m_vLaserColor), SkyBurnerWorld.BulletFrom.Player);
            }

            // UseRocket is checked last, so && short-circuiting calls it only when the trigger and
            // the cooldown both pass.
            if (m_Game.UserInputState.IsUserAction(UserAction.LeftTrigger) && fNow - m_fLastRocketTick > m_fFireInterval && SkyBurnerGlobal.UseRocket())
            {
                m_fLastRocketTick = fNow;
                // Each rocket gets its own smoke emitter, handed to the rocket bullet.
                ParticleEmitterBase smokeEmitter = m_skyBurnerWorld.ParticleSystemManager.CreateEmitter("RocketSmoke");
                // The rocket shares the laser's speed, lifetime and radius but uses RocketDamage,
                // and it is given the SunLight position.
                m_skyBurnerWorld.AddBullet(new SkyBurnerRocketBullet(m_Game, m_skyBurnerWorld, m_skyBurnerWorld.GetLight("SunLight").Position, Matrix.Identity, vFirePosition, Vector3.UnitZ, m_fFireSpeed, m_fFireLifeTime, m_fRocketDamage, m_fFireRadius, smokeEmitter), SkyBurnerWorld.BulletFrom.Player);
            }
        }

        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            // The model disappears as soon as the explosion begins.
            if (m_status == StarFighterStatus.Exploding || m_status == StarFighterStatus.Dead)
                return;

            m_moodBlinnPhongShader.Draw(gameTime, pActiveCamera, pActiveCamera.Position, m_skyBurnerWorld.GetLight("SunLight").Position, m_starFighterModel);
        }

        public void HandleCollision(SkyBurnerBulletBase pBullet)
        {
            // Bullet damage is truncated to an int, so 9.9 counts as 9.
            TakeDamage((int)pBullet.Damage);
        }

        public void HandleCollisionWithEnemy(EnemyUnitBase pEnemyUnit)
        {
            // Contact with any enemy costs a fixed 20, whatever the enemy.
            TakeDamage(20);
        }

        /// <summary>
        /// Only a living fighter is hurt; with no energy left it starts falling in flames.
        /// </summary>
        private void TakeDamage(int nDamage)
        {
            // The fall is started only once, because a falling or later fighter ignores further
            // hits.
            if (m_status != StarFighterStatus.Alive)
                return;

            SkyBurnerGlobal.TakeDamage(nDamage);
            m_Game.UserInputState.Rumble(1.0f);

            // Uses <= so that damage taking energy below zero also starts the fall.
            if (SkyBurnerGlobal.Energy <= 0)
            {
                m_status = StarFighterStatus.Falling;
                m_fireEmitter = m_skyBurnerWorld.ParticleSystemManager.CreateEmitter("FireCircle");
                m_fireEmitter.Position = m_vPosition;
            }
        }
    }

    public enum StarFighterStatus
    {
        Alive = 0,
        Falling,
        Exploding,
        Dead,
        Escape,
        LevelComplete
    }

    public enum UserAction
    {
        None = 0,
        Left,
        Right,
        Up,
        Down,
        ButtonA,
        ButtonB,
        ButtonX,
        ButtonY,
        RightTrigger,
        LeftTrigger,
        RightShoulder,
        LeftShoulder,
        Start,
        Back
    }
}
