/*
 * Loads a binary model file into materials, mesh groups with GPU vertex buffers, a flat triangle
 * list and a position list, and draws it with a BasicEffect. The constructor runs Load, which
 * reads a header, then each material, then each group. Each group's vertices are also copied into
 * triangles and positions in file coordinates, and the bounding box is built from those positions
 * at the end. Update moves that box by the world matrix, so Collide compares boxes as they were at
 * the last Update. Draw walks the groups in file order and switches material state per group.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace SkyBurner
{
    public class MOODModel : BaseDrawableObject
    {
        /// <summary>
        /// Filled in file order, so a group's MaterialIndex is a position in this list.
        /// </summary>
        private Collection<MOODMaterial> m_Materials = new Collection<MOODMaterial>();
        /// <summary>
        /// Holds every group read, including ones with no triangles; Draw skips those.
        /// </summary>
        private Collection<MOODGroup> m_MeshGroups = new Collection<MOODGroup>();
        /// <summary>
        /// One entry per three group vertices, across all groups, in file order; positions are as
        /// stored in the file, not transformed by the world matrix.
        /// </summary>
        private Collection<MOODTriangle> m_Triangles = new Collection<MOODTriangle>();
        /// <summary>
        /// Three positions per triangle, with duplicates kept; two groups with 2 and 3 triangles
        /// give 5 triangles and 15 positions here.
        /// </summary>
        private Collection<Vector3> m_Vertices = new Collection<Vector3>();
        private BoundingBoxEx m_boundingBox = new BoundingBoxEx();

        string m_graphicsPath;

        public BoundingBoxEx BoundingBox { get { return m_boundingBox; } }
        public Collection<MOODTriangle> Triangles { get { return m_Triangles; } }
        public Collection<MOODGroup> Groups { get { return m_MeshGroups; } }
        public Collection<MOODMaterial> Materials { get { return m_Materials; } }
        public Collection<Vector3> Vertices { get { return m_Vertices; } }

        /// <summary>
        /// The header must match this signature and the version below exactly, or Load throws
        /// before reading any material.
        /// </summary>
        private const string moodSignature = "m00d";
        private const int moodVersion = 1;

        /// <summary>
        /// Header values from Load; the two counts decide how many material and group records are
        /// read.
        /// </summary>
        string m_Signature;
        int m_Version;
        int m_MaterialCount;
        int m_GroupCount;

        private BasicEffect m_moodBasicEffect;

        public MOODModel(BaseGame game, string pMOODModelFile) : base(game)
        {
            m_graphicsPath = game.TexturePath;
            m_moodBasicEffect = new BasicEffect(m_Game.GraphicsDevice, null);
            Load(pMOODModelFile);
        }

        /// <summary>
        /// True when the two boxes intersect, each as last transformed in its model's Update; no
        /// per-triangle test is made.
        /// </summary>
        public bool Collide(MOODModel pMOODModel)
        {
            return m_boundingBox.Intersect(pMOODModel.m_boundingBox);
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            base.Update(gameTime, pActiveCamera);
            // Runs after the base update so the box follows the current world matrix, which
            // Collide relies on.
            m_boundingBox.Transform(m_mxWorld);
        }

        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            // Culling is off, so faces draw whatever their winding; depth test and depth writes
            // stay on.
            m_Game.GraphicsDevice.RenderState.CullMode = CullMode.None;
            m_Game.GraphicsDevice.RenderState.DepthBufferEnable = true;
            m_Game.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;

            m_moodBasicEffect.World = m_mxWorld;
            m_moodBasicEffect.View = m_mxView;
            m_moodBasicEffect.Projection = m_mxProjection;

            // Each group uses its own vertex declaration and buffer and gets its own Begin/End of
            // the effect.
            foreach (MOODGroup g in m_MeshGroups)
            {
                if (g.TriangleCount > 0)
                {
                    m_Game.GraphicsDevice.VertexDeclaration = g.VertexDecl;

                    // A negative index skips all material setup, so the effect keeps the texture
                    // and colours the previous group set.
                    if (g.MaterialIndex >= 0)
                    {
                        MOODMaterial m = m_Materials[g.MaterialIndex];
                        // Texturing follows each material, so a later untextured group does not
                        // sample the last texture.
                        m_moodBasicEffect.TextureEnabled = (m.Texture != null);
                        if (m.Texture != null)
                        {
                            m_moodBasicEffect.Texture = m.Texture;
                        }

                        // Only X, Y and Z of the stored colours are used; the fourth component is
                        // dropped.
                        m_moodBasicEffect.DiffuseColor     = new Vector3(m.Diffuse.X, m.Diffuse.Y, m.Diffuse.Z);
                        m_moodBasicEffect.AmbientLightColor= new Vector3(m.Ambient.X, m.Ambient.Y, m.Ambient.Z);
                        m_moodBasicEffect.SpecularColor    = new Vector3(m.Specular.X, m.Specular.Y, m.Specular.Z);
                        m_moodBasicEffect.EmissiveColor    = new Vector3(m.Emissive.X, m.Emissive.Y, m.Emissive.Z);
                    }

                    m_moodBasicEffect.Begin();
                    foreach (EffectPass pass in m_moodBasicEffect.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        // The stride is one VertexPositionNormalTexture, matching how MOODGroup
                        // filled the buffer; TriangleCount triangles read 3 × that many vertices
                        // from offset 0.
                        m_Game.GraphicsDevice.Vertices[0].SetSource(g.VertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
                        m_Game.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, g.TriangleCount);
                        pass.End();
                    }
                    m_moodBasicEffect.End();
                }
            }
        }

        /// <summary>
        /// Widens the box over every stored position. The result also depends on the box's starting
        /// Min and Max; with no vertices the box is left as it started.
        /// </summary>
        protected void InitBoundingBox()
        {
            for (int i = 0; i < m_Vertices.Count; i++)
            {
                m_boundingBox.Min = Vector3.Min(m_boundingBox.Min, m_Vertices[i]);
                m_boundingBox.Max = Vector3.Max(m_boundingBox.Max, m_Vertices[i]);
            }
        }

        /// <summary>
        /// File layout: 4-char signature, Int32 version, Int32 material count and Int32 group
        /// count, then that many material and group records. Each record is read by its own
        /// constructor from the same reader, in sequence.
        /// </summary>
        protected void Load(string pMOODModelFile)
        {
            // The file opens in Open mode and throws if it is missing; it is closed whether or not
            // the load succeeds.
            FileStream moodFile = new FileStream(pMOODModelFile, FileMode.Open);
            try
            {
                BinaryReader binaryReader = new BinaryReader(moodFile);

                // Read header
                m_Signature = new string(binaryReader.ReadChars(4));
                m_Version = binaryReader.ReadInt32();
                m_MaterialCount = binaryReader.ReadInt32();
                m_GroupCount = binaryReader.ReadInt32();

                // Check model file signature & version
                if (m_Signature.CompareTo(moodSignature) != 0 || m_Version != moodVersion)
                {
                    throw new Exception("tcMOODModel.Load: Invalid signature or version for MOOD model");
                }

                // Read materials
                for (int i = 0; i < m_MaterialCount; i++)
                {
                    // Materials must be read before groups, because the reader is positioned on
                    // them; changing the order would misparse the stream.
                    MOODMaterial mat = new MOODMaterial(m_Game, binaryReader, m_graphicsPath);
                    m_Materials.Add(mat);
                }

                // Read mesh groups
                for (int i = 0; i < m_GroupCount; i++)
                {
                    MOODGroup grp = new MOODGroup(m_Game, binaryReader);

                    // Groups with no triangles have no vertex array, so this check keeps the loop
                    // away from a null array.
                    if (grp.TriangleCount > 0)
                    {
                        // A group's vertices form a triangle list, so each step of 3 is one
                        // triangle.
                        for (int j = 0; j < grp.Vertices.Length; j += 3)
                        {
                            MOODTriangle tri = new MOODTriangle(grp.Vertices[j].Position, grp.Vertices[j + 1].Position, grp.Vertices[j + 2].Position,
                                                                grp.Vertices[j].Normal, grp.Vertices[j + 1].Normal, grp.Vertices[j + 2].Normal);
                            m_Triangles.Add(tri);
                            m_Vertices.Add(grp.Vertices[j].Position);
                            m_Vertices.Add(grp.Vertices[j+1].Position);
                            m_Vertices.Add(grp.Vertices[j+2].Position);
                        }
                    }
                    m_MeshGroups.Add(grp);
                }

                // Calculate model bounding box
                InitBoundingBox();
            }
            finally
            {
                moodFile.Close();
            }
        }

    }
}
