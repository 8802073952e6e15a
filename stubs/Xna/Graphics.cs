// Stand-in for Microsoft XNA Framework 1.0: the graphics device, its states, buffers, render
// targets, textures, effects and sprite batch. Nothing is drawn: every call is accepted, effects
// keep the parameter values set, and SpriteBatch writes a trace record instead of drawing.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum PrimitiveType { PointList, TriangleList }
    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }
    public enum ResourceUsage { None }
    public enum ResourceManagementMode { Manual, Automatic }
    public enum SurfaceFormat { Color }
    public enum CubeMapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }
    public enum BlendFunction { Add }
    public enum Blend { SourceAlpha, InverseSourceAlpha }
    public enum CompareFunction { Greater }
    public enum SpriteBlendMode { None }
    public enum SpriteSortMode { Immediate, Deferred }
    public enum SaveStateMode { SaveState }

    /// <summary>
    /// Size of the area drawn to.
    /// </summary>
    public struct Viewport
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// The device: keeps the states it is given and draws nothing.
    /// </summary>
    public class GraphicsDevice
    {
        private Viewport m_viewport;
        private RenderState m_renderState = new RenderState();
        private VertexStreamCollection m_vertices = new VertexStreamCollection();

        internal GraphicsDevice(int pWidth, int pHeight)
        {
            m_viewport.Width = pWidth;
            m_viewport.Height = pHeight;
        }

        public Viewport Viewport { get { return m_viewport; } }
        public RenderState RenderState { get { return m_renderState; } }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStreamCollection Vertices { get { return m_vertices; } }

        public void Clear(Color color)
        {
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTargetCube renderTarget, CubeMapFace faceType)
        {
        }

        public void ResolveRenderTarget(int renderTargetIndex)
        {
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
        }
    }

    /// <summary>
    /// Render states, kept as set.
    /// </summary>
    public class RenderState
    {
        internal RenderState()
        {
        }

        public CullMode CullMode { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public BlendFunction AlphaBlendOperation { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public CompareFunction AlphaFunction { get; set; }
        public int ReferenceAlpha { get; set; }
        public bool PointSpriteEnable { get; set; }
        public float PointSizeMax { get; set; }
    }

    /// <summary>
    /// The device's vertex streams.
    /// </summary>
    public class VertexStreamCollection
    {
        private VertexStream m_stream = new VertexStream();

        internal VertexStreamCollection()
        {
        }

        /// <summary>
        /// Any index gives the same stream: nothing is read from it.
        /// </summary>
        public VertexStream this[int index] { get { return m_stream; } }
    }

    /// <summary>
    /// One vertex stream.
    /// </summary>
    public class VertexStream
    {
        internal VertexStream()
        {
        }

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
        }
    }

    /// <summary>
    /// Vertex buffer; it keeps the last data given to it, which nothing draws.
    /// </summary>
    public class VertexBuffer
    {
        private System.Array m_data;

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, ResourceUsage usage)
        {
        }

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, ResourceUsage usage, ResourceManagementMode resourceManagementMode)
        {
        }

        public void SetData<T>(T[] data) where T : struct
        {
            m_data = data;
        }
    }

    /// <summary>
    /// One element of a vertex layout (the stand-in keeps no layout details).
    /// </summary>
    public struct VertexElement
    {
    }

    /// <summary>
    /// Vertex layout for the device.
    /// </summary>
    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
        }
    }

    /// <summary>
    /// Vertex with position, normal and texture coordinate (32 bytes).
    /// </summary>
    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;

        public static readonly VertexElement[] VertexElements = new VertexElement[3];

        public static int SizeInBytes { get { return 32; } }
    }

    /// <summary>
    /// A texture; the stand-in's textures have no pixels, only the asset name they were made for.
    /// </summary>
    public abstract class Texture
    {
        private string m_name;

        internal Texture(string pName)
        {
            m_name = pName;
        }

        internal string Name { get { return m_name; } }
    }

    /// <summary>
    /// 2D texture of a given size.
    /// </summary>
    public class Texture2D : Texture
    {
        private int m_nWidth;
        private int m_nHeight;

        internal Texture2D(string pName, int pWidth, int pHeight)
            : base(pName)
        {
            m_nWidth = pWidth;
            m_nHeight = pHeight;
        }

        public int Width { get { return m_nWidth; } }
        public int Height { get { return m_nHeight; } }
    }

    /// <summary>
    /// Cube texture.
    /// </summary>
    public class TextureCube : Texture
    {
        internal TextureCube(string pName)
            : base(pName)
        {
        }
    }

    /// <summary>
    /// 2D render target; its texture is a Texture2D named "RenderTarget2D" of the target's size.
    /// </summary>
    public class RenderTarget2D
    {
        private Texture2D m_texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            m_texture = new Texture2D("RenderTarget2D", width, height);
        }

        public Texture2D GetTexture()
        {
            return m_texture;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Cube render target.
    /// </summary>
    public class RenderTargetCube
    {
        public RenderTargetCube(GraphicsDevice graphicsDevice, int size, int numberLevels, SurfaceFormat format)
        {
        }
    }

    /// <summary>
    /// Font for SpriteBatch.DrawString; it has no glyphs, only the asset name.
    /// </summary>
    public class SpriteFont
    {
        private string m_name;

        internal SpriteFont(string pName)
        {
            m_name = pName;
        }

        internal string Name { get { return m_name; } }

        public int LineSpacing { get { return 16; } }
    }

    /// <summary>
    /// Draws nothing: each Draw and DrawString adds a "sprite" or "text" record to the frame's trace.
    /// </summary>
    public class SpriteBatch
    {
        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
        }

        public void Begin()
        {
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            Draw(texture, destinationRectangle, null, color);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            string record = "sprite " + texture.Name + " " + Format(destinationRectangle);
            if (sourceRectangle.HasValue)
                record += " src " + Format(sourceRectangle.Value);
            Trace.Add(record);
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            Draw(texture, new Rectangle(Round(position.X), Round(position.Y), texture.Width, texture.Height), null, color);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            Trace.Add(string.Format(CultureInfo.InvariantCulture, "text {0} {1},{2} \"{3}\"", spriteFont.Name, Round(position.X), Round(position.Y), text));
        }

        public void End()
        {
        }

        private static int Round(float pValue)
        {
            return (int)System.Math.Round(pValue, System.MidpointRounding.AwayFromZero);
        }

        private static string Format(Rectangle pRectangle)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", pRectangle.X, pRectangle.Y, pRectangle.Width, pRectangle.Height);
        }
    }

    /// <summary>
    /// Effect pool; the game passes only null.
    /// </summary>
    public class EffectPool
    {
    }

    /// <summary>
    /// A shader effect without code: one technique with one pass, and parameters made on first use.
    /// </summary>
    public class Effect
    {
        private EffectParameterCollection m_parameters = new EffectParameterCollection();
        private EffectTechnique m_currentTechnique = new EffectTechnique();

        internal Effect()
        {
        }

        public EffectParameterCollection Parameters { get { return m_parameters; } }
        public EffectTechnique CurrentTechnique { get { return m_currentTechnique; } }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    /// <summary>
    /// Parameters by name; a name not seen before gets a new parameter.
    /// </summary>
    public class EffectParameterCollection
    {
        private Dictionary<string, EffectParameter> m_parameters = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection()
        {
        }

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (m_parameters.TryGetValue(name, out parameter) == false)
                {
                    parameter = new EffectParameter();
                    m_parameters.Add(name, parameter);
                }
                return parameter;
            }
        }
    }

    /// <summary>
    /// One effect parameter; it keeps the last value set.
    /// </summary>
    public class EffectParameter
    {
        private object m_value;

        internal EffectParameter()
        {
        }

        internal object Value { get { return m_value; } }

        public void SetValue(Matrix value) { m_value = value; }
        public void SetValue(Texture value) { m_value = value; }
        public void SetValue(float value) { m_value = value; }
        public void SetValue(Vector3 value) { m_value = value; }
        public void SetValue(Vector4 value) { m_value = value; }
    }

    /// <summary>
    /// Technique of an effect, with its passes.
    /// </summary>
    public class EffectTechnique
    {
        private EffectPassCollection m_passes = new EffectPassCollection();

        internal EffectTechnique()
        {
        }

        public EffectPassCollection Passes { get { return m_passes; } }
    }

    /// <summary>
    /// Passes of a technique: always one.
    /// </summary>
    public class EffectPassCollection : IEnumerable<EffectPass>
    {
        private EffectPass[] m_passes = new EffectPass[] { new EffectPass() };

        internal EffectPassCollection()
        {
        }

        public EffectPass this[int index] { get { return m_passes[index]; } }

        public IEnumerator<EffectPass> GetEnumerator()
        {
            return ((IEnumerable<EffectPass>)m_passes).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_passes.GetEnumerator();
        }
    }

    /// <summary>
    /// One pass of a technique.
    /// </summary>
    public class EffectPass
    {
        internal EffectPass()
        {
        }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    /// <summary>
    /// The fixed-function effect; its settings are kept and nothing is drawn.
    /// </summary>
    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
        {
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public bool TextureEnabled { get; set; }
        public Texture2D Texture { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 SpecularColor { get; set; }
        public Vector3 EmissiveColor { get; set; }
    }
}
