// Stand-in for Microsoft's XNA framework: the graphics device layer. Textures keep their pixels
// in System.Drawing bitmaps, Clear and SpriteBatch paint the back buffer or the render target set;
// 3D work (effects, buffers, primitives, device states) is accepted and kept, and draws nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// GraphicsDevice owns a back buffer render target, which Reset rebuilds from the presentation
    /// size, raising each side to at least 1. CurrentTarget names either that back buffer or the
    /// render target that has been set, and Clear and SpriteBatch paint that texture. Texture holds
    /// the conversions between a bitmap and a Color array, which GetData, SetData and the scaled
    /// SpriteBatch path share. SpriteBatch takes its Graphics on the target at Begin and keeps it
    /// until End.
    /// </summary>
    public enum SurfaceFormat { Color = 0, Bgr565, Bgra5551, Bgra4444, Dxt1, Dxt3, Dxt5 }
    public enum DepthFormat { None, Depth16, Depth24, Depth24Stencil8 }
    public enum ImageFileFormat { Bmp, Jpg, Tga, Png, Dds }
    public enum CubeMapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }
    [Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }
    public enum PrimitiveType { TriangleList, TriangleStrip, LineList, LineStrip }
    public enum BufferUsage { None, WriteOnly }
    public enum SetDataOptions { None, Discard, NoOverwrite }
    public enum IndexElementSize { SixteenBits, ThirtyTwoBits }
    public enum GraphicsProfile { Reach, HiDef }
    public enum Blend { One, Zero, SourceColor, InverseSourceColor, SourceAlpha, InverseSourceAlpha, DestinationColor, InverseDestinationColor, DestinationAlpha, InverseDestinationAlpha }
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color, Byte4, Short2, Short4, NormalizedShort2, NormalizedShort4, HalfVector2, HalfVector4 }
    public enum VertexElementUsage { Position, Color, TextureCoordinate, Normal, Binormal, Tangent, BlendIndices, BlendWeight, Depth, Fog, PointSize, Sample, TessellateFactor }

    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public class DepthStencilState
    {
        public static readonly DepthStencilState Default = new DepthStencilState();
    }

    public class RasterizerState
    {
        public static readonly RasterizerState CullCounterClockwise = new RasterizerState();
    }

    public class GraphicsAdapter
    {
        public static GraphicsAdapter DefaultAdapter { get { return new GraphicsAdapter(); } }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth = 800;
        public int BackBufferHeight = 600;
        public SurfaceFormat BackBufferFormat = SurfaceFormat.Color;
        public DepthFormat DepthStencilFormat = DepthFormat.Depth24;
        public IntPtr DeviceWindowHandle;
    }

    public struct Viewport
    {
        public int X, Y, Width, Height;
        public float MinDepth, MaxDepth;
        public Viewport(int p_X, int p_Y, int p_Width, int p_Height) { X = p_X; Y = p_Y; Width = p_Width; Height = p_Height; MinDepth = 0; MaxDepth = 1; }
        public float AspectRatio { get { return Height == 0 ? 0 : (float)Width / Height; } }

        /// <summary>Projects a world position to screen pixels (Z is the depth, 0..1 in front of the camera).</summary>
        public Vector3 Project(Vector3 p_Source, Matrix p_Projection, Matrix p_View, Matrix p_World)
        {
            Matrix m = p_World * p_View * p_Projection;
            Vector3 v = Vector3.Transform(p_Source, m);
            float w = p_Source.X * m.M14 + p_Source.Y * m.M24 + p_Source.Z * m.M34 + m.M44;
            v /= w;
            return new Vector3((v.X + 1) * 0.5f * Width + X, (1 - v.Y) * 0.5f * Height + Y, v.Z * (MaxDepth - MinDepth) + MinDepth);
        }
    }

    public class GraphicsDevice : IDisposable
    {
        private RenderTarget2D m_BackBuffer;
        private RenderTarget2D m_RenderTarget;

        public PresentationParameters PresentationParameters { get; private set; }
        public Viewport Viewport { get; set; }
        /// <summary>
        /// This is always Reach here, because the profile passed to the constructor is ignored,
        /// whereas XNA reports the profile the device was created with.
        /// </summary>
        public GraphicsProfile GraphicsProfile { get { return GraphicsProfile.Reach; } }
        public DepthStencilState DepthStencilState { get; set; }
        public RasterizerState RasterizerState { get; set; }
        public IndexBuffer Indices { get; set; }
        public VertexBuffer VertexBuffer { get; private set; }
        /// <summary>Primitives handed to the draw calls since the device was made; nothing is rasterised.</summary>
        public int PrimitivesDrawn { get; private set; }

        public GraphicsDevice(GraphicsAdapter p_Adapter, GraphicsProfile p_Profile, PresentationParameters p_Params)
        {
            PresentationParameters = p_Params;
            DepthStencilState = DepthStencilState.Default;
            RasterizerState = RasterizerState.CullCounterClockwise;
            Reset();
        }

        internal void Reset()
        {
            m_BackBuffer = new RenderTarget2D(this, Math.Max(1, PresentationParameters.BackBufferWidth), Math.Max(1, PresentationParameters.BackBufferHeight));
            Viewport = new Viewport(0, 0, m_BackBuffer.Width, m_BackBuffer.Height);
        }

        internal Bitmap BackBuffer { get { return m_BackBuffer.Bitmap; } }
        internal Texture2D CurrentTarget { get { return m_RenderTarget ?? m_BackBuffer; } }

        public void Clear(Color p_Color)
        {
            using (System.Drawing.Graphics l_G = System.Drawing.Graphics.FromImage(CurrentTarget.Bitmap))
                l_G.Clear(System.Drawing.Color.FromArgb(p_Color.A, p_Color.R, p_Color.G, p_Color.B));
        }

        /// <summary>
        /// Only the colour is cleared here; the depth and stencil arguments are ignored because the
        /// stub keeps no depth or stencil buffer.
        /// </summary>
        public void Clear(ClearOptions p_Options, Color p_Color, float p_Depth, int p_Stencil)
        {
            if ((p_Options & ClearOptions.Target) != 0)
                Clear(p_Color);
        }

        public RenderTargetBinding[] GetRenderTargets()
        {
            return m_RenderTarget == null ? new RenderTargetBinding[0] : new[] { new RenderTargetBinding(m_RenderTarget) };
        }

        public void SetRenderTarget(RenderTarget2D p_Target)
        {
            m_RenderTarget = p_Target;
            Texture2D l_T = CurrentTarget;
            Viewport = new Viewport(0, 0, l_T.Width, l_T.Height);
        }

        public void SetRenderTargets(params RenderTargetBinding[] p_Targets)
        {
            SetRenderTarget(p_Targets == null || p_Targets.Length == 0 ? null : p_Targets[0].RenderTarget as RenderTarget2D);
        }

        public void SetVertexBuffer(VertexBuffer p_Buffer) { VertexBuffer = p_Buffer; }

        public void DrawIndexedPrimitives(PrimitiveType p_Type, int p_BaseVertex, int p_MinVertexIndex, int p_NumVertices, int p_StartIndex, int p_PrimitiveCount)
        {
            PrimitivesDrawn += p_PrimitiveCount;
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType p_Type, T[] p_Vertices, int p_VertexOffset, int p_NumVertices, int[] p_Indices, int p_IndexOffset, int p_PrimitiveCount) where T : struct
        {
            PrimitivesDrawn += p_PrimitiveCount;
        }

        /// <summary>
        /// This is empty here, whereas XNA's Dispose releases the device and marks it disposed.
        /// </summary>
        public void Dispose() { }
    }

    public struct RenderTargetBinding
    {
        private Texture m_Target;
        public RenderTargetBinding(RenderTarget2D p_Target) { m_Target = p_Target; }
        public Texture RenderTarget { get { return m_Target; } }
        public static implicit operator RenderTargetBinding(RenderTarget2D p_Target) { return new RenderTargetBinding(p_Target); }
    }

    public abstract class GraphicsResource : IDisposable
    {
        public GraphicsDevice GraphicsDevice { get; internal set; }
        public virtual void Dispose() { }
    }

    public abstract class Texture : GraphicsResource
    {
        public SurfaceFormat Format { get; protected set; }

        internal static Bitmap NewBitmap(int p_Width, int p_Height)
        {
            return new Bitmap(p_Width, p_Height, PixelFormat.Format32bppArgb);
        }

        internal static Color[] ReadPixels(Bitmap p_Bitmap)
        {
            BitmapData l_Data = p_Bitmap.LockBits(new System.Drawing.Rectangle(0, 0, p_Bitmap.Width, p_Bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] l_Raw = new int[p_Bitmap.Width * p_Bitmap.Height];
            for (int y = 0; y < p_Bitmap.Height; y++)
                Marshal.Copy(l_Data.Scan0 + y * l_Data.Stride, l_Raw, y * p_Bitmap.Width, p_Bitmap.Width);
            p_Bitmap.UnlockBits(l_Data);
            Color[] l_Pixels = new Color[l_Raw.Length];
            for (int i = 0; i < l_Raw.Length; i++)
            {
                uint v = (uint)l_Raw[i];
                l_Pixels[i] = new Color((int)(v >> 16 & 0xFF), (int)(v >> 8 & 0xFF), (int)(v & 0xFF), (int)(v >> 24));
            }
            return l_Pixels;
        }

        internal static void WritePixels(Bitmap p_Bitmap, Color[] p_Pixels, int p_Start)
        {
            int[] l_Raw = new int[p_Bitmap.Width * p_Bitmap.Height];
            for (int i = 0; i < l_Raw.Length && i + p_Start < p_Pixels.Length; i++)
            {
                Color c = p_Pixels[i + p_Start];
                l_Raw[i] = c.A << 24 | c.R << 16 | c.G << 8 | c.B;
            }
            BitmapData l_Data = p_Bitmap.LockBits(new System.Drawing.Rectangle(0, 0, p_Bitmap.Width, p_Bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < p_Bitmap.Height; y++)
                Marshal.Copy(l_Raw, y * p_Bitmap.Width, l_Data.Scan0 + y * l_Data.Stride, p_Bitmap.Width);
            p_Bitmap.UnlockBits(l_Data);
        }

        /// <summary>
        /// Only Color arrays pass here, whereas XNA also accepts other element types whose size
        /// matches the surface format, such as uint for Color.
        /// </summary>
        internal static Color[] AsColors<T>(T[] p_Data)
        {
            Color[] l_Colors = p_Data as Color[];
            if (l_Colors == null)
                throw new InvalidOperationException("The stand-in keeps textures in the Color format only.");
            return l_Colors;
        }
    }

    public class Texture2D : Texture
    {
        internal Bitmap Bitmap;

        public Texture2D(GraphicsDevice p_Device, int p_Width, int p_Height) : this(p_Device, p_Width, p_Height, false, SurfaceFormat.Color) { }

        /// <summary>
        /// Mipmaps and the surface format are not honoured here: Format is stored, but the pixels
        /// are always one 32-bit ARGB bitmap with a single level. XNA builds the mip chain and
        /// keeps the given format.
        /// </summary>
        public Texture2D(GraphicsDevice p_Device, int p_Width, int p_Height, bool p_MipMap, SurfaceFormat p_Format)
        {
            if (p_Width <= 0 || p_Height <= 0)
                throw new ArgumentOutOfRangeException("p_Width");
            GraphicsDevice = p_Device;
            Format = p_Format;
            Bitmap = NewBitmap(p_Width, p_Height);
        }

        public int Width { get { return Bitmap.Width; } }
        public int Height { get { return Bitmap.Height; } }
        public Rectangle Bounds { get { return new Rectangle(0, 0, Width, Height); } }

        public void GetData<T>(T[] p_Data) where T : struct
        {
            Color[] l_Out = AsColors(p_Data);
            Color[] l_Pixels = ReadPixels(Bitmap);
            Array.Copy(l_Pixels, l_Out, Math.Min(l_Pixels.Length, l_Out.Length));
        }

        public void SetData<T>(T[] p_Data) where T : struct
        {
            WritePixels(Bitmap, AsColors(p_Data), 0);
        }

        public static Texture2D FromStream(GraphicsDevice p_Device, Stream p_Stream)
        {
            using (Bitmap l_Image = new Bitmap(p_Stream))
            {
                Texture2D l_Texture = new Texture2D(p_Device, l_Image.Width, l_Image.Height);
                using (System.Drawing.Graphics l_G = System.Drawing.Graphics.FromImage(l_Texture.Bitmap))
                    l_G.DrawImage(l_Image, 0, 0, l_Image.Width, l_Image.Height);
                return l_Texture;
            }
        }

        private void SaveAs(Stream p_Stream, int p_Width, int p_Height, ImageFormat p_Format)
        {
            using (Bitmap l_Out = new Bitmap(Bitmap, p_Width, p_Height))
                l_Out.Save(p_Stream, p_Format);
        }

        public void SaveAsPng(Stream p_Stream, int p_Width, int p_Height) { SaveAs(p_Stream, p_Width, p_Height, ImageFormat.Png); }
        public void SaveAsJpeg(Stream p_Stream, int p_Width, int p_Height) { SaveAs(p_Stream, p_Width, p_Height, ImageFormat.Jpeg); }

        /// <summary>XNA 3.1's Save, kept for the 3.1 viewer.</summary>
        public void Save(string p_Path, ImageFileFormat p_Format)
        {
            // Tga and Dds requests are written as PNG here, whereas XNA 3.1 writes the format
            // asked for.
            ImageFormat l_Format = p_Format == ImageFileFormat.Jpg ? ImageFormat.Jpeg : (p_Format == ImageFileFormat.Bmp ? ImageFormat.Bmp : ImageFormat.Png);
            using (FileStream l_Stream = new FileStream(p_Path, FileMode.Create))
                SaveAs(l_Stream, Width, Height, l_Format);
        }
    }

    public class RenderTarget2D : Texture2D
    {
        public RenderTarget2D(GraphicsDevice p_Device, int p_Width, int p_Height) : base(p_Device, p_Width, p_Height) { }
        /// <summary>
        /// The depth format is ignored, so no depth buffer is made for the target, unlike XNA.
        /// </summary>
        public RenderTarget2D(GraphicsDevice p_Device, int p_Width, int p_Height, bool p_MipMap, SurfaceFormat p_Format, DepthFormat p_Depth)
            : base(p_Device, p_Width, p_Height, p_MipMap, p_Format) { }
    }

    public class TextureCube : Texture
    {
        private Bitmap[] m_Faces = new Bitmap[6];

        public TextureCube(GraphicsDevice p_Device, int p_Size, bool p_MipMap, SurfaceFormat p_Format)
        {
            GraphicsDevice = p_Device;
            Format = p_Format;
            for (int i = 0; i < 6; i++)
                m_Faces[i] = NewBitmap(p_Size, p_Size);
        }

        public int Size { get { return m_Faces[0].Width; } }

        public void GetData<T>(CubeMapFace p_Face, T[] p_Data) where T : struct
        {
            Color[] l_Out = AsColors(p_Data);
            Color[] l_Pixels = ReadPixels(m_Faces[(int)p_Face]);
            Array.Copy(l_Pixels, l_Out, Math.Min(l_Pixels.Length, l_Out.Length));
        }

        public void SetData<T>(CubeMapFace p_Face, T[] p_Data) where T : struct
        {
            WritePixels(m_Faces[(int)p_Face], AsColors(p_Data), 0);
        }
    }

    public class SpriteFont
    {
        internal Dictionary<char, Rectangle> m_Glyphs = new Dictionary<char, Rectangle>();
        public Texture2D Texture { get; internal set; }
        public int LineSpacing { get; set; }
        public float Spacing { get; set; }
        public char? DefaultCharacter { get; set; }
        public System.Collections.ObjectModel.ReadOnlyCollection<char> Characters { get { return m_Glyphs.Keys.ToList().AsReadOnly(); } }

        internal void Check(string p_Text)
        {
            foreach (char c in p_Text)
                if (c != '\n' && c != '\r' && !m_Glyphs.ContainsKey(c) && DefaultCharacter == null)
                    throw new ArgumentException("The character '" + c + "' (0x" + ((int)c).ToString("x4") + ") is not available in this SpriteFont.", "text");
        }

        internal Font MakeFont()
        {
            // Text is drawn with a generic sans-serif system font sized to three quarters of
            // LineSpacing in pixels (LineSpacing 20 gives 15). It is not drawn from the glyph
            // rectangles in Texture as in XNA, so Spacing and glyph widths play no part.
            return new Font(FontFamily.GenericSansSerif, Math.Max(1, LineSpacing) * 0.75f, GraphicsUnit.Pixel);
        }
    }

    public class SpriteBatch : GraphicsResource
    {
        private System.Drawing.Graphics m_G;

        public SpriteBatch(GraphicsDevice p_Device)
        {
            if (p_Device == null)
                throw new ArgumentNullException("p_Device");
            GraphicsDevice = p_Device;
        }

        public void Begin()
        {
            if (m_G != null)
                throw new InvalidOperationException("End must be called before Begin can be called again.");
            // XNA queues sprites and draws them to the target at End. Here each Draw paints at
            // once onto the target that was current at Begin, so a render target set between Begin
            // and End is not used.
            m_G = System.Drawing.Graphics.FromImage(GraphicsDevice.CurrentTarget.Bitmap);
        }

        public void End()
        {
            if (m_G == null)
                throw new InvalidOperationException("Begin must be called before End can be called.");
            m_G.Dispose();
            m_G = null;
        }

        private System.Drawing.Graphics Target
        {
            get
            {
                if (m_G == null)
                    throw new InvalidOperationException("Begin must be called before Draw can be called.");
                return m_G;
            }
        }

        public void Draw(Texture2D p_Texture, Rectangle p_Dest, Color p_Tint) { Draw(p_Texture, p_Dest, null, p_Tint); }

        public void Draw(Texture2D p_Texture, Vector2 p_Position, Color p_Tint)
        {
            // The position is truncated to whole pixels here, whereas XNA keeps sub-pixel float
            // positions.
            Draw(p_Texture, new Rectangle((int)p_Position.X, (int)p_Position.Y, p_Texture.Width, p_Texture.Height), null, p_Tint);
        }

        public void Draw(Texture2D p_Texture, Rectangle p_Dest, Rectangle? p_Source, Color p_Tint)
        {
            if (p_Texture == null)
                throw new ArgumentNullException("texture");
            System.Drawing.Graphics l_G = Target;
            if (p_Dest.Width == 0 || p_Dest.Height == 0)
                return;
            Rectangle l_Src = p_Source ?? p_Texture.Bounds;
            if (l_Src.Width == p_Dest.Width && l_Src.Height == p_Dest.Height && p_Tint == Color.White)
            {
                // Neither scaled nor tinted: copied as it is, without reading the pixels.
                l_G.DrawImage(p_Texture.Bitmap, new System.Drawing.Rectangle(p_Dest.X, p_Dest.Y, p_Dest.Width, p_Dest.Height), l_Src.X, l_Src.Y, l_Src.Width, l_Src.Height, GraphicsUnit.Pixel);
                return;
            }
            if (l_Src.Width == 1 && l_Src.Height == 1)
            {
                // One texel over the whole rectangle: filled with its tinted colour.
                System.Drawing.Color c = p_Texture.Bitmap.GetPixel(l_Src.X, l_Src.Y);
                using (SolidBrush l_Brush = new SolidBrush(System.Drawing.Color.FromArgb(c.A * p_Tint.A / 255, c.R * p_Tint.R / 255, c.G * p_Tint.G / 255, c.B * p_Tint.B / 255)))
                    l_G.FillRectangle(l_Brush, p_Dest.X, p_Dest.Y, p_Dest.Width, p_Dest.Height);
                return;
            }
            // Scaled by hand, nearest pixel first, then tinted, as libgdiplus blends when it scales.
            Texture2D l_Target = GraphicsDevice.CurrentTarget;
            int l_Left = Math.Max(0, p_Dest.X), l_Top = Math.Max(0, p_Dest.Y);
            int l_Right = Math.Min(l_Target.Width, p_Dest.Right), l_Bottom = Math.Min(l_Target.Height, p_Dest.Bottom);
            if (l_Right <= l_Left || l_Bottom <= l_Top)
                return;
            Color[] l_In = Texture.ReadPixels(p_Texture.Bitmap);
            Color[] l_Out = new Color[(l_Right - l_Left) * (l_Bottom - l_Top)];
            for (int y = l_Top; y < l_Bottom; y++)
            {
                int l_SrcY = l_Src.Y + (int)((long)(y - p_Dest.Y) * l_Src.Height / p_Dest.Height);
                for (int x = l_Left; x < l_Right; x++)
                {
                    Color c = l_In[l_SrcY * p_Texture.Width + l_Src.X + (int)((long)(x - p_Dest.X) * l_Src.Width / p_Dest.Width)];
                    l_Out[(y - l_Top) * (l_Right - l_Left) + x - l_Left] = new Color(c.R * p_Tint.R / 255, c.G * p_Tint.G / 255, c.B * p_Tint.B / 255, c.A * p_Tint.A / 255);
                }
            }
            using (Bitmap l_Scaled = Texture.NewBitmap(l_Right - l_Left, l_Bottom - l_Top))
            {
                Texture.WritePixels(l_Scaled, l_Out, 0);
                l_G.DrawImageUnscaled(l_Scaled, l_Left, l_Top);
            }
        }

        public void DrawString(SpriteFont p_Font, string p_Text, Vector2 p_Position, Color p_Color)
        {
            if (p_Font == null)
                throw new ArgumentNullException("spriteFont");
            if (p_Text == null)
                throw new ArgumentNullException("text");
            System.Drawing.Graphics l_G = Target;
            p_Font.Check(p_Text);
            using (Font l_Font = p_Font.MakeFont())
            using (SolidBrush l_Brush = new SolidBrush(System.Drawing.Color.FromArgb(p_Color.A, p_Color.R, p_Color.G, p_Color.B)))
            {
                string[] l_Lines = p_Text.Replace("\r", "").Split('\n');
                for (int i = 0; i < l_Lines.Length; i++)
                    l_G.DrawString(l_Lines[i], l_Font, l_Brush, p_Position.X, p_Position.Y + i * p_Font.LineSpacing);
            }
        }
    }

    public struct VertexElement
    {
        public int Offset;
        public VertexElementFormat VertexElementFormat;
        public VertexElementUsage VertexElementUsage;
        public int UsageIndex;
        public VertexElement(int p_Offset, VertexElementFormat p_Format, VertexElementUsage p_Usage, int p_UsageIndex)
        {
            Offset = p_Offset; VertexElementFormat = p_Format; VertexElementUsage = p_Usage; UsageIndex = p_UsageIndex;
        }
    }

    public class VertexDeclaration : GraphicsResource
    {
        private VertexElement[] m_Elements;
        public int VertexStride { get; private set; }

        public VertexDeclaration(params VertexElement[] p_Elements) : this(Stride(p_Elements), p_Elements) { }

        public VertexDeclaration(int p_Stride, params VertexElement[] p_Elements)
        {
            VertexStride = p_Stride;
            m_Elements = (VertexElement[])p_Elements.Clone();
        }

        private static int Stride(VertexElement[] p_Elements)
        {
            int l_Max = 0;
            foreach (VertexElement e in p_Elements)
            {
                int l_Size = e.VertexElementFormat == VertexElementFormat.Vector4 || e.VertexElementFormat == VertexElementFormat.Short4 || e.VertexElementFormat == VertexElementFormat.NormalizedShort4 ? 16
                    : e.VertexElementFormat == VertexElementFormat.Vector3 ? 12 : e.VertexElementFormat == VertexElementFormat.Vector2 || e.VertexElementFormat == VertexElementFormat.HalfVector4 ? 8 : 4;
                l_Max = Math.Max(l_Max, e.Offset + l_Size);
            }
            return l_Max;
        }
    }

    public interface IVertexType
    {
        VertexDeclaration VertexDeclaration { get; }
    }

    public struct VertexPositionNormalTexture : IVertexType
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));
        public VertexPositionNormalTexture(Vector3 p_Position, Vector3 p_Normal, Vector2 p_TexCoord) { Position = p_Position; Normal = p_Normal; TextureCoordinate = p_TexCoord; }
        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }

    /// <summary>Keeps the elements set, by index, so that GetData gives them back.</summary>
    public class VertexBuffer : GraphicsResource
    {
        protected Array m_Data;
        public int VertexCount { get; private set; }
        public VertexDeclaration VertexDeclaration { get; private set; }
        public BufferUsage BufferUsage { get; private set; }

        public VertexBuffer(GraphicsDevice p_Device, Type p_VertexType, int p_Count, BufferUsage p_Usage)
            : this(p_Device, ((IVertexType)Activator.CreateInstance(p_VertexType)).VertexDeclaration, p_Count, p_Usage) { }

        public VertexBuffer(GraphicsDevice p_Device, VertexDeclaration p_Declaration, int p_Count, BufferUsage p_Usage)
        {
            GraphicsDevice = p_Device;
            VertexDeclaration = p_Declaration;
            VertexCount = p_Count;
            BufferUsage = p_Usage;
        }

        private T[] Storage<T>()
        {
            if (!(m_Data is T[]))
                m_Data = new T[VertexCount];
            return (T[])m_Data;
        }

        public void SetData<T>(T[] p_Data) where T : struct { SetData(0, p_Data, 0, p_Data.Length, 0); }

        public void SetData<T>(int p_OffsetInBytes, T[] p_Data, int p_StartIndex, int p_ElementCount, int p_VertexStride) where T : struct
        {
            int l_First = p_VertexStride > 0 ? p_OffsetInBytes / p_VertexStride : 0;
            if (l_First + p_ElementCount > VertexCount || p_StartIndex + p_ElementCount > p_Data.Length)
                throw new ArgumentOutOfRangeException("p_ElementCount");
            Array.Copy(p_Data, p_StartIndex, Storage<T>(), l_First, p_ElementCount);
        }

    }

    public class DynamicVertexBuffer : VertexBuffer
    {
        public DynamicVertexBuffer(GraphicsDevice p_Device, VertexDeclaration p_Declaration, int p_Count, BufferUsage p_Usage)
            : base(p_Device, p_Declaration, p_Count, p_Usage) { }

        /// <summary>
        /// This is always false here, whereas XNA reports true after the device loses its contents.
        /// </summary>
        public bool IsContentLost { get { return false; } }

        /// <summary>
        /// The options are ignored, so Discard and NoOverwrite behave as a plain SetData.
        /// </summary>
        public void SetData<T>(int p_OffsetInBytes, T[] p_Data, int p_StartIndex, int p_ElementCount, int p_VertexStride, SetDataOptions p_Options) where T : struct
        {
            SetData(p_OffsetInBytes, p_Data, p_StartIndex, p_ElementCount, p_VertexStride);
        }
    }

    public class IndexBuffer : GraphicsResource
    {
        private Array m_Data;
        public int IndexCount { get; private set; }
        public IndexElementSize IndexElementSize { get; private set; }

        public IndexBuffer(GraphicsDevice p_Device, IndexElementSize p_Size, int p_Count, BufferUsage p_Usage)
        {
            GraphicsDevice = p_Device;
            IndexElementSize = p_Size;
            IndexCount = p_Count;
        }

        public void SetData<T>(T[] p_Data) where T : struct
        {
            if (p_Data.Length > IndexCount)
                throw new ArgumentOutOfRangeException("p_Data");
            m_Data = (T[])p_Data.Clone();
        }

    }
}
