using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
    /// <summary>
    /// Base of the shaders listed in Shaders.xml: ShadersManager creates each one by its class
    /// name, names it and loads its effect; GetShader finds it by ShaderName.
    /// </summary>
    public abstract class CustomShader : BaseObject
    {
        protected Effect m_effect;
        protected string m_shaderName;

        public string ShaderName
        {
            get { return m_shaderName; }
            set { m_shaderName = value; }
        }

        public CustomShader()
        {
        }

        /// <summary>
        /// Binds the game and loads the effect file through the content manager.
        /// </summary>
        public virtual void Load(BaseGame game, string pEffectFile)
        {
            Initialize(game);
            m_effect = m_Game.ContentManager.Load<Effect>(pEffectFile);
        }
    }

    /// <summary>
    /// Draws a MOODModel lit by a point light, with each group's material colours and texture.
    /// </summary>
    public class MOODBlinnPhongShader : CustomShader
    {
        public MOODBlinnPhongShader()
        {
        }

        /// <summary>
        /// The model's World, View and Projection matrices must be set before the call.
        /// </summary>
        public void Draw(GameTime gameTime, Camera pActiveCamera, Vector3 vCameraPosition, Vector3 vLightPosition, MOODModel pModel)
        {
            m_effect.Parameters["World"].SetValue(pModel.WorldMatrix);
            m_effect.Parameters["View"].SetValue(pModel.ViewMatrix);
            m_effect.Parameters["Projection"].SetValue(pModel.ProjectionMatrix);
            m_effect.Parameters["CameraPosition"].SetValue(vCameraPosition);
            m_effect.Parameters["LightPosition"].SetValue(vLightPosition);

            foreach (MOODGroup g in pModel.Groups)
            {
                if (g.TriangleCount > 0)
                {
                    // A negative material index keeps the colours of the previous group, as
                    // MOODModel.Draw does.
                    if (g.MaterialIndex >= 0)
                    {
                        MOODMaterial m = pModel.Materials[g.MaterialIndex];
                        m_effect.Parameters["MaterialAmbient"].SetValue(m.Ambient);
                        m_effect.Parameters["MaterialDiffuse"].SetValue(m.Diffuse);
                        m_effect.Parameters["MaterialSpecular"].SetValue(m.Specular);
                        m_effect.Parameters["MaterialEmissive"].SetValue(m.Emissive);
                        m_effect.Parameters["MaterialTexture"].SetValue(m.Texture);
                    }

                    m_Game.GraphicsDevice.VertexDeclaration = g.VertexDecl;

                    m_effect.Begin();
                    foreach (EffectPass pass in m_effect.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        m_Game.GraphicsDevice.Vertices[0].SetSource(g.VertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
                        m_Game.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, g.TriangleCount);
                        pass.End();
                    }
                    m_effect.End();
                }
            }
        }
    }

    /// <summary>
    /// Particle shader; the particle emitters keep a reference to it and draw through the point
    /// sprite shader.
    /// </summary>
    public class MOODParticleShader : CustomShader
    {
        public MOODParticleShader()
        {
        }
    }

    /// <summary>
    /// Draws one textured, coloured point sprite: a particle of an emitter, or a bullet.
    /// </summary>
    public class PointSpriteShader : CustomShader
    {
        private VertexDeclaration m_pointVertexDecl;
        private VertexPositionNormalTexture[] m_pointVertex = new VertexPositionNormalTexture[1];

        public PointSpriteShader()
        {
        }

        public override void Load(BaseGame game, string pEffectFile)
        {
            base.Load(game, pEffectFile);
            m_pointVertexDecl = new VertexDeclaration(m_Game.GraphicsDevice, VertexPositionNormalTexture.VertexElements);
        }

        /// <summary>
        /// Draws the particle with the emitter's texture, its alpha scaled by its AlphaFactor.
        /// </summary>
        public void Draw(GameTime gameTime, Camera pActiveCamera, ParticleEmitterBase pParticleEmitter, Particle pParticle)
        {
            Vector4 vColor = pParticle.Color;
            vColor.W *= pParticle.AlphaFactor;

            Draw(gameTime, pActiveCamera, pParticleEmitter.ParticleTexture, pParticle.Position, pParticle.Size, vColor);
        }

        public void Draw(GameTime gameTime, Camera pActiveCamera, Texture2D pTexture, Vector3 vPosition, float fSize, Vector4 vColor)
        {
            m_pointVertex[0].Position = vPosition;

            m_effect.Parameters["World"].SetValue(Matrix.Identity);
            m_effect.Parameters["View"].SetValue(Matrix.CreateLookAt(pActiveCamera.Position, pActiveCamera.LookAt, pActiveCamera.Up));
            m_effect.Parameters["Projection"].SetValue(Matrix.CreatePerspectiveFieldOfView(pActiveCamera.FOV, pActiveCamera.AspectRatio, pActiveCamera.NearPlane, pActiveCamera.FarPlane));
            m_effect.Parameters["SpriteTexture"].SetValue(pTexture);
            m_effect.Parameters["PointSize"].SetValue(fSize);
            m_effect.Parameters["SpriteColor"].SetValue(vColor);

            m_Game.GraphicsDevice.VertexDeclaration = m_pointVertexDecl;

            m_effect.Begin();
            foreach (EffectPass pass in m_effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                m_Game.GraphicsDevice.DrawUserPrimitives(PrimitiveType.PointList, m_pointVertex, 0, 1);
                pass.End();
            }
            m_effect.End();
        }
    }
}
