/*
 * Builds an infinite-terrain source from a binary model named in XML. The model's X/Z extent is
 * split into a square grid of patches, each triangle goes to every patch that holds one of its
 * corners, and each patch gets its own vertex buffer in patch-local coordinates. Load does this
 * once, sets each patch's World to its scaled corner, and stores scaled half-sizes and patch sizes
 * for the base class. Draw sets the shared effect parameters once, then for each pass draws every
 * non-null patch with the scale applied before its translation.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
  public class MOODTerrain : InfiniteTerrainBase
  {
    //Declaration
		VertexDeclaration m_terrainVertexDecl;
		/// <summary>
		/// Both textures come from the XML and are bound to the effect on every Draw.
		/// </summary>
		Texture2D m_Texture;
    Texture2D m_DetailTexture;

    /// <summary>
    /// Unscaled model-space sizes: the whole X/Z extent and one patch's share of it.
    /// </summary>
    float m_fTerrainWidth;
    float m_fTerrainHeight;
    float m_fTerrainPatchWidth;
    float m_fTerrainPatchHeight;

    /// <summary>
    /// Scale applied to every patch's vertices before its translation when drawing, from the
    /// terrain scale settings; the translations are scaled when they are set.
    /// </summary>
    Matrix m_mxScale;

    #region Inner classes
    //This class holds all the terrain data for a small square patch
    //that covers all the MOOD triangles with a specific rectangle
    class MOODTerrainPatch : TerrainPatchBase
    {
      //Declaration
      int m_nPatchTriangleCount;

      //MeshData
      VertexBuffer m_patchVertexBuffer;

      //Containter
      Collection<MOODTriangle> m_triangleList = new Collection<MOODTriangle>();

      /// <summary>
      /// A flat box at the patch corner: Min and Max share one Y, so only X and Z matter when
      /// triangles are assigned.
      /// </summary>
      BoundingBoxEx m_patchBoundingBox; //The bounding box for this Terrain

      float m_fPatchWidth;
      float m_fPatchHeight;

      #region Constructors
      /// <summary>
      /// fMinX and fMinZ are the model-space corner; the box spans fPatchWidth along X and
      /// fPatchHeight along Z.
      /// </summary>
      public MOODTerrainPatch(BaseGame pGame, float fMinX, float fMinY, float fMinZ, float fPatchWidth, float fPatchHeight)
        : base(pGame)
      {
        m_nPatchTriangleCount = 0;
        m_fPatchWidth = fPatchWidth;
        m_fPatchHeight = fPatchHeight;
        m_patchBoundingBox = new BoundingBoxEx(new Vector3(fMinX, fMinY, fMinZ), new Vector3(fMinX + fPatchWidth, fMinY, fMinZ + fPatchHeight));
      }
      #endregion Constructors
      #region Public functions
      /// <summary>
      /// A triangle is kept when any one of its three corners lies inside the patch in X and Z,
      /// edges included; Y is ignored. A triangle that crosses a patch border, or has a corner on a
      /// shared edge, is kept by each patch it touches, so it can be drawn more than once.
      /// </summary>
      public bool AddTriangle(MOODTriangle pMOODTriangle)
      {
        bool bAdded = (((pMOODTriangle.V0.X >= m_patchBoundingBox.Min.X && pMOODTriangle.V0.X <= m_patchBoundingBox.Max.X
          && pMOODTriangle.V0.Z >= m_patchBoundingBox.Min.Z && pMOODTriangle.V0.Z <= m_patchBoundingBox.Max.Z)
          || (
          (pMOODTriangle.V1.X >= m_patchBoundingBox.Min.X && pMOODTriangle.V1.X <= m_patchBoundingBox.Max.X
          && pMOODTriangle.V1.Z >= m_patchBoundingBox.Min.Z && pMOODTriangle.V1.Z <= m_patchBoundingBox.Max.Z))
          || (
          (pMOODTriangle.V2.X >= m_patchBoundingBox.Min.X && pMOODTriangle.V2.X <= m_patchBoundingBox.Max.X
          && pMOODTriangle.V2.Z >= m_patchBoundingBox.Min.Z && pMOODTriangle.V2.Z <= m_patchBoundingBox.Max.Z))));

        if (bAdded)
          m_triangleList.Add(pMOODTriangle);

        return bAdded;
      }

      private Vector3 CalculateNormal(VertexPositionNormalTexture pV0, VertexPositionNormalTexture pV1, VertexPositionNormalTexture pV2)
      {
        Vector3 normal;
        Vector3 edge1 = pV1.Position;
        Vector3 edge2 = pV2.Position;
        normal = Vector3.Cross(edge1, edge2);
        normal.Normalize();
        return normal;
      }

      /// <summary>
      /// Must run after all AddTriangle calls, because the triangle count and buffer size are fixed
      /// here.
      /// </summary>
      public void CreateMesh()
      {
        m_nPatchTriangleCount = m_triangleList.Count;

        int index = 0;
        // One scratch array is reused for every triangle; each vertex is a struct copied by value
        // into terrainTriangles, so reuse does not alias.
        VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[3];
        VertexPositionNormalTexture[] terrainTriangles = new VertexPositionNormalTexture[m_nPatchTriangleCount * 3];

        foreach (MOODTriangle triangle in m_triangleList)
        {
          // Positions become relative to the patch corner in X and Z, while Y stays absolute; the
          // World translation set in Load adds the corner back.
          vertices[0].Position.X = triangle.V0.X - m_patchBoundingBox.Min.X;
          vertices[0].Position.Y = triangle.V0.Y;
          vertices[0].Position.Z = triangle.V0.Z - m_patchBoundingBox.Min.Z;
          vertices[0].Normal = triangle.Normal0;
          // UV runs from 0 to 1 across the patch: with width 125, local X 62.5 gives U 0.5. A
          // corner outside the patch, from a border-crossing triangle, gives values outside that
          // range, e.g. local X 130 gives 1.04.
          vertices[0].TextureCoordinate.X = vertices[0].Position.X/ m_fPatchWidth;
          vertices[0].TextureCoordinate.Y = vertices[0].Position.Z / m_fPatchHeight;

          vertices[1].Position.X = triangle.V1.X - m_patchBoundingBox.Min.X;
          vertices[1].Position.Y = triangle.V1.Y;
          vertices[1].Position.Z = triangle.V1.Z - m_patchBoundingBox.Min.Z;
          vertices[1].Normal = triangle.Normal1;
          vertices[1].TextureCoordinate.X = vertices[1].Position.X / m_fPatchWidth;
          vertices[1].TextureCoordinate.Y = vertices[1].Position.Z / m_fPatchHeight;


          vertices[2].Position.X = triangle.V2.X - m_patchBoundingBox.Min.X;
          vertices[2].Position.Y = triangle.V2.Y;
          vertices[2].Position.Z = triangle.V2.Z - m_patchBoundingBox.Min.Z;
          vertices[2].Normal = triangle.Normal2;
          vertices[2].TextureCoordinate.X = vertices[2].Position.X / m_fPatchWidth;
          vertices[2].TextureCoordinate.Y = vertices[2].Position.Z / m_fPatchHeight;


          terrainTriangles[index++] = vertices[0];
          terrainTriangles[index++] = vertices[1];
          terrainTriangles[index++] = vertices[2];
        }

        //Create the vertex buffer
        m_patchVertexBuffer = new VertexBuffer(m_Game.GraphicsDevice, VertexPositionNormalTexture.SizeInBytes * m_nPatchTriangleCount * 3, ResourceUsage.None, ResourceManagementMode.Manual);
        m_patchVertexBuffer.SetData(terrainTriangles);
      }
      #endregion Public functions

      #region Public Virtual Functions
      /// <summary>
      /// Only binds the buffer and draws; the effect, pass, vertex declaration and World are set by
      /// MOODTerrain.Draw.
      /// </summary>
      public override void Draw(GameTime gameTime, GraphicsDevice pGraphicsDevice, Camera pActiveCamera)
      {
        //Set the vertex buffer
        pGraphicsDevice.Vertices[0].SetSource(m_patchVertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);

        //Draw the primitives of this patch
        pGraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, m_nPatchTriangleCount);
      }
      #endregion Public Virtual Functions
    }
    #endregion
    #region Public functions
    public MOODTerrain()
    {
    }
    public override void Load(XmlNode pXmlTerrainCustomNode)
    {
      //Get the custom data of the terrain
      string strMOOD = pXmlTerrainCustomNode.SelectSingleNode("Model").InnerText;
      // The model supplies only triangles and its bounding box; it is not kept after Load.
      MOODModel mood = new MOODModel(m_Game, strMOOD);

      //Create the terrain specific resources
      m_customEffect = m_Game.ContentManager.Load<Effect>(pXmlTerrainCustomNode.SelectSingleNode("Shader").InnerText);
			m_terrainVertexDecl = new VertexDeclaration(m_Game.GraphicsDevice, VertexPositionNormalTexture.VertexElements);
			m_Texture = m_Game.ContentManager.Load<Texture2D>(pXmlTerrainCustomNode.SelectSingleNode("Texture").InnerText);
      m_DetailTexture = m_Game.ContentManager.Load<Texture2D>(pXmlTerrainCustomNode.SelectSingleNode("TextureDetail").InnerText);

      //Save the terrain width and height
      m_fTerrainWidth = mood.BoundingBox.Max.X - mood.BoundingBox.Min.X;
      m_fTerrainHeight = mood.BoundingBox.Max.Z - mood.BoundingBox.Min.Z;

      // Both axes are split into the same number of patches; a 1000-wide model with 8 patches per
      // side gives patches 125 wide.
      m_fTerrainPatchWidth = m_fTerrainWidth/m_nTerrainPatchCount;
      m_fTerrainPatchHeight = m_fTerrainHeight/m_nTerrainPatchCount;

      // Patch (x, z) starts at Min plus x widths and z heights, so with Min.X of -500 and width
      // 125, patch x = 2 starts at X -250.
      for (int z = 0; z < m_nTerrainPatchCount; z++)
        for (int x = 0; x < m_nTerrainPatchCount; x++)
          m_terrainPatches[x,z] = new MOODTerrainPatch(m_Game, mood.BoundingBox.Min.X + m_fTerrainPatchWidth * x, 0, mood.BoundingBox.Min.Z + m_fTerrainPatchHeight * z, m_fTerrainPatchWidth, m_fTerrainPatchHeight);

      // Every triangle is tested against every patch, so load time grows with triangles × patches.
      foreach (MOODTriangle triangle in mood.Triangles)
        for (int z = 0; z < m_nTerrainPatchCount; z++)
          for (int x = 0; x < m_nTerrainPatchCount; x++)
            ((MOODTerrainPatch)m_terrainPatches[x,z]).AddTriangle(triangle);

      // Meshes can only be built after all triangles have been distributed. The World translation
      // uses the same corner that CreateMesh subtracted, scaled like the vertices, plus the
      // vertical offset.
      for (int z = 0; z < m_nTerrainPatchCount; z++)
        for (int x = 0; x < m_nTerrainPatchCount; x++)
        {
          ((MOODTerrainPatch)m_terrainPatches[x, z]).CreateMesh();
          ((MOODTerrainPatch)m_terrainPatches[x, z]).World = Matrix.CreateTranslation((mood.BoundingBox.Min.X + m_fTerrainPatchWidth * x) * m_fTerrainScaleX, m_fTranslateY, (mood.BoundingBox.Min.Z + m_fTerrainPatchHeight * z) * m_fTerrainScaleZ);
        }

      // The sizes stored below are scaled too, so patches are recycled in the units they are
      // drawn in.
      m_mxScale = Matrix.CreateScale(m_fTerrainScaleX, m_fTerrainScaleY, m_fTerrainScaleZ);

      // Half the scaled full extent; width 1000 at scale 2 gives 1000.
      m_fHalfTerrainSizeX = m_fTerrainWidth * m_fTerrainScaleX * 0.5f;
      m_fHalfTerrainSizeZ = m_fTerrainHeight * m_fTerrainScaleZ * 0.5f;
      m_fTerrainPatchSizeX = m_fTerrainPatchWidth * m_fTerrainScaleX;
      m_fTerrainPatchSizeZ = m_fTerrainPatchHeight * m_fTerrainScaleZ;
    }
    #endregion
    #region Public Virtual functions
    public override void Draw(GameTime gameTime, Camera pActiveCamera)
    {
      //Build the view matrix
      Matrix view = Matrix.CreateLookAt(pActiveCamera.Position, pActiveCamera.LookAt, pActiveCamera.Up);

      //Build the projection matrix
      Matrix projection = Matrix.CreatePerspectiveFieldOfView(pActiveCamera.FOV, pActiveCamera.AspectRatio, pActiveCamera.NearPlane, pActiveCamera.FarPlane);

      //Set the vertex declaration for this Terrain
      m_Game.GraphicsDevice.VertexDeclaration = m_terrainVertexDecl;

      //Set the render states
      m_Game.GraphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
      m_Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;
      m_Game.GraphicsDevice.RenderState.DepthBufferEnable = true;
      m_Game.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;

      //Setup the temporary constants
      m_customEffect.Parameters["View"].SetValue(view);
      m_customEffect.Parameters["Projection"].SetValue(projection);
      m_customEffect.Parameters["TerrainTexture"].SetValue(m_Texture);
      m_customEffect.Parameters["DetailTexture"].SetValue(m_DetailTexture);
      m_customEffect.Parameters["DetailTextureCoordScale"].SetValue(16.0f);
      // The effect receives the light direction negated.
      m_customEffect.Parameters["LightDirection"].SetValue(-m_vLightDirection);
      m_customEffect.Parameters["LightAmbient"].SetValue(m_vLightAmbient);
      m_customEffect.Parameters["LightDiffuse"].SetValue(m_vLightDiffuse);

      m_customEffect.Begin();

      // Patches are drawn once per pass, and each patch sets World and InvWorld before its pass
      // begins so the pass picks them up.
      foreach (EffectPass pass in m_customEffect.CurrentTechnique.Passes)
      {
        //Render all the Terrain Patches
        for (int z = 0; z < m_nTerrainPatchCount; z++)
          for (int x = 0; x < m_nTerrainPatchCount; x++)
          {
            // Null slots in the grid are skipped.
            if (m_terrainPatches[x, z] != null)
            {
              //The world + terrain scale
              m_customEffect.Parameters["World"].SetValue(m_mxScale * m_terrainPatches[x,z].World);
              // InvWorld is the inverse of the patch translation alone, without m_mxScale.
              m_customEffect.Parameters["InvWorld"].SetValue(Matrix.Invert(m_terrainPatches[x, z].World));

              pass.Begin();

              m_terrainPatches[x,z].Draw(gameTime, m_Game.GraphicsDevice, pActiveCamera);

              pass.End();
            }
          }
      }
      m_customEffect.End();
    }
    #endregion
  }
}
