/*
 * Draws a flat water plane, built once as a grid of triangles and shaded by the WaterCubeMap
 * effect with a cube environment texture. InitWaterMesh must run before Draw, because it fills the
 * vertex buffer, the triangle count and the mesh size that Draw uses. CubeMapTexture should be set
 * so that Draw has an environment map to pass. Each Draw centers the grid on world X zero at the
 * stored level and slides it along Z with the camera, then renders it with every pass of the
 * effect's current technique.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SkyBurner
{
    public class Water : BaseDrawableObject
    {
        /// <summary>
        /// Height of the plane, set only by InitWaterMesh and applied as the Y translation in Draw.
        /// </summary>
        private float m_fLevel = 0.0f;

        private VertexBuffer m_waterVertexBuffer;
        private VertexDeclaration m_waterVertexDecl;

        private TextureCube m_cubeMapTexture;

        /// <summary>
        /// Two triangles per grid cell; Draw uses this count directly because the buffer holds an
        /// unindexed triangle list.
        /// </summary>
        private int m_nTriangleCount;
        /// <summary>
        /// Edge length of the square grid in world units, used by Draw to center the mesh.
        /// </summary>
        private float m_fWaterMeshSize = 0.0f;

        public TextureCube CubeMapTexture
        {
            get { return m_cubeMapTexture; }
            set { m_cubeMapTexture = value; }
        }

        public float Level
        {
            get { return m_fLevel; }
        }

        public Water(BaseGame game)
            : base(game)
        {

            // Matches the VertexPositionNormalTexture layout written by InitWaterMesh; Draw sets
            // it on the device before drawing.
            m_waterVertexDecl = new VertexDeclaration(m_Game.GraphicsDevice, VertexPositionNormalTexture.VertexElements);
            m_customEffect = m_Game.ContentManager.Load<Effect>("Data\\Shaders\\WaterCubeMap");

        }

        /// <summary>
        /// Builds an nPatchSize by nPatchSize grid in the XZ plane at Y 0 and uploads it, while the
        /// level is applied later as a translation. For example, nPatchSize 64 with fScale 100
        /// gives 8192 triangles, 24576 vertices and a 6400-unit square. A value of zero produces no
        /// triangles.
        /// </summary>
        public void InitWaterMesh(GraphicsDevice pGraphicsDevice, int nPatchSize, float fScale, float fLevel)
        {
            // Scratch triple reused for every triangle; vertex structs are value types, so each
            // assignment into pVertexArray stores an independent copy.
            VertexPositionNormalTexture[] vertexData = new VertexPositionNormalTexture[3];

            // Texture coordinates step by one cell's fraction so they span 0 to 1 across the whole
            // grid, for example 1/64 per cell when nPatchSize is 64.
            float TWidth = 1.0f / nPatchSize;
            float THeight = 1.0f / nPatchSize;

            m_nTriangleCount = nPatchSize * nPatchSize * 2;

            m_fWaterMeshSize = nPatchSize * fScale;

            m_fLevel = fLevel;

            int nIndex = 0;
            int nVertexCount = m_nTriangleCount * 3;
            VertexPositionNormalTexture[] pVertexArray = new VertexPositionNormalTexture[nVertexCount];

            for (int i = 0; i < nPatchSize; i++)
            {
                for (int j = 0; j < nPatchSize; j++)
                {
                    // tri 1
                    vertexData[0].Position.X = j * fScale;
                    // The first triangle of cell (i, j) uses corners (j,i), (j,i+1) and (j+1,i+1),
                    // and the second uses (j,i), (j+1,i+1) and (j+1,i), so the two share the
                    // diagonal and wind the same way.
                    vertexData[0].Position.Y = 0;
                    vertexData[0].Position.Z = i * fScale;

                    vertexData[0].TextureCoordinate.X = j * TWidth;
                    vertexData[0].TextureCoordinate.Y = i * THeight;


                    vertexData[1].Position.X = j * fScale;
                    vertexData[1].Position.Y = 0;
                    vertexData[1].Position.Z = (i + 1) * fScale;
                    vertexData[1].TextureCoordinate.X = j * TWidth;
                    vertexData[1].TextureCoordinate.Y = (i + 1) * THeight;

                    vertexData[2].Position.X = (j + 1) * fScale;
                    vertexData[2].Position.Y = 0;
                    vertexData[2].Position.Z = (i + 1) * fScale;
                    vertexData[2].TextureCoordinate.X = (j + 1) * TWidth;
                    vertexData[2].TextureCoordinate.Y = (i + 1) * THeight;

                    // Every normal points straight up because the mesh is flat; the geometry
                    // itself carries no surface variation.
                    vertexData[0].Normal = new Vector3(0.0f, 1.0f, 0.0f);
                    vertexData[1].Normal = new Vector3(0.0f, 1.0f, 0.0f);
                    vertexData[2].Normal = new Vector3(0.0f, 1.0f, 0.0f);

                    pVertexArray[nIndex++] = vertexData[0];
                    pVertexArray[nIndex++] = vertexData[1];
                    pVertexArray[nIndex++] = vertexData[2];

                    // tri 2
                    vertexData[0].Position.X = j * fScale;
                    vertexData[0].Position.Y = 0;
                    vertexData[0].Position.Z = i * fScale;

                    vertexData[0].TextureCoordinate.X = j * TWidth;
                    vertexData[0].TextureCoordinate.Y = i * THeight;

                    vertexData[1].Position.X = (j + 1) * fScale;
                    vertexData[1].Position.Y = 0;
                    vertexData[1].Position.Z = (i + 1) * fScale;
                    vertexData[1].TextureCoordinate.X = (j + 1) * TWidth;
                    vertexData[1].TextureCoordinate.Y = (i + 1) * THeight;

                    vertexData[2].Position.X = (j + 1) * fScale;
                    vertexData[2].Position.Y = 0;
                    vertexData[2].Position.Z = i * fScale;
                    vertexData[2].TextureCoordinate.X = (j + 1) * TWidth;
                    vertexData[2].TextureCoordinate.Y = i * THeight;

                    vertexData[0].Normal = new Vector3(0.0f, 1.0f, 0.0f);
                    vertexData[1].Normal = new Vector3(0.0f, 1.0f, 0.0f);
                    vertexData[2].Normal = new Vector3(0.0f, 1.0f, 0.0f);

                    pVertexArray[nIndex++] = vertexData[0];
                    pVertexArray[nIndex++] = vertexData[1];
                    pVertexArray[nIndex++] = vertexData[2];
                }
            }

            // The byte size is one vertex size times three vertices per triangle, which matches
            // the length of pVertexArray.
            m_waterVertexBuffer = new VertexBuffer(pGraphicsDevice, VertexPositionNormalTexture.SizeInBytes * m_nTriangleCount * 3, ResourceUsage.None, ResourceManagementMode.Automatic);
            m_waterVertexBuffer.SetData(pVertexArray);
        }


        /// <summary>
        /// Keeps no per-frame state; the only motion, following the camera along Z, happens in
        /// Draw.
        /// </summary>
        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {

        }

        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            // Centers the grid on X zero and on the camera's Z at height m_fLevel. With a
            // 6400-unit mesh and camera Z at 1000, the offset is (-3200, level, -2200). The X
            // offset ignores the camera's X.
            Matrix pWorld = Matrix.CreateTranslation(-m_fWaterMeshSize * 0.5f, m_fLevel, -m_fWaterMeshSize * 0.5f + pActiveCamera.Position.Z);

            Matrix pView = Matrix.CreateLookAt(pActiveCamera.Position,
                                               pActiveCamera.LookAt,
                                               pActiveCamera.Up);

            // View and projection are rebuilt from the camera's fields on every call rather than
            // cached, so camera changes take effect in the same frame.
            Matrix pProjection = Matrix.CreatePerspectiveFieldOfView(
                                                              pActiveCamera.FOV,
                                                              pActiveCamera.AspectRatio,
                                                              pActiveCamera.NearPlane,
                                                              pActiveCamera.FarPlane);

            // Set the vertex declaration
            m_Game.GraphicsDevice.VertexDeclaration = m_waterVertexDecl;

            // Culling is off so the plane is drawn from whichever side it is seen; blending is off
            // so the water writes opaque color.
            m_Game.GraphicsDevice.RenderState.CullMode = CullMode.None;
            m_Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;

            // These parameter names must match those declared in the WaterCubeMap effect, and
            // CubeMapTexture must be set before this call for an environment map to be bound.
            m_customEffect.Parameters["World"].SetValue(pWorld);
            m_customEffect.Parameters["View"].SetValue(pView);
            m_customEffect.Parameters["Projection"].SetValue(pProjection);
            m_customEffect.Parameters["CameraPosition"].SetValue(pActiveCamera.Position);
            m_customEffect.Parameters["EnvironmentMap"].SetValue(m_cubeMapTexture);

            m_customEffect.Begin();
            foreach (EffectPass pCurrentPass in m_customEffect.CurrentTechnique.Passes)
            {
                pCurrentPass.Begin();
                // The stream source is set inside each pass with the vertex stride, and the whole
                // buffer is drawn from vertex 0 as one triangle list.
                m_Game.GraphicsDevice.Vertices[0].SetSource(m_waterVertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
                m_Game.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, m_nTriangleCount);
                pCurrentPass.End();
            }

            m_customEffect.End();
        }

    }
}
