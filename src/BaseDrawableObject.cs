using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner 
{
    /// <summary>
    /// BaseObject that can be updated and drawed; additional features to render Models:
    /// Effect reference, WorldViewProjection matrixes, LightParameters
    /// </summary>
    public class BaseDrawableObject : BaseObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BaseDrawableObject()
        {
        }

        /// <summary>
        /// Constructor that also initialize the BaseGame reference
        /// </summary>
        /// <param name="game"> BaseGame implementation </param>
        public BaseDrawableObject(BaseGame game)
            : base(game)
        {
        }

        /// <summary>
        /// Called when the DrawableObject must be updated
        /// </summary>
        public virtual void Update(GameTime gameTime, Camera pActiveCamera)
        {
        }

        /// <summary>
        /// Called when the DrawableObject must be drawn
        /// </summary>
        public virtual void Draw(GameTime gameTime, Camera pActiveCamera)
        {
        }

        /// <summary>
        /// The world, view and projection matrices are stored as given and are not derived from
        /// each other here; the owner sets them before drawing.
        /// </summary>
        public Matrix WorldMatrix
        {
            get { return m_mxWorld; }
            set { m_mxWorld = value; }
        }

        public Matrix ViewMatrix
        {
            get { return m_mxView; }
            set { m_mxView = value; }
        }

        public Matrix ProjectionMatrix
        {
            get { return m_mxProjection; }
            set { m_mxProjection = value; }
        }

        /// <summary>
        /// The light values are only stored here; using them in a shader is up to the deriving
        /// class.
        /// </summary>
        public Vector3 LightDirection
        {
            get { return m_vLightDirection; }
            set { m_vLightDirection = value; }
        }

        public Vector4 LightAmbient
        {
            get { return m_vLightAmbient; }
            set { m_vLightAmbient = value; }
        }

        public Vector4 LightDiffuse
        {
            get { return m_vLightDiffuse; }
            set { m_vLightDiffuse = value; }
        }

        public Vector4 LightSpecular
        {
            get { return m_vLightSpecular; }
            set { m_vLightSpecular = value; }
        }

        protected Matrix m_mxWorld;
        protected Matrix m_mxView;
        protected Matrix m_mxProjection;
        protected Vector3 m_vLightDirection;
        protected Vector4 m_vLightAmbient;
        protected Vector4 m_vLightDiffuse;
        protected Vector4 m_vLightSpecular;
        /// <summary>
        /// Optional effect for deriving classes; it is never assigned here, so it stays null unless
        /// a subclass sets it.
        /// </summary>
        protected Effect m_customEffect;
    }
}
