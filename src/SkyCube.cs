using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SkyBurner
{
    /// <summary>
    /// The SkyCube is a special cube which wraps nearly around the whole world.  It
    /// has a global cubemap which is different from any other texture.  The cubemap
    /// will be specified in its constructor before it is rendered.  Its place and 
    /// mModel on the world will also be set in the constructor.
    /// </summary>
    public class SkyCube : BaseDrawableObject
    {
        private float m_fScale;
        private MOODModel m_skyCubeModel;
        private TextureCube m_skyCubeTexture;

        public TextureCube Texture
        {
            get { return m_skyCubeTexture;  }
        }

        public SkyCube(BaseGame game, string pModel, string pTextureCube, string pShader, float fScale)
            : base(game)
        {
            m_fScale = fScale;
            m_skyCubeModel = new MOODModel(game, pModel);
            m_customEffect = game.ContentManager.Load<Effect>(pShader);
            m_skyCubeTexture = game.ContentManager.Load<TextureCube>(pTextureCube);
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            base.Update(gameTime, pActiveCamera);
        }

        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            // Note that the cube is 1x1x1 in size
            m_Game.GraphicsDevice.RenderState.CullMode = CullMode.None;
            // With the depth buffer off the sky writes no depth, so everything drawn afterwards
            // appears in front of it.
            m_Game.GraphicsDevice.RenderState.DepthBufferEnable = false;
            m_Game.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            m_Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;

            // The cube is centred on the camera, so moving the camera never gets closer to the
            // sky.
            m_mxWorld = Matrix.CreateTranslation(pActiveCamera.Position);
            m_mxView = Matrix.CreateLookAt(pActiveCamera.Position, pActiveCamera.LookAt, pActiveCamera.Up);
            // The near and far planes here belong to the sky only; the far plane of 2 * scale
            // keeps the scaled cube inside the view frustum.
            m_mxProjection = Matrix.CreatePerspectiveFieldOfView(pActiveCamera.FOV, pActiveCamera.AspectRatio, 1.0f, 2.0f * m_fScale);

            m_customEffect.Parameters["World"].SetValue(m_mxWorld);
            m_customEffect.Parameters["View"].SetValue(m_mxView);
            m_customEffect.Parameters["Projection"].SetValue(m_mxProjection);
            // The shader needs parameters named World, View, Projection, Scale and SkyCubeTexture;
            // a missing name gives a null parameter and this call throws.
            m_customEffect.Parameters["Scale"].SetValue(m_fScale);
            m_customEffect.Parameters["SkyCubeTexture"].SetValue(m_skyCubeTexture);

            foreach (MOODGroup m in m_skyCubeModel.Groups)
            {
                if (m.TriangleCount > 0)
                {
                    m_Game.GraphicsDevice.VertexDeclaration = m.VertexDecl;
                    m_customEffect.Begin();

                    foreach (EffectPass p in m_customEffect.CurrentTechnique.Passes)
                    {
                        p.Begin();

                        // The stride assumes the model's vertices are VertexPositionNormalTexture.
                        m_Game.GraphicsDevice.Vertices[0].SetSource(m.VertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
                        m_Game.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, m.TriangleCount);

                        p.End();
                    }

                    m_customEffect.End();
                }
            }

            // Restore the render states changed above, otherwise the objects and
            // effects rendered afterwards are drawn incorrectly.
            m_Game.GraphicsDevice.RenderState.DepthBufferEnable = true;
            m_Game.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            m_Game.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            m_Game.GraphicsDevice.RenderState.AlphaBlendEnable = true;

            base.Draw(gameTime, pActiveCamera);
        }
    }
}
