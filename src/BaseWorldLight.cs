/*
 * Holds a light's world position and direction, both set once by the constructor; only the
 * position is exposed, through the read-only Position property.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace SkyBurner
{
    public class BaseWorldLight
    {
        protected Vector3 m_vLightPosition;
        protected Vector3 m_vLightDirection;
        protected Color m_lightColor;

        public Vector3 Position { get { return m_vLightPosition; } }

        public BaseWorldLight(Vector3 pPosition, Vector3 pDirection)
        {
            m_vLightPosition = pPosition;
            m_vLightDirection = pDirection;
        }
    }
}
