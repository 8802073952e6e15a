/*
 * Runs enemy attack waves one at a time. Each wave is built by reflection from a class name and
 * queued in the order it was added. Each Update either drives the current wave or, once it has
 * died, clears it, and the next Update takes the following wave from the front of the queue. A
 * dequeued wave is started at the player's current position. NoMoreEnemy starts true, turns false
 * whenever a wave is added, and becomes true again only in an Update that finds no active wave and
 * an empty queue.
 */
using System;
using System.Collections.ObjectModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Xml;
using System.Runtime.Remoting;

namespace SkyBurner.AI
{
    public class SkyBurnerEnemyAIManager : SkyBurnerWorldObject
    {
        /// <summary>
        /// The wave being updated and drawn. It is null before the first Update dequeues a wave,
        /// for one Update after a wave dies, and once the queue is exhausted.
        /// </summary>
        protected EnemyAIHandlerBase m_activeEnemyAIHandler;
        /// <summary>
        /// Waves waiting to run, in the order they were added. Index 0 is always the next one
        /// taken.
        /// </summary>
        protected Collection<EnemyAIHandlerBase> m_enemyAIHandlersList = new Collection<EnemyAIHandlerBase>();
        /// <summary>
        /// Snapshot of the timing values from the first Update call. It is null until then and is
        /// never replaced afterwards.
        /// </summary>
        protected GameTime m_startGameTime = null;
        /// <summary>
        /// Gates only the wave's own Update. The death check and Draw still run when this is false.
        /// </summary>
        protected bool m_bActive;
        protected bool m_bNoMoreEnemy;

        public EnemyAIHandlerBase ActiveEnemyAIHandler
        {
            get { return m_activeEnemyAIHandler; }
        }
        public bool Active
        {
            get { return m_bActive; }
            set { m_bActive = value; }
        }

        public bool NoMoreEnemy
        {
            get { return m_bNoMoreEnemy; }
        }

        public SkyBurnerEnemyAIManager(BaseGame pGame, SkyBurnerWorld pSkyBurnerWorld) : 
            base(pGame, pSkyBurnerWorld)
        {
            m_activeEnemyAIHandler = null;
            // Starts true, so a manager given no waves reports no enemies from its first frame.
            m_bNoMoreEnemy = true;
        }

        /// <summary>
        /// The handler type is resolved with a null assembly name, so it is looked up in the
        /// executing assembly. It must be a full type name with a parameterless constructor, and
        /// the cast throws if the type does not derive from EnemyAIHandlerBase. The unit class name
        /// is passed through to Initialize unchanged.
        /// </summary>
        public void AddEnemyAttackWave(BaseGame pGame, string pClassHandler, string pUnitHandlerClass, XmlNode pConfigNode)
        {
            ObjectHandle obj = Activator.CreateInstance(null, pClassHandler);
            EnemyAIHandlerBase newEnemyAiHandler = (EnemyAIHandlerBase)obj.Unwrap();
            m_Game.Console.Print("Initializing EnemyUnit: " + pClassHandler);
            m_Game.Console.Print("             EnemyUnitClass: " + pUnitHandlerClass);
            
            newEnemyAiHandler.Initialize(pGame, pUnitHandlerClass, m_skyBurnerWorld, pConfigNode);

            m_enemyAIHandlersList.Add(newEnemyAiHandler);
            // Adding a wave clears the flag even if the queue had already drained and set it.
            m_bNoMoreEnemy = false;
        }

        public void Update(GameTime gameTime, StarFighter pPlayerStarFighter, SkyBurnerWorld pWorld)
        {
            // Copies the timing values, so the stored start time does not change with later
            // frames.
            if (m_startGameTime == null)
            {
                m_startGameTime = new GameTime(gameTime.TotalRealTime, gameTime.ElapsedRealTime, gameTime.TotalGameTime, gameTime.ElapsedGameTime);
            }

            // When a wave is active, this call only updates it and checks its death. Dequeuing
            // waits for the next call, so consecutive waves are always one Update apart.
            if (m_activeEnemyAIHandler != null )
            {
                if (m_bActive)
                {
                    m_activeEnemyAIHandler.Update(gameTime, pPlayerStarFighter, pWorld);
                }
                if (!m_activeEnemyAIHandler.IsAlive())
                {
                    m_activeEnemyAIHandler = null;
                }
            }
            else if (m_enemyAIHandlersList.Count > 0)
            {
                // Takes the front wave and removes it from the queue before starting it. Start
                // gets the player position at this moment, and the wave's first Update happens on
                // the next call.
                m_activeEnemyAIHandler = m_enemyAIHandlersList[0];
                m_enemyAIHandlersList.RemoveAt(0);
                m_activeEnemyAIHandler.Start(pPlayerStarFighter.Position);
            }
            else
                m_bNoMoreEnemy = true;
        }

        /// <summary>
        /// Only the active wave is drawn. Queued waves are not drawn.
        /// </summary>
        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            if (m_activeEnemyAIHandler != null)
            {
                m_activeEnemyAIHandler.Draw(gameTime, pActiveCamera);
            }
        }
    }
}
