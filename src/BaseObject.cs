using System;

namespace SkyBurner 
{
    /// <summary>
    /// Base class for all objects managed by BaseGame  
    /// </summary>
    public class BaseObject : MarshalByRefObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BaseObject()
        {
        }

        /// <summary>
        /// Constructor that also initialize the BaseGame reference
        /// </summary>
        /// <param name="game"> BaseGame implementation </param>
        public BaseObject(BaseGame game)
        {
            // Objects built this way already hold the game reference, so Initialize need not be
            // called.
            m_Game = game;
        }

        /// <summary>
        /// Initialize the BaseGame reference
        /// </summary>
        /// <param name="game"> BaseGame implementation </param>
        public void Initialize(BaseGame game)
        {
            // Lets an object made with the parameterless constructor be bound to the game later;
            // calling it again replaces the reference.
            m_Game = game;
        }

        /// <summary>
        /// This is called when the GraphicsDevice is reset; you can use that to 
        /// reinitialize data that is specific to the current graphics device. 
        /// </summary>
        public virtual void OnDeviceReset()
        {
        }

        /// BaseGame reference
        protected BaseGame m_Game;
    }
}
