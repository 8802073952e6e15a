// Stand-in for Microsoft XNA Framework 1.0: the game loop and its components. Instead of opening a
// window and running on a clock, Run plays one frame per line of standard input (the line names
// the keys held in that frame), advances time by 16 ms a frame and prints the frame's trace.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Player slots of the game pads.
    /// </summary>
    public enum PlayerIndex
    {
        One = 0,
    }

    /// <summary>
    /// Times of the current frame: totals since Run started and the time elapsed since the last frame.
    /// </summary>
    public class GameTime
    {
        private TimeSpan m_totalRealTime;
        private TimeSpan m_elapsedRealTime;
        private TimeSpan m_totalGameTime;
        private TimeSpan m_elapsedGameTime;

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            m_totalRealTime = totalRealTime;
            m_elapsedRealTime = elapsedRealTime;
            m_totalGameTime = totalGameTime;
            m_elapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalRealTime { get { return m_totalRealTime; } }
        public TimeSpan ElapsedRealTime { get { return m_elapsedRealTime; } }
        public TimeSpan TotalGameTime { get { return m_totalGameTime; } }
        public TimeSpan ElapsedGameTime { get { return m_elapsedGameTime; } }
    }

    /// <summary>
    /// The game: owns the services and components and runs the frame loop.
    /// </summary>
    public class Game : IDisposable
    {
        private const long FrameTicks = 16 * TimeSpan.TicksPerMillisecond;

        private GameServiceContainer m_services = new GameServiceContainer();
        private GameComponentCollection m_components;
        private bool m_bFixedTimeStep = true;
        private bool m_bInitialized;
        private bool m_bExit;
        internal GraphicsDeviceManager m_graphicsDeviceManager;

        public Game()
        {
            m_components = new GameComponentCollection(this);
        }

        public GameServiceContainer Services { get { return m_services; } }
        public GameComponentCollection Components { get { return m_components; } }

        /// <summary>
        /// Kept but without effect: the stand-in always plays exactly one Update and Draw per input line.
        /// </summary>
        public bool IsFixedTimeStep
        {
            get { return m_bFixedTimeStep; }
            set { m_bFixedTimeStep = value; }
        }

        internal bool IsInitialized { get { return m_bInitialized; } }

        /// <summary>
        /// Plays the game: one frame per line of Console.In until the input ends or Exit is called.
        /// </summary>
        public void Run()
        {
            Keyboard.m_state = new KeyboardState();
            Trace.Reset();
            m_bExit = false;
            if (m_graphicsDeviceManager != null)
                m_graphicsDeviceManager.CreateDevice();

            Initialize();
            LoadGraphicsContent(true);

            TextReader input = System.Console.In;
            int nFrame = 0;
            string line;
            while (m_bExit == false && (line = input.ReadLine()) != null)
            {
                nFrame++;
                Keyboard.m_state = new KeyboardState(ParseKeys(line));

                TimeSpan total = new TimeSpan(nFrame * FrameTicks), elapsed = new TimeSpan(FrameTicks);
                GameTime gameTime = new GameTime(total, elapsed, total, elapsed);
                Update(gameTime);
                Draw(gameTime);
                Trace.EndFrame(nFrame);
            }

            UnloadGraphicsContent(true);
        }

        private static Keys[] ParseKeys(string pLine)
        {
            List<Keys> keys = new List<Keys>();
            foreach (string name in pLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                if (Enum.IsDefined(typeof(Keys), name))
                    keys.Add((Keys)Enum.Parse(typeof(Keys), name));
                else
                    System.Console.Error.WriteLine("unknown key: " + name);
            }
            return keys.ToArray();
        }

        /// <summary>
        /// Ends Run once the current frame is over.
        /// </summary>
        public void Exit()
        {
            m_bExit = true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Initializes the components added so far; later ones are initialized as they are added.
        /// </summary>
        protected virtual void Initialize()
        {
            for (int i = 0; i < m_components.Count; i++)
                m_components[i].Initialize();
            m_bInitialized = true;
        }

        protected virtual void LoadGraphicsContent(bool loadAllContent)
        {
        }

        protected virtual void UnloadGraphicsContent(bool unloadAllContent)
        {
        }

        /// <summary>
        /// Updates the enabled components, in the order they were added.
        /// </summary>
        protected virtual void Update(GameTime gameTime)
        {
            foreach (IGameComponent component in m_components.ToArray())
            {
                GameComponent updateable = component as GameComponent;
                if (updateable != null && updateable.Enabled)
                    updateable.Update(gameTime);
            }
        }

        /// <summary>
        /// Draws the visible drawable components, in the order they were added.
        /// </summary>
        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IGameComponent component in m_components.ToArray())
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null && drawable.Visible)
                    drawable.Draw(gameTime);
            }
        }

        /// <summary>
        /// Never called by the stand-in, which has no window to activate.
        /// </summary>
        protected virtual void OnActivated(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Never called by the stand-in, which has no window to deactivate.
        /// </summary>
        protected virtual void OnDeactivated(object sender, EventArgs args)
        {
        }
    }

    /// <summary>
    /// The game's services; the stand-in registers none, so GetService gives null.
    /// </summary>
    public class GameServiceContainer : IServiceProvider
    {
        public object GetService(Type serviceType)
        {
            return null;
        }
    }

    /// <summary>
    /// Something the game initializes.
    /// </summary>
    public interface IGameComponent
    {
        void Initialize();
    }

    /// <summary>
    /// The game's components, in the order they were added.
    /// </summary>
    public class GameComponentCollection
    {
        private Game m_game;
        private List<IGameComponent> m_components = new List<IGameComponent>();

        internal GameComponentCollection(Game pGame)
        {
            m_game = pGame;
        }

        internal int Count { get { return m_components.Count; } }
        internal IGameComponent this[int index] { get { return m_components[index]; } }
        internal IGameComponent[] ToArray() { return m_components.ToArray(); }

        /// <summary>
        /// Adds the component, initializing it at once when the game is already initialized.
        /// </summary>
        public void Add(IGameComponent item)
        {
            m_components.Add(item);
            if (m_game.IsInitialized)
                item.Initialize();
        }
    }

    /// <summary>
    /// A component that is updated every frame while Enabled.
    /// </summary>
    public class GameComponent : IGameComponent
    {
        private bool m_bEnabled = true;

        public GameComponent(Game game)
        {
        }

        public bool Enabled
        {
            get { return m_bEnabled; }
            set { m_bEnabled = value; }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }
    }

    /// <summary>
    /// A component that is also drawn every frame while Visible.
    /// </summary>
    public class DrawableGameComponent : GameComponent
    {
        private bool m_bVisible = true;

        public DrawableGameComponent(Game game)
            : base(game)
        {
        }

        public bool Visible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; }
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }

    /// <summary>
    /// Makes the game's graphics device when Run starts, with a viewport of the preferred
    /// back-buffer size. There is no window, so full screen changes nothing and DeviceReset is never raised.
    /// </summary>
    public class GraphicsDeviceManager
    {
        private GraphicsDevice m_graphicsDevice;
        private int m_nBackBufferWidth = 800;
        private int m_nBackBufferHeight = 600;
        private bool m_bFullScreen;

        public GraphicsDeviceManager(Game game)
        {
            game.m_graphicsDeviceManager = this;
        }

        /// <summary>
        /// Handlers are not kept: the stand-in's device is never lost or reset.
        /// </summary>
        public event EventHandler DeviceReset
        {
            add { }
            remove { }
        }

        public GraphicsDevice GraphicsDevice { get { return m_graphicsDevice; } }

        public int PreferredBackBufferWidth
        {
            get { return m_nBackBufferWidth; }
            set { m_nBackBufferWidth = value; }
        }

        public int PreferredBackBufferHeight
        {
            get { return m_nBackBufferHeight; }
            set { m_nBackBufferHeight = value; }
        }

        public bool IsFullScreen
        {
            get { return m_bFullScreen; }
            set { m_bFullScreen = value; }
        }

        internal void CreateDevice()
        {
            m_graphicsDevice = new GraphicsDevice(m_nBackBufferWidth, m_nBackBufferHeight);
        }
    }
}
