/*
 * Holds the parts of a binary model as they are read from a shared BinaryReader: a triangle with
 * per-vertex normals and its plane, a material with an optional texture and four colours, and a
 * group that reads its vertices and uploads them to a vertex buffer. Each reading constructor
 * consumes exactly its own record, so callers must construct them in file order on one reader.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace SkyBurner
{
  //Simple local triangle class
  public class MOODTriangle
  {
    /// <summary>
    /// Three entries each, indexed 0 to 2 by the V and Normal accessors.
    /// </summary>
    Vector3[] m_Vertices;
    Vector3[] m_Normals;
    
    Plane m_Plane;

    #region Accessors
    public Vector3 V0
    {
      get { return m_Vertices[0]; }
    }
    public Vector3 V1
    {
      get { return m_Vertices[1]; }
    }
    public Vector3 V2
    {
      get { return m_Vertices[2]; }
    }
    public Vector3 Normal0
    {
      get { return m_Normals[0]; }
    }
    public Vector3 Normal1
    {
      get { return m_Normals[1]; }
    }
    public Vector3 Normal2
    {
      get { return m_Normals[2]; }
    }
    public Plane Plane
    {
      get { return m_Plane; }
    }
    #endregion
    #region Construction
    public MOODTriangle(Vector3 vVertex0, Vector3 vVertex1, Vector3 vVertex2, Vector3 vNormal0, Vector3 vNormal1, Vector3 vNormal2)
    {
      m_Vertices = new Vector3[3];
      m_Vertices[0] = vVertex0;
      m_Vertices[1] = vVertex1;
      m_Vertices[2] = vVertex2;

      m_Normals = new Vector3[3];
      m_Normals[0] = vNormal0;
      m_Normals[1] = vNormal1;
      m_Normals[2] = vNormal2;

      // Built from the three positions in order, so the plane's normal direction follows the
      // winding V0, V1, V2, not the stored normals.
      m_Plane = new Plane(m_Vertices[0], m_Vertices[1], m_Vertices[2]);
    }
    #endregion
  }

  //Local material descriptor
  public class MOODMaterial
  {
    Texture2D m_Texture;

    Vector4 m_colorAmbient;
    Vector4 m_colorDiffuse;
    Vector4 m_colorSpecular;
    Vector4 m_colorEmissive;

    #region Accessors
    public Texture2D Texture
    {
      get { return m_Texture; }
      set { m_Texture = value; }
    }
    public Vector4 Ambient
    {
      get { return m_colorAmbient; }
      set { m_colorAmbient = value; }
    }
    public Vector4 Diffuse
    {
      get { return m_colorDiffuse; }
      set { m_colorDiffuse = value; }
    }
    public Vector4 Specular
    {
      get { return m_colorSpecular; }
      set { m_colorSpecular = value; }
    }
    public Vector4 Emissive
    {
      get { return m_colorEmissive; }
      set { m_colorEmissive = value; }
    }
    #endregion
    #region Construction/Destruction
    /// <summary>
    /// Record: Int32 name length, that many chars, then ambient, diffuse, specular and emissive
    /// colours, each four Singles (64 bytes in all).
    /// </summary>
    public MOODMaterial(BaseGame pGame, BinaryReader pBinReader, string pTexturePath)
    {
      int strLen = pBinReader.ReadInt32();
      
      // A length of zero or less reads no name chars and leaves the material untextured.
      if (strLen > 0)
      {
        string filename = new string(pBinReader.ReadChars(strLen));
        // The content manager gets the folder plus the bare file name. For example, folder
        // Textures and stored name grass.bmp load asset Textures\grass; any directory in the
        // stored name is dropped.
        m_Texture = pGame.ContentManager.Load<Texture2D>(pTexturePath + "\\" + Path.GetFileNameWithoutExtension(filename));
      }
      else
      {
        m_Texture = null;
      }

      m_colorAmbient = LoadVector4(pBinReader);
      m_colorDiffuse = LoadVector4(pBinReader);
      m_colorSpecular = LoadVector4(pBinReader);
      m_colorEmissive = LoadVector4(pBinReader);
    }
    /// <summary>
    /// Reads X, Y, Z, W in that order, because C# evaluates arguments left to right.
    /// </summary>
    private Vector4 LoadVector4(BinaryReader pBinReader)
    {
      return new Vector4(pBinReader.ReadSingle(), pBinReader.ReadSingle(), pBinReader.ReadSingle(), pBinReader.ReadSingle());
    }
    #endregion
  }

  //Local triangle group and associated vertex buffer
  public class MOODGroup
  {
    string m_Name;
    int m_nMaterialIndex;
    int m_nTriangleCount;

    VertexPositionNormalTexture[] m_Vertices;
    VertexDeclaration m_VertexDecl;
    VertexBuffer m_VertexBuff;

    #region Accessors
    public string Name
    {
      get { return m_Name; }
    }
    public int TriangleCount
    {
      get { return m_nTriangleCount; }
    }
    public VertexDeclaration VertexDecl
    {
      get { return m_VertexDecl; }
    }
    public VertexBuffer VertexBuffer
    {
      get { return m_VertexBuff; }
    }
    public int MaterialIndex
    {
      get { return m_nMaterialIndex; }
    }
    public VertexPositionNormalTexture[] Vertices
    {
      get { return m_Vertices; }
    }
    #endregion
    #region Construction/Destruction
    /// <summary>
    /// Record: Int32 name length, name chars, Int32 material index, Int32 triangle count, then 3 ×
    /// count vertices of 8 Singles each.
    /// </summary>
    public MOODGroup(BaseGame pGame, BinaryReader pBinReader)
    {
      int strLen = pBinReader.ReadInt32();
      m_Name = new string(pBinReader.ReadChars(strLen));
      m_nMaterialIndex = pBinReader.ReadInt32();
      m_nTriangleCount = pBinReader.ReadInt32();

      int nTotalVertexCount = m_nTriangleCount * 3;

      // With a count of zero or less, no vertex data is read, and Vertices, VertexDecl and
      // VertexBuffer stay null.
      if (nTotalVertexCount > 0)
      {
        m_Vertices = new VertexPositionNormalTexture[m_nTriangleCount * 3];

        for (int i = 0; i < nTotalVertexCount; i++)
        {
          m_Vertices[i] = LoadVertex(pBinReader);
        }

        //Init the vertex data here
        m_VertexDecl = new VertexDeclaration(pGame.GraphicsDevice, VertexPositionNormalTexture.VertexElements);
        // Sized for every vertex; for example, 4 triangles give 12 vertices of SizeInBytes each.
        // SetData then fills the buffer from the start.
        m_VertexBuff = new VertexBuffer(pGame.GraphicsDevice, VertexPositionNormalTexture.SizeInBytes * nTotalVertexCount, ResourceUsage.None);

        //Save our vertex data
        m_VertexBuff.SetData(m_Vertices);
      }
    }

    /// <summary>
    /// Eight Singles per vertex: position XYZ, normal XYZ and texture UV, read in that order
    /// because initializer expressions run in sequence.
    /// </summary>
    private VertexPositionNormalTexture LoadVertex(BinaryReader pBinReader)
    {
      return new VertexPositionNormalTexture() 
      { 
        Position = new Vector3(pBinReader.ReadSingle(), pBinReader.ReadSingle(), pBinReader.ReadSingle()), 
        Normal = new Vector3(pBinReader.ReadSingle(), pBinReader.ReadSingle(), pBinReader.ReadSingle()), 
        TextureCoordinate = new Vector2(pBinReader.ReadSingle(), pBinReader.ReadSingle()) 
      };
    }
    #endregion
  }

}
