/*
 * Hosts the game loop. It owns the shared services (input, sound, shaders, GUI, console, screens),
 * which other objects reach through its properties, and it updates them each frame. It renders the
 * scene into an offscreen target, which is then post-processed to the screen. Initialize must run
 * before Update or Draw, because every service except the graphics and content managers is created
 * there. Update reads input first, toggles pause, runs the components only when the game is
 * neither paused nor showing a popup, and clears input last. Objects added with RegisterObject are
 * told when the graphics device is reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SkyBurner.Screens;

namespace SkyBurner 
{
    /// <summary>
    /// Base game class
    /// </summary>
    public class BaseGame : Game
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BaseGame()
        {
            // The device manager is created in the constructor so the device exists by the time
            // Initialize runs; subclass constructors can still change its preferred settings
            // first.
            m_graphicsDeviceManager = new GraphicsDeviceManager(this);
            m_contentManager = new ContentManager(Services);
            m_bitmapFont = null;
            m_nFPS = 0;
            m_nFrameCount = 0;
            m_fLastMillisecond = 0.0f;
            m_fCurrentTick = 0.0f;
            
            m_texturePath = "";
            m_bPause = false;

            // Read from the executing assembly's metadata and shown later through the Version
            // property.
            m_Version = Assembly.GetExecutingAssembly().GetName().Version;
            // Subscribes so the offscreen target and every registered object are rebuilt whenever
            // the device is reset.
            m_graphicsDeviceManager.DeviceReset += new EventHandler(OnDeviceReset);
        }

        /// <summary>
        /// Registered objects receive OnDeviceReset. The collection does not reject duplicates, so
        /// an object registered twice is notified twice.
        /// </summary>
        public void RegisterObject(BaseObject pBaseObject)
        {
            m_gameObjects.Add(pBaseObject);
        }

        /// <summary>
        /// Remove deletes only the first occurrence and does nothing if the object was never
        /// registered.
        /// </summary>
        public void UnregisterObject(BaseObject pBaseObject)
        {
            m_gameObjects.Remove(pBaseObject);
        }

        //
        // Properties
        //
        public GraphicsDevice GraphicsDevice
        {
            get { return m_graphicsDeviceManager.GraphicsDevice; }
        }

        public ContentManager ContentManager
        {
            get { return m_contentManager; }
        }

        public UserInputState UserInputState
        {
            get { return m_userInputState; }
        }

        public SoundManager SoundManager
        {
            get { return m_soundManager; }
        }

        public BitmapFont BitmapFont
        {
            get { return m_bitmapFont; }
        }

        public ShadersManager ShadersManager
        {
            get { return m_shadersManager; }
        }

        public int FPS
        {
            get { return m_nFPS; }
        }

        public string TexturePath
        {
            get { return m_texturePath; }
        }

        public Console Console
        {
            get { return m_Console; }
        }

        public RenderTarget2D OffscreenRenderTarget
        {
            get { return m_offscreenRenderTarget; }
        }

        public PostScreenEffectsManager PostScreenEffectsManager
        {
            get { return m_postScreenEffectsManager; }
        }

        public Version Version
        {
            get { return m_Version; }
        }

        public GUIManager GUIManager
        {
            get { return m_GUIManager; }
        }

        public ScreenManager ScreenManager
        {
            get { return m_screenManager; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return m_spriteBatch; }
        }

        /// <summary>
        /// Toggled by Update when the Start action is seen. While true, components stop updating
        /// and Draw reuses the last offscreen image.
        /// </summary>
        public bool Pause
        {
            get { return m_bPause; }
            set { m_bPause = value; }
        }

        /// <summary>
        /// This is called when the GraphicsDevice is reset; you can use that to 
        /// reinitialize data that is specific to the current graphics device. 
        /// </summary>
        protected void OnDeviceReset(object sender, EventArgs e)
        {
            // The offscreen target must match the new viewport size or the scene would be
            // stretched when resolved. The old target is released, and the new one is drawn into
            // on the next frame even while paused.
            m_offscreenRenderTarget.Dispose();
            m_offscreenRenderTarget = new RenderTarget2D(GraphicsDevice, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, 1, SurfaceFormat.Color);
            
            // Each registered object rebuilds its own device-dependent data after the shared
            // target exists again.
            foreach (BaseObject pBaseObject in m_gameObjects)
            {
                pBaseObject.OnDeviceReset();
            }
            m_bOffscreenResolved = false;
        }

        protected override void OnActivated(object sender, EventArgs args)
        {
            base.OnActivated(sender, args);
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            base.OnDeactivated(sender, args);
        }

        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            base.LoadGraphicsContent(loadAllContent);
        }

        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            base.UnloadGraphicsContent(unloadAllContent);
        }

        /// This is called when the game should initialize itself.
        protected override void Initialize()
        {
            // The base call runs first so the graphics device and its viewport are ready for the
            // render target and sprite batch created below.
            base.Initialize();

            m_Console = new Console(this, "Data\\Textures\\console_background", "Data\\Textures\\Courier New");
            m_userInputState = new UserInputState();
            m_soundManager = new SoundManager(this);
            m_shadersManager = new ShadersManager(this);
            // Sized to the current viewport so the scene is drawn at screen resolution and then
            // handed to the post-screen effects as a texture.
            m_offscreenRenderTarget = new RenderTarget2D(GraphicsDevice, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, 1, SurfaceFormat.Color);
            m_postScreenEffectsManager = new PostScreenEffectsManager(this);
            m_GUIManager = new GUIManager(this);
            m_screenManager = new ScreenManager(this);
            m_spriteBatch = new SpriteBatch(this.GraphicsDevice);

            // The screen manager is added as a game component, so base.Update and base.Draw in
            // this class reach the screens through it. That is why the screens freeze while paused
            // or while a popup is shown.
            Components.Add(m_screenManager);

            // Without a fixed time step, Update and Draw run once per frame with a variable
            // elapsed time, so time-based code must scale by the elapsed values.
            IsFixedTimeStep = false;
        }

        /// This is called when the game should update itself.
        protected override void Update(GameTime gameTime)
        {
            // Input is sampled before anything reads it, so every check below sees the same state
            // this frame.
            m_userInputState.ProcessEx(gameTime);

            if (m_userInputState.IsUserAction(UserAction.Start) == true)
            {
                m_bPause = !m_bPause;
            }

            // Components freeze while any popup is open or the game is paused. Sound, GUI and
            // console still update below, so popups can be answered and the console toggled.
            if (m_GUIManager.IsPopupVisible == false)
            {
                if (m_bPause == false)
                {
                    base.Update(gameTime);
                }
            }

            m_soundManager.Update();
            m_GUIManager.Update(gameTime);

            if (m_Console.Enabled == true)
            {
                m_Console.Update(gameTime);

                // RightShoulder toggles console visibility only when the console is enabled;
                // otherwise the action is ignored here.
                if (m_userInputState.IsUserAction(UserAction.RightShoulder) == true)
                {
                    m_Console.Visible = !m_Console.Visible;
                }
            }

            // FPS counts Update calls within windows of at least one second of real time. For
            // example, 58 updates before the elapsed real time reaches 1000 ms give FPS = 58 and
            // restart the count at zero.
            m_nFrameCount++;
            if (gameTime.TotalRealTime.TotalMilliseconds - m_fLastMillisecond >= 1000.0)
            {
				m_fLastMillisecond = (float)gameTime.TotalRealTime.TotalMilliseconds;

				m_nFPS = m_nFrameCount;
				m_nFrameCount = 0;
            }

            // Runs last so every reader above has seen this frame's input before it is reset.
            m_userInputState.Reset();
        }

        /// This is called when the game should draw itself.
        protected override void Draw(GameTime gameTime)
        {
            // While paused the scene is not redrawn, and the last resolved offscreen image is
            // shown again; only a target that has not been resolved yet is drawn into.
            if (m_bPause == false || m_bOffscreenResolved == false)
            {
                // Scene drawing goes to the offscreen target so it can be post-processed instead
                // of going straight to the back buffer.
                GraphicsDevice.SetRenderTarget(0, OffscreenRenderTarget);
                GraphicsDevice.Clear(Color.Black);

                base.Draw(gameTime);

                // Resolving makes the rendered scene available as the target's texture. Setting
                // target 0 back to null sends the following draws to the back buffer.
                GraphicsDevice.ResolveRenderTarget(0);
                GraphicsDevice.SetRenderTarget(0, null);
                m_bOffscreenResolved = true;
            }

            // The post effects draw the resolved scene to the screen, and the GUI and console are
            // then drawn on top of it.
            m_postScreenEffectsManager.Draw(gameTime, m_offscreenRenderTarget.GetTexture());
            m_GUIManager.Draw(gameTime);

            if (m_Console.Enabled == true)
            {
                m_Console.Draw(gameTime);
            }
        }

        protected GraphicsDeviceManager m_graphicsDeviceManager;
        protected ContentManager m_contentManager;
        protected UserInputState m_userInputState;
        protected SoundManager m_soundManager;
        protected BitmapFont m_bitmapFont;
        protected int m_nFPS;
        protected int m_nFrameCount;
        protected float m_fLastMillisecond;
        protected string m_texturePath;
        protected ShadersManager m_shadersManager;
        protected Console m_Console;
        protected RenderTarget2D m_offscreenRenderTarget;
        protected PostScreenEffectsManager m_postScreenEffectsManager;
        protected Version m_Version;
        protected GUIManager m_GUIManager;
        protected ScreenManager m_screenManager;
        protected float m_fCurrentTick;
        protected SpriteBatch m_spriteBatch;
        protected bool m_bPause;
        /// <summary>
        /// False until a frame has been resolved into the current target; OnDeviceReset clears it
        /// again.
        /// </summary>
        protected bool m_bOffscreenResolved;

        protected Collection<BaseObject> m_gameObjects = new Collection<BaseObject>();
    }
}
