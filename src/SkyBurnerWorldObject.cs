/*
 * Base for drawable game objects that hold a position and reach the SkyBurnerWorld they belong to;
 * the bonus manager, for example, finds the player through it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner 
{
    /// <summary>
    /// Base object that holds a position and a reference to the World
    /// </summary>
    public class SkyBurnerWorldObject : BaseDrawableObject
    {
        public Vector3 Position
        {
            get { return m_vPosition; }
            set { m_vPosition = value; }
        }

        public SkyBurnerWorld World
        {
            get { return m_skyBurnerWorld; }
        }

        public SkyBurnerWorldObject(BaseGame game, SkyBurnerWorld pSkyBurnerWorld)
            : base(game)
        {
            m_skyBurnerWorld = pSkyBurnerWorld;
        }

        protected Vector3 m_vPosition;
        protected SkyBurnerWorld m_skyBurnerWorld;
    }
}
