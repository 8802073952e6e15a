/*
 * Builds ground that seems endless along Z by keeping a square grid of terrain patches around the
 * camera and moving the row furthest behind it to the front. The base class sizes the grid in
 * Initialize, which must run before a subclass's Load fills the cells. Its Update shifts whole
 * rows between grid indices so that row index keeps growing with Z. One subclass cuts a byte
 * heightmap into patches with their own vertex buffers and draws them through one effect. The
 * other places model patches at cells named in XML, with empty placeholders elsewhere.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace SkyBurner
{
    /// <summary>
    /// Base grid cell: holds the world matrix that places the cell and draws nothing, so
    /// ModelsTerrain also uses it as an empty placeholder.
    /// </summary>
    public class TerrainPatchBase : BaseObject
    {
        protected Matrix m_mxWorld;
        public Matrix World
        {
            get { return m_mxWorld; }
            set { m_mxWorld = value; }
        }

        public TerrainPatchBase(BaseGame pGame)
            :base(pGame)
        {
        }

        public virtual void Draw(GameTime gameTime, GraphicsDevice pGraphicsDevice, Camera pActiveCamera)
        {
        }
    }
    // ------------------------------------------------------
    public class InfiniteTerrainBase : BaseDrawableObject
    {
        /// <summary>
        /// Sizes are in heightmap samples and scales turn samples into world units; the half sizes
        /// and patch sizes below are world units derived once in Initialize.
        /// </summary>
        protected int m_nTerrainSize;
        protected int m_nTerrainPatchCount;
        protected float m_fTerrainScaleX;
        protected float m_fTerrainScaleY;
        protected float m_fTerrainScaleZ;
        protected float m_fHalfTerrainSizeX;
        protected float m_fHalfTerrainSizeZ;
        protected float m_fTerrainPatchSizeX;
        protected float m_fTerrainPatchSizeZ;

        protected float m_fTranslateY;

        /// <summary>
        /// Indexed [column, row]: the first index follows X and the second Z, and Update keeps
        /// higher row indices at higher Z.
        /// </summary>
        protected TerrainPatchBase[,] m_terrainPatches;

        public InfiniteTerrainBase()
            :base()
        {
        }

        /// <summary>
        /// Example: size 256, 8 patches per side and X scale 4 give 32 samples per patch side, a
        /// patch 128 units wide and a half terrain width of 512. The patch side uses integer
        /// division, so 250 samples over 8 patches gives 31.
        /// </summary>
        public void Initialize(BaseGame game, float fTerrainScaleX, float fTerrainScaleY, float fTerrainScaleZ,
                               int nTerrainSize, int nTerrainPatchCount, float fTranslateY)                              
        {
            this.Initialize(game);
            m_nTerrainSize = nTerrainSize;
            m_nTerrainPatchCount = nTerrainPatchCount;

            m_fTranslateY = fTranslateY;

            m_fTerrainScaleX = fTerrainScaleX;
            m_fTerrainScaleY = fTerrainScaleY;
            m_fTerrainScaleZ = fTerrainScaleZ;

            m_fHalfTerrainSizeX = m_nTerrainSize * m_fTerrainScaleX * 0.5f;
            m_fHalfTerrainSizeZ = m_nTerrainSize * m_fTerrainScaleZ * 0.5f;

            int nTerrainPatchSide = m_nTerrainSize / m_nTerrainPatchCount;

            m_fTerrainPatchSizeX = nTerrainPatchSide * m_fTerrainScaleX;
            m_fTerrainPatchSizeZ = nTerrainPatchSide * m_fTerrainScaleZ;

            m_terrainPatches = new TerrainPatchBase[m_nTerrainPatchCount, m_nTerrainPatchCount];

        }

        /// <summary>
        /// Subclasses create a patch for every cell here from their own XML node; the base leaves
        /// every cell null.
        /// </summary>
        public virtual void Load(XmlNode pXmlTerrainCustomNode)
        {
        }

        /// <summary>
        /// Only Z is recycled; X positions never change. The direction is chosen from the sign of
        /// the camera's view Z, not from its movement, and at most one row moves per call.
        /// </summary>
        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            Vector3 vPos = pActiveCamera.Position;
            Vector3 vView = pActiveCamera.View;

            // Looking toward +Z: the test reads the Z of the last row from column 0, since every
            // patch in a row shares one Z.
            if (pActiveCamera.View.Z > 0.0f)
            {
                float fd = m_terrainPatches[0, m_nTerrainPatchCount - 1].World.M43 -                                 pActiveCamera.Position.Z;

                // With 8 rows of depth 128 (half depth 512), row origins run from Z -512 to 384.
                // Once the camera passes Z -128, 384 minus its Z drops below 512 and row 0 is
                // recycled.
                if (fd < (m_fHalfTerrainSizeZ))
                {
                    for (int x = 0; x < m_nTerrainPatchCount; x++)
                    {
                        // Each column is rotated by one: row 0 is saved, the others move down one
                        // index, and the saved patch takes the last index.
                        TerrainPatchBase temp = m_terrainPatches[x, 0];

                        for (int fz = 0; fz < m_nTerrainPatchCount - 1; fz++)
                        {
                            m_terrainPatches[x, fz] = m_terrainPatches[x, fz + 1];
                        }

                        Matrix mxOld = m_terrainPatches[x, m_nTerrainPatchCount - 1].World;

                        m_terrainPatches[x, m_nTerrainPatchCount - 1] = temp;

                        // The recycled patch goes one patch depth past the old last row, keeping
                        // its column's X; in the example it moves from Z -512 to 512.
                        m_terrainPatches[x, m_nTerrainPatchCount - 1].
                            World = Matrix.CreateTranslation(mxOld.M41,
                                                             m_fTranslateY,
                                                             mxOld.M43 + m_fTerrainPatchSizeZ);
                    }
                }

            }
            else
            {
                // Looking toward -Z or sideways: the distance is measured to the point one patch
                // depth before the first row and taken as an absolute value, unlike the forward
                // test.
                float fd = Math.Abs(m_terrainPatches[0, 0].World.M43 -
                                     m_fTerrainPatchSizeZ -
                                     pActiveCamera.Position.Z);

                if (fd < (m_fHalfTerrainSizeZ))
                {
                    for (int x = 0; x < m_nTerrainPatchCount; x++)
                    {
                        // Mirror rotation: the last row is saved, the others move up one index,
                        // and the saved patch becomes row 0 one patch depth before the old first
                        // row.
                        TerrainPatchBase temp = m_terrainPatches[x, m_nTerrainPatchCount - 1];

                        for (int fz = m_nTerrainPatchCount - 1; fz > 0; fz--)
                        {
                            m_terrainPatches[x, fz] = m_terrainPatches[x, fz - 1];
                        }

                        Matrix mxOld = m_terrainPatches[x, 0].World;

                        m_terrainPatches[x, 0] = temp;

                        m_terrainPatches[x, 0].
                            World = Matrix.CreateTranslation(mxOld.M41,
                                                             m_fTranslateY,
                                                             mxOld.M43 - m_fTerrainPatchSizeZ);
                    }
                }

            }


            base.Update(gameTime, pActiveCamera);
        }

        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
        }
    }

    // USE HEIGHTMAP
    public class HeightmapTerrain : InfiniteTerrainBase
    {
        Texture2D m_Texture;
        Texture2D m_DetailTexture;

        VertexDeclaration m_terrainVertexDecl;

        public HeightmapTerrain()
            :base()
        {
        }

        /// <summary>
        /// Reads the texture, detail texture, effect, heightmap and TextureRepeat entries from the
        /// level's XML, builds the height grid in memory, then creates and places one patch per
        /// cell. A missing element makes SelectSingleNode return null, and the method then throws.
        /// </summary>
        public override void Load(XmlNode pXmlTerrainCustomNode)
        {
            // GET DATA FROM CUSTOM XML
            m_Texture = m_Game.ContentManager.Load<Texture2D>(pXmlTerrainCustomNode.SelectSingleNode("Texture").InnerText);
            m_DetailTexture = m_Game.ContentManager.Load<Texture2D>(pXmlTerrainCustomNode.SelectSingleNode("TextureDetail").InnerText);

            this.m_customEffect = m_Game.ContentManager.Load<Effect>(pXmlTerrainCustomNode.SelectSingleNode("Shader").InnerText);

            string strHeightmap = pXmlTerrainCustomNode.SelectSingleNode("Heightmap").InnerText;
            string strTextureRepeat = pXmlTerrainCustomNode.SelectSingleNode("TextureRepeat").InnerText;

            // TextureRepeat holds two numbers split by one space, such as "8 8"; invariant culture
            // makes a dot the decimal separator whatever the system locale.
            string[] strTokens = strTextureRepeat.Split(' ');

	        float fTextureRepeatX = Convert.ToSingle(strTokens[0], CultureInfo.InvariantCulture);
            float fTextureRepeatZ = Convert.ToSingle(strTokens[1], CultureInfo.InvariantCulture);

            FileStream f = new FileStream(strHeightmap, FileMode.Open);

            BinaryReader binReader = new BinaryReader(f);

            // Texture step per sample: a repeat of 8 over 256 samples gives 0.03125.
            float fTextureStepX = fTextureRepeatX / m_nTerrainSize;
            float fTextureStepZ = fTextureRepeatZ / m_nTerrainSize;

            float[,] heightmap = new float[m_nTerrainSize, m_nTerrainSize];

            // One byte per sample, row after row with X varying fastest; a file shorter than size
            // × size bytes makes ReadByte throw EndOfStreamException. Byte 200 with Y scale 0.5
            // gives height 100.
            for (int z = 0; z < m_nTerrainSize; z++)
            {
                for (int x = 0; x < m_nTerrainSize; x++)
                {
                    heightmap[x, z] = binReader.ReadByte() * m_fTerrainScaleY;
                }
            }

            // Closing the reader also closes the FileStream under it.
            binReader.Close();

            int nTerrainPatchSide = m_nTerrainSize / m_nTerrainPatchCount;

            m_terrainVertexDecl = new VertexDeclaration(m_Game.GraphicsDevice, VertexPositionNormalTexture.VertexElements);

            for (int cj = 0; cj < m_nTerrainPatchCount; cj++)
            {
                for (int ci = 0; ci < m_nTerrainPatchCount; ci++)
                {

                    m_terrainPatches[ci, cj] = new HeightmapTerrainPatch(m_Game);

                    // Placement centred on the origin: with 8 patches 128 wide, column 0 sits at X
                    // -512, column 4 at 0 and column 7 at 384. Patch vertices run from the origin
                    // toward +X and +Z. The integer halving puts odd counts half a patch off
                    // centre.
                    m_terrainPatches[ci, cj].World = Matrix.CreateTranslation(-(m_nTerrainPatchCount / 2 - ci) *
                                                                                m_fTerrainPatchSizeX, m_fTranslateY,
                                                                              -(m_nTerrainPatchCount / 2 - cj) *
                                                                                m_fTerrainPatchSizeZ);


                    ((HeightmapTerrainPatch)m_terrainPatches[ci, cj]).Initialize(m_Game.GraphicsDevice, heightmap,
                                                                         m_nTerrainSize, nTerrainPatchSide,
                                                                         ci * nTerrainPatchSide,
                                                                         cj * nTerrainPatchSide, 
                                                                         m_fTerrainScaleX, m_fTerrainScaleY, m_fTerrainScaleZ, 
                                                                         fTextureStepX, fTextureStepZ);
                }
            }

        }

        /// <summary>
        /// Camera matrices are rebuilt every frame. Vertex declaration and render states are set
        /// here because a patch's Draw only binds its buffer and issues the draw call.
        /// </summary>
        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            Matrix view = Matrix.CreateLookAt(pActiveCamera.Position, pActiveCamera.LookAt, pActiveCamera.Up);
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(pActiveCamera.FOV,
                                       pActiveCamera.AspectRatio, pActiveCamera.NearPlane,
                                       pActiveCamera.FarPlane);

            m_Game.GraphicsDevice.VertexDeclaration = m_terrainVertexDecl;


            m_Game.GraphicsDevice.RenderState.CullMode = CullMode.None;

            
            m_Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;

            m_Game.GraphicsDevice.RenderState.DepthBufferEnable = true;
            m_Game.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;

            m_customEffect.Parameters["View"].SetValue(view);
            m_customEffect.Parameters["Projection"].SetValue(projection);

            m_customEffect.Parameters["TerrainTexture"].SetValue(m_Texture);
            m_customEffect.Parameters["DetailTexture"].SetValue(m_DetailTexture);

            m_customEffect.Parameters["DetailTextureCoordScale"].SetValue(16.0f);

            m_customEffect.Parameters["LightDirection"].SetValue(-m_vLightDirection);
            m_customEffect.Parameters["LightAmbient"].SetValue(m_vLightAmbient);
            m_customEffect.Parameters["LightDiffuse"].SetValue(m_vLightDiffuse);

            m_customEffect.Begin();

            foreach (EffectPass pass in m_customEffect.CurrentTechnique.Passes)
            {
                for (int cj = 0; cj < m_nTerrainPatchCount; cj++)
                {
                    for (int ci = 0; ci < m_nTerrainPatchCount; ci++)
                    {
                        // Cells stay null until Load fills them, so drawing before Load draws
                        // nothing.
                        if (m_terrainPatches[ci, cj] != null)
                        {
                            // Per-patch matrices are set before pass.Begin so each patch is drawn
                            // with its own World and InvWorld.
                            m_customEffect.Parameters["World"].SetValue(m_terrainPatches[ci, cj].World);
                            m_customEffect.Parameters["InvWorld"].SetValue(Matrix.Invert(m_terrainPatches[ci, cj].World));

                            pass.Begin();

                            m_terrainPatches[ci, cj].Draw(gameTime, m_Game.GraphicsDevice, pActiveCamera);

                            pass.End();
                        }

                    }
                }
            }

            m_customEffect.End();
        }
        // ------------------------------------------------------
        // HEIGHMAP TERRAIN PATCH
        // ------------------------------------------------------
        class HeightmapTerrainPatch : TerrainPatchBase
        {
            /// <summary>
            /// Samples per patch side; the buffer holds two triangles per cell, three vertices
            /// each, with no index buffer.
            /// </summary>
            int m_nPatchSize;
            VertexBuffer m_patchVertexBuffer;
            int m_nPatchTriangleCount;

            public HeightmapTerrainPatch(BaseGame pGame)
                :base(pGame)
            {
            }

            /// <summary>
            /// Returns the face normal of the triangle from sample (x, z) to its +Z and +X
            /// neighbours, using heights already scaled. Its components are (-Zscale·dHx,
            /// Xscale·Zscale, -Xscale·dHz), where dHx and dHz are the rises toward +X and +Z, so Y
            /// is positive and flat ground gives (0, 1, 0). Samples on or past the last row or
            /// column get the straight-up normal.
            /// </summary>
            Vector3 CalculateNormal(int x, int z, int nPatchSize, float fTerrainScaleX, float fTerrainScaleY, float fTerrainScaleZ, float[,] pHeightmap)
            {
                Vector3 vTriNormal;

                if (x < (nPatchSize - 1) && z < (nPatchSize - 1))
                {
                    Vector3 v1 = new Vector3(x * fTerrainScaleX, pHeightmap[x, z], z * fTerrainScaleZ);
                    Vector3 v2 = new Vector3(x * fTerrainScaleX, pHeightmap[x, z + 1], (z + 1) * fTerrainScaleZ);
                    Vector3 v3 = new Vector3((x + 1) * fTerrainScaleX, pHeightmap[x + 1, z], z * fTerrainScaleZ);

                    vTriNormal = Vector3.Cross(v2 - v1, v3 - v1);
                    vTriNormal.Normalize();
                }
                else
                {
                    vTriNormal.X = 0.0f;
                    vTriNormal.Y = 1.0f;
                    vTriNormal.Z = 0.0f;
                }

                return vTriNormal;
            }

            /// <summary>
            /// Builds a non-indexed triangle list for one patch, two triangles per cell, reading
            /// heights from the shared map starting at the given base offsets. Past its last row or
            /// column the map wraps to its first, where the recycled rows meet.
            /// </summary>
            public void Initialize(GraphicsDevice pGraphicsDevice,
                                   float[,] pHeightmap, int nTerrainSize, int nPatchSize, int nBaseX, int nBaseZ, float fTerrainScaleX, float fTerrainScaleY, float fTerrainScaleZ, float fTextureStepX, float fTextureStepZ)
            {

                Vector3 vVec1 = new Vector3(0, 0, 0);
                Vector3 vVec2 = new Vector3(0, 0, 0);

                VertexPositionNormalTexture[] vTriangleTex = new VertexPositionNormalTexture[3];

                m_nPatchSize = nPatchSize;
                // Example: 32 samples per side give 2048 triangles and 6144 vertices.
                m_nPatchTriangleCount = m_nPatchSize * m_nPatchSize * 2;

                int vi = 0;

                VertexPositionNormalTexture[] vArray = new VertexPositionNormalTexture[m_nPatchTriangleCount * 3];


                // FIRST triangle "white triangle one"  
                for (int z = 0; z < m_nPatchSize; z++)
                {
                    for (int x = 0; x < m_nPatchSize; x++)
                    {

                        vTriangleTex[0].Position.X = x * fTerrainScaleX;
                        // Heights are read at the patch's offset in the shared map, so
                        // neighbouring patches read the same samples along their common edge.
                        vTriangleTex[0].Position.Y = pHeightmap[x + nBaseX, z + nBaseZ];
                        vTriangleTex[0].Position.Z = z * fTerrainScaleZ;

                        vTriangleTex[0].TextureCoordinate.X = x * fTextureStepX;
                        vTriangleTex[0].TextureCoordinate.Y = z * fTextureStepZ;


                        vTriangleTex[1].Position.X = x * fTerrainScaleX;
                        // Only the +1 neighbour indices take the modulo; the cell's own corner
                        // index always lies inside the map.
                        vTriangleTex[1].Position.Y = pHeightmap[x + nBaseX, (z + nBaseZ + 1) % nTerrainSize];
                        vTriangleTex[1].Position.Z = (z + 1) * fTerrainScaleZ;

                        vTriangleTex[1].TextureCoordinate.X = x * fTextureStepX;
                        vTriangleTex[1].TextureCoordinate.Y = (z + 1) * fTextureStepZ;

                        vTriangleTex[2].Position.X = (x + 1) * fTerrainScaleX;
                        vTriangleTex[2].Position.Y = pHeightmap[(x + nBaseX + 1) % nTerrainSize, (z + nBaseZ + 1) % nTerrainSize];
                        vTriangleTex[2].Position.Z = (z + 1) * fTerrainScaleZ;

                        vTriangleTex[2].TextureCoordinate.X = (x + 1) * fTextureStepX;
                        vTriangleTex[2].TextureCoordinate.Y = (z + 1) * fTextureStepZ;

                        // Each vertex takes the face normal computed at its own sample, so a
                        // sample shared by several triangles gets one normal. These indices are
                        // not wrapped, so the far edge of the map falls back to the upward normal.
                        vTriangleTex[0].Normal =
                            CalculateNormal(x + nBaseX, z + nBaseZ, nTerrainSize, fTerrainScaleX, fTerrainScaleY, fTerrainScaleZ, pHeightmap);
                        vTriangleTex[1].Normal =
                            CalculateNormal(x + nBaseX, z + nBaseZ + 1, nTerrainSize, fTerrainScaleX, fTerrainScaleY, fTerrainScaleZ, pHeightmap);
                        vTriangleTex[2].Normal =
                            CalculateNormal(x + nBaseX + 1, z + nBaseZ + 1, nTerrainSize, fTerrainScaleX, fTerrainScaleY, fTerrainScaleZ, pHeightmap);

                        vArray[vi++] = vTriangleTex[0];
                        vArray[vi++] = vTriangleTex[1];
                        vArray[vi++] = vTriangleTex[2];


                        // SECOND TRIANGLE "BLACK TRIANGLE"
                        vTriangleTex[0].Position.X = x * fTerrainScaleX;
                        vTriangleTex[0].Position.Y = pHeightmap[x + nBaseX, z + nBaseZ];
                        vTriangleTex[0].Position.Z = z * fTerrainScaleZ;

                        vTriangleTex[0].TextureCoordinate.X = x * fTextureStepX;
                        vTriangleTex[0].TextureCoordinate.Y = z * fTextureStepZ;

                        // This triangle shares the diagonal from (x, z) to (x + 1, z + 1) with the
                        // first and fills the other half of the cell.
                        vTriangleTex[1].Position.X = (x + 1) * fTerrainScaleX;
                        vTriangleTex[1].Position.Y = pHeightmap[(x + nBaseX + 1) % nTerrainSize, (z + nBaseZ + 1) % nTerrainSize];
                        vTriangleTex[1].Position.Z = (z + 1) * fTerrainScaleZ;

                        vTriangleTex[1].TextureCoordinate.X = (x + 1) * fTextureStepX;
                        vTriangleTex[1].TextureCoordinate.Y = (z + 1) * fTextureStepZ;


                        vTriangleTex[2].Position.X = (x + 1) * fTerrainScaleX;
                        vTriangleTex[2].Position.Y = pHeightmap[(x + nBaseX + 1) % nTerrainSize, z + nBaseZ];
                        vTriangleTex[2].Position.Z = z * fTerrainScaleZ;

                        vTriangleTex[2].TextureCoordinate.X = (x + 1) * fTextureStepX;
                        vTriangleTex[2].TextureCoordinate.Y = z * fTextureStepZ;


                        vTriangleTex[0].Normal =
                            CalculateNormal(x + nBaseX, z + nBaseZ, nTerrainSize, fTerrainScaleX, fTerrainScaleY, fTerrainScaleZ, pHeightmap);
                        vTriangleTex[1].Normal =
                            CalculateNormal(x + nBaseX + 1, z + nBaseZ + 1, nTerrainSize, fTerrainScaleX, fTerrainScaleY, fTerrainScaleZ, pHeightmap);
                        vTriangleTex[2].Normal =
                            CalculateNormal(x + nBaseX + 1, z + nBaseZ, nTerrainSize, fTerrainScaleX, fTerrainScaleY, fTerrainScaleZ, pHeightmap);

                        vArray[vi++] = vTriangleTex[0];
                        vArray[vi++] = vTriangleTex[1];
                        vArray[vi++] = vTriangleTex[2];

                    }
                }

                // Buffer size is vertex size times vertex count, matching the array filled above,
                // which SetData then copies in.
                m_patchVertexBuffer = new VertexBuffer(pGraphicsDevice, VertexPositionNormalTexture.SizeInBytes * m_nPatchTriangleCount * 3,
                                                      ResourceUsage.None, ResourceManagementMode.Automatic);

                m_patchVertexBuffer.SetData(vArray);

            }

            public override void Draw(GameTime gameTime, GraphicsDevice pGraphicsDevice, Camera pActiveCamera)
            {
                // Relies on the vertex declaration and effect pass set up by
                // HeightmapTerrain.Draw; binds this patch's buffer to stream 0 and draws every
                // triangle from vertex 0.
                pGraphicsDevice.Vertices[0].SetSource(m_patchVertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);

                pGraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, m_nPatchTriangleCount);
            }
        }

    }

    // USE MODELS
    public class ModelsTerrain : InfiniteTerrainBase
    {
        // ------------------------------------------------------
        // MODEL TERRAIN PATCH
        // ------------------------------------------------------
        class ModelTerrainPatch : TerrainPatchBase
        {
            MOODModel m_patchModel;

            public ModelTerrainPatch(BaseGame pGame, string pPatchModelFile)
                : base(pGame)
            {
                m_patchModel = new MOODModel(pGame, pPatchModelFile);
            }

            public override void Draw(GameTime gameTime, GraphicsDevice pGraphicsDevice, Camera pActiveCamera)
            {
                if (m_patchModel == null)
                {
                    return;
                }

                // The World matrix comes from ModelsTerrain or from the base Update's row
                // recycling; view and projection come from the camera each frame.
                m_patchModel.WorldMatrix = m_mxWorld;
                m_patchModel.ViewMatrix = Matrix.CreateLookAt(pActiveCamera.Position, pActiveCamera.LookAt, pActiveCamera.Up);

                m_patchModel.ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(pActiveCamera.FOV,
                                pActiveCamera.AspectRatio, pActiveCamera.NearPlane,
                                pActiveCamera.FarPlane);


                m_patchModel.Draw(gameTime, pActiveCamera);
            }
        }

        // Constructor
        public ModelsTerrain()
            :base()
        {
        }

        /// <summary>
        /// Every cell first gets an empty placeholder at its grid position, so Update can move rows
        /// and Draw can visit each cell without null checks; cells named in XML are then replaced.
        /// </summary>
        public override void Load(XmlNode pXmlTerrainCustomNode)
        {
            // DEFAULT levels
            for (int cj = 0; cj < m_nTerrainPatchCount; cj++)
            {
                for (int ci = 0; ci < m_nTerrainPatchCount; ci++)
                {

                    m_terrainPatches[ci, cj] = new TerrainPatchBase(m_Game);

                    m_terrainPatches[ci, cj].World = Matrix.CreateTranslation(-(m_nTerrainPatchCount / 2 - ci) *
                                                                                m_fTerrainPatchSizeX, m_fTranslateY,
                                                                              -(m_nTerrainPatchCount / 2 - cj) *
                                                                                m_fTerrainPatchSizeZ);
                }
            }

            // GET DATA FROM CUSTOM XML
            string texture = pXmlTerrainCustomNode.SelectSingleNode("TexturePath").InnerText;

            // Get Model Files from XML Node.
            XmlNode xmlTerrainModelsNode = pXmlTerrainCustomNode.SelectSingleNode("ModelPatches");

            // Each child names a model file in its text and its cell in the PosX and PosZ
            // attributes. A cell listed twice keeps the last entry; a position outside 0 to count
            // - 1 throws IndexOutOfRangeException.
            foreach (XmlNode xmlPatch in xmlTerrainModelsNode.ChildNodes)
            {
                int nPosX = Convert.ToInt32(xmlPatch.Attributes["PosX"].Value);
                int nPosZ = Convert.ToInt32(xmlPatch.Attributes["PosZ"].Value);

                string strMOODFile = xmlPatch.InnerText;

                m_terrainPatches[nPosX, nPosZ] = new ModelTerrainPatch(m_Game, strMOODFile);
                m_terrainPatches[nPosX, nPosZ].World = Matrix.CreateTranslation(-(m_nTerrainPatchCount / 2 - nPosX) *
                                                                        m_fTerrainPatchSizeX, m_fTranslateY,
                                                                    -(m_nTerrainPatchCount / 2 - nPosZ) *
                                                                        m_fTerrainPatchSizeZ);
 
            }

        }

        /// <summary>
        /// No null check here, so Load must have run; placeholders draw nothing, leaving gaps where
        /// no model was listed.
        /// </summary>
        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            for (int cj = 0; cj < m_nTerrainPatchCount; cj++)
            {
                for (int ci = 0; ci < m_nTerrainPatchCount; ci++)
                {
                    m_terrainPatches[ci, cj].Draw(gameTime, m_Game.GraphicsDevice, pActiveCamera);
                }
            }

        }
    }
}
