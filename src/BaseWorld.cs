using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace SkyBurner
{
    /// <summary>
    /// The BaseWorld class is an abstract object which holds the basic structure for
    /// another object to construct a game level. This object itself cannot be used to
    /// render a game level, so another class must inherit this class and use it to create
    /// the game level.
    /// </summary>
    public abstract class BaseWorld : BaseObject
    {
        /// <summary>
        /// The BaseWorld class has a Camera object which can be used to specify the
        /// view and projection matrices during a render.
        /// </summary>
        protected Camera m_Camera;

        // Used to provide on-the-fly particle systems
        protected ParticleSystemManager m_particleSystemManager;

        // Manages the loading and updating of dynamic code elements
        protected DynamicCodeManager m_dynamicCodeManager;

        /// <summary>
        /// Must be implemented in order to perform updates which will be used in the Draw method.
        /// This is because this object can't perform an update with an abstract method.
        /// </summary>
        /// <param name="gameTime">Timing information</param>
        protected abstract void OnUpdate(GameTime gameTime);

        /// <summary>
        /// Must be implemented in order to render the game level. This will render
        /// the lights, 3d models, backgrounds, etc. when the Draw method is called.
        /// </summary>
        /// <param name="gameTime">Timing information</param>
        protected abstract void OnDraw(GameTime gameTime);

        // Accessors:
        public ParticleSystemManager ParticleSystemManager
        {
            get { return m_particleSystemManager; }
        }

        public DynamicCodeManager DynamicCodeManager
        {
            get { return m_dynamicCodeManager; }
        }

        /// <summary>
        /// Contains the list of all the drawable objects which exist in the level.  This
        /// is an attempt at moving away from the management of all the objects in the level
        /// manually.
        /// </summary>
        protected Collection<BaseDrawableObject> m_drawableObjects = new Collection<BaseDrawableObject>();
        /// <summary>
        /// Lights are kept in a sorted list keyed by name, so Add throws on a duplicate name.
        /// </summary>
        protected SortedList<string, BaseWorldLight> m_lightSources = new SortedList<string, BaseWorldLight>();

        /// <summary>
        /// The constructor of the BaseWorld will initialize the camera and create
        /// the dynamic code and particle system managers.
        /// </summary>
        /// <param name="pGame">Pointer to the SkyBurner object with all of the objects.</param>
        public BaseWorld(BaseGame pGame)
            : base(pGame)
        {
            // We initialize the camera class by specifying these default values
            m_Camera = new Camera(m_Game);
            // These values override the Camera defaults; View is set after Up because setting View
            // rebuilds Right and Up.
            m_Camera.Position = new Vector3(0, 0, 0);
            m_Camera.Up = new Vector3(0, 1, 0);
            m_Camera.View = new Vector3(0, 0, 1);
            m_Camera.NearPlane = 0.1f;
            m_Camera.FarPlane = 2000.0f;
            m_Camera.FOV = MathHelper.PiOver2;
            // The aspect ratio is taken from the viewport when the world is constructed and is not
            // updated afterwards; for example, 800x600 gives 1.333.
            m_Camera.AspectRatio = (float)m_Game.GraphicsDevice.Viewport.Width / m_Game.GraphicsDevice.Viewport.Height;

            m_dynamicCodeManager = new DynamicCodeManager(m_Game);
            m_particleSystemManager = new ParticleSystemManager(m_Game);
            // Every world loads this emitter file in its constructor, so the file must exist
            // before any level is created.
            m_particleSystemManager.Load("Data\\Config\\ParticleEmitters.xml");
        }

        /// <summary>
        /// Adds a light to the light list to be rendered during the scene.
        /// </summary>
        /// <param name="pName">Name of the light object (must be unique!)</param>
        /// <param name="pBaseWorldLight">Object containing information about the light source</param>
        public void AddLight(string pName, BaseWorldLight pBaseWorldLight)
        {
            m_lightSources.Add(pName, pBaseWorldLight);
        }

        /// <summary>
        /// Gets a light from the current light list.
        /// </summary>
        /// <param name="pName">The name of the light</param>
        /// <returns>The light or null if it doesn't exist.</returns>
        public BaseWorldLight GetLight(string pName)
        {
            int index = m_lightSources.IndexOfKey(pName);
            if (index >= 0)
            {
                return m_lightSources.Values[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Removes a light from the game world.
        /// </summary>
        /// <param name="pName">The name of the light to be removed.</param>
        public void RemoveLight(string pName)
        {
            int index = m_lightSources.IndexOfKey(pName);
            if (index >= 0)
            {
                m_lightSources.RemoveAt(index);
            }
            else
                throw new Exception(string.Format("BaseWorld.RemoveLigh: Cannot find light with name [{0}]", pName));
        }

        /// <summary>
        /// This is the function being called by the Game object to update every object in perparation
        /// for the Draw method.
        /// </summary>
        /// <param name="gameTime">Timing information</param>
        public void Update(GameTime gameTime)
        {
            // The subclass updates first, then scripted elements, then particles, so particles see
            // this frame's camera and state.
            OnUpdate(gameTime);
            m_dynamicCodeManager.Update(gameTime, m_Camera);
            m_particleSystemManager.Update(gameTime, m_Camera);
        }

        /// <summary>
        /// This is the function being called by the Game object to render everything in the game world.
        /// </summary>
        /// <param name="gameTime">Timing information</param>
        public void Draw(GameTime gameTime)
        {
            // Particles are drawn after the level and scripted elements, so they appear on top of
            // them.
            OnDraw(gameTime);
            m_dynamicCodeManager.Draw(gameTime, m_Camera);
            m_particleSystemManager.Draw(gameTime, m_Camera);
        }
    }
}
