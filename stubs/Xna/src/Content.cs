// Stand-in for Microsoft's XNA framework: the content manager. It reads uncompressed XNB files of
// format 4 (XNA 3.1) and 5 (XNA 4.0) and picks each object's reader from the file's type reader
// names; what no caller reads stays unread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string p_Message) : base(p_Message) { }
        public ContentLoadException(string p_Message, Exception p_Inner) : base(p_Message, p_Inner) { }
    }

    public class ContentManager : IDisposable
    {
        private Dictionary<string, object> m_Loaded = new Dictionary<string, object>();

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        public ContentManager(IServiceProvider p_Services) : this(p_Services, "") { }

        public ContentManager(IServiceProvider p_Services, string p_Root)
        {
            if (p_Services == null)
                throw new ArgumentNullException("serviceProvider");
            ServiceProvider = p_Services;
            RootDirectory = p_Root ?? "";
        }

        internal string FilePath(string p_Name)
        {
            string l_Root = RootDirectory.Replace('\\', '/');
            if (!Path.IsPathRooted(l_Root))
                l_Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, l_Root);
            return Path.Combine(l_Root, p_Name.Replace('\\', '/') + ".xnb");
        }

        public virtual T Load<T>(string p_Name)
        {
            if (string.IsNullOrEmpty(p_Name))
                throw new ArgumentNullException("assetName");
            object l_Asset;
            bool l_Cached;
            // A game may load on a second thread while it draws.
            lock (m_Loaded)
                l_Cached = m_Loaded.TryGetValue(p_Name, out l_Asset);
            if (!l_Cached)
            {
                string l_Path = FilePath(p_Name);
                if (!File.Exists(l_Path))
                    throw new ContentLoadException("Error loading \"" + p_Name + "\". File not found.");
                try
                {
                    using (ContentReader l_Reader = new ContentReader(this, File.OpenRead(l_Path), p_Name))
                        l_Asset = l_Reader.ReadAsset();
                }
                catch (ContentLoadException)
                {
                    throw;
                }
                catch (Exception l_Ex)
                {
                    throw new ContentLoadException("Error loading \"" + p_Name + "\". " + l_Ex.Message, l_Ex);
                }
            }
            if (!(l_Asset is T))
                throw new ContentLoadException("Error loading \"" + p_Name + "\". File contains " + (l_Asset == null ? "null" : l_Asset.GetType().FullName) + " but trying to load as " + typeof(T).FullName + ".");
            lock (m_Loaded)
                m_Loaded[p_Name] = l_Asset;
            return (T)l_Asset;
        }

        /// <summary>
        /// This stub only forgets the cached assets; XNA's Unload also disposes every loaded asset
        /// that is IDisposable.
        /// </summary>
        public virtual void Unload() { m_Loaded.Clear(); }
        public void Dispose() { Unload(); }
    }

    public sealed class ContentReader : BinaryReader
    {
        private delegate object ReadFunc(ContentReader p_Input);

        private List<ReadFunc> m_Readers = new List<ReadFunc>();
        private List<bool> m_ReaderIsValue = new List<bool>();
        private List<KeyValuePair<int, Action<object>>> m_Fixups = new List<KeyValuePair<int, Action<object>>>();
        private int m_Version;

        public ContentManager ContentManager { get; private set; }
        public string AssetName { get; private set; }
        internal GraphicsDevice Device
        {
            get
            {
                IGraphicsDeviceService l_Service = ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                return l_Service == null ? null : l_Service.GraphicsDevice;
            }
        }

        internal ContentReader(ContentManager p_Manager, Stream p_Stream, string p_Name) : base(p_Stream, Encoding.UTF8)
        {
            ContentManager = p_Manager;
            AssetName = p_Name;
        }

        private ContentLoadException Error(string p_Message)
        {
            return new ContentLoadException("Error loading \"" + AssetName + "\". " + p_Message);
        }

        internal object ReadAsset()
        {
            byte[] l_Magic = ReadBytes(3);
            if (l_Magic.Length < 3 || l_Magic[0] != 'X' || l_Magic[1] != 'N' || l_Magic[2] != 'B')
                throw Error("Bad XNB magic.");
            ReadByte(); // platform
            m_Version = ReadByte();
            int l_Flags = ReadByte();
            // This stub also accepts format 4 and reads it with XNA 3.1 layouts, whereas XNA 4.0's
            // ContentManager loads only format 5.
            if (m_Version != 4 && m_Version != 5)
                throw Error("Unsupported XNB format version " + m_Version + ".");
            // This stub rejects compressed files, which XNA 4.0 decompresses and loads.
            if ((l_Flags & 0x80) != 0)
                throw Error("Compressed XNB files are not supported.");
            // This stub rejects every HiDef file as if the device were always Reach; XNA 4.0 loads
            // HiDef content on a HiDef device.
            if (m_Version == 5 && (l_Flags & 0x01) != 0)
                throw Error("This file was compiled for the HiDef profile, and cannot be loaded into a Reach GraphicsDevice.");
            if (ReadUInt32() != BaseStream.Length)
                throw Error("Bad XNB file size.");

            int l_ReaderCount = Read7BitEncodedInt();
            for (int i = 0; i < l_ReaderCount; i++)
            {
                string l_Name = ReadString();
                ReadInt32();
                bool l_IsValue;
                m_Readers.Add(FindReader(l_Name, out l_IsValue));
                m_ReaderIsValue.Add(l_IsValue);
            }
            int l_SharedCount = Read7BitEncodedInt();
            object l_Asset = ReadObject<object>();
            object[] l_Shared = new object[l_SharedCount];
            for (int i = 0; i < l_SharedCount; i++)
                l_Shared[i] = ReadObject<object>();
            foreach (KeyValuePair<int, Action<object>> l_Fixup in m_Fixups)
                l_Fixup.Value(l_Shared[l_Fixup.Key]);
            return l_Asset;
        }

        public T ReadObject<T>()
        {
            int l_Index = Read7BitEncodedInt();
            if (l_Index == 0)
                return default(T);
            if (l_Index > m_Readers.Count)
                throw Error("Bad type reader index.");
            object l_Value = m_Readers[l_Index - 1](this);
            if (l_Value != null && !(l_Value is T))
                throw Error("Expected " + typeof(T).Name + " but read " + l_Value.GetType().Name + ".");
            return (T)l_Value;
        }

        public void ReadSharedResource<T>(Action<T> p_Fixup)
        {
            int l_Id = Read7BitEncodedInt();
            if (l_Id > 0)
                m_Fixups.Add(new KeyValuePair<int, Action<object>>(l_Id - 1, o => p_Fixup((T)o)));
        }

        public T ReadExternalReference<T>()
        {
            string l_Name = ReadString();
            if (l_Name == "")
                return default(T);
            string l_Dir = Path.GetDirectoryName(AssetName.Replace('\\', '/'));
            return ContentManager.Load<T>(string.IsNullOrEmpty(l_Dir) ? l_Name : l_Dir + "/" + l_Name);
        }

        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }

        public Matrix ReadMatrix()
        {
            float[] m = new float[16];
            for (int i = 0; i < 16; i++)
                m[i] = ReadSingle();
            return new Matrix(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]);
        }

        private Rectangle ReadRectangle() { return new Rectangle(ReadInt32(), ReadInt32(), ReadInt32(), ReadInt32()); }

        #region Readers
        /// <summary>
        /// Picks the reader from a type reader name such as
        /// "Microsoft.Xna.Framework.Content.ListReader`1[[System.Char, mscorlib]], Microsoft.Xna.Framework".
        /// </summary>
        private ReadFunc FindReader(string p_Name, out bool p_IsValue)
        {
            int l_Generic = p_Name.IndexOf("[[");
            string l_Base = l_Generic >= 0 ? p_Name.Substring(0, l_Generic) : p_Name.Split(',')[0];
            l_Base = l_Base.Substring(l_Base.LastIndexOf('.') + 1);
            p_IsValue = true;
            switch (l_Base)
            {
                case "Int32Reader": return r => r.ReadInt32();
                case "SingleReader": return r => r.ReadSingle();
                case "BooleanReader": return r => r.ReadBoolean();
                case "CharReader": return r => r.ReadChar();
                case "RectangleReader": return r => r.ReadRectangle();
                case "Vector3Reader": return r => r.ReadVector3();
                case "MatrixReader": return r => r.ReadMatrix();
            }
            p_IsValue = false;
            switch (l_Base)
            {
                case "StringReader": return r => r.ReadString();
                case "Texture2DReader": return r => r.ReadTexture2D();
                case "TextureCubeReader": return r => r.ReadTextureCube();
                case "SpriteFontReader": return r => r.ReadSpriteFont();
                case "ModelReader": return r => r.ReadModel();
                case "EffectReader": return r => new Effect(r.Device, r.ReadBytes(r.ReadInt32()));
                case "BasicEffectReader": return r => r.ReadBasicEffect();
                case "VertexDeclarationReader": return r => r.ReadVertexDeclaration();
                case "VertexBufferReader": return r => r.ReadVertexBuffer();
                case "IndexBufferReader": return r => r.ReadIndexBuffer();
                case "SoundEffectReader": return r => r.ReadSoundEffect();
                case "SongReader": return r => new Song(r.ReadString(), TimeSpan.FromMilliseconds(r.ReadObject<int>()));
                case "ListReader`1":
                    string l_Element = p_Name.Substring(l_Generic + 2).Split(',', ']')[0];
                    l_Element = l_Element.Substring(l_Element.LastIndexOf('.') + 1);
                    if (l_Element == "Rectangle") return r => r.ReadList(r.ReadRectangle);
                    if (l_Element == "Char") return r => r.ReadList(r.ReadChar);
                    if (l_Element == "Vector3") return r => r.ReadList(r.ReadVector3);
                    break;
            }
            // In this stub an unknown reader fails only when an object of that type is read, so a
            // file whose unknown types are never reached still loads. XNA fails while reading the
            // type reader list.
            return r => { throw r.Error("No reader for type reader " + p_Name + "."); };
        }

        private List<T> ReadList<T>(Func<T> p_ReadElement)
        {
            int l_Count = ReadInt32();
            List<T> l_List = new List<T>(l_Count);
            for (int i = 0; i < l_Count; i++)
                l_List.Add(p_ReadElement());
            return l_List;
        }

        /// <summary>Colour pixels: XNA 3.1 stores them as B,G,R,A and 4.0 as R,G,B,A.</summary>
        private Color[] ReadColorLevel(int p_Count)
        {
            int l_Size = ReadInt32();
            if (l_Size != p_Count * 4)
                throw Error("Bad texture data size.");
            byte[] l_Data = ReadBytes(l_Size);
            Color[] l_Pixels = new Color[p_Count];
            for (int i = 0; i < p_Count; i++)
                l_Pixels[i] = m_Version == 4 ? new Color(l_Data[i * 4 + 2], l_Data[i * 4 + 1], l_Data[i * 4], l_Data[i * 4 + 3])
                                             : new Color(l_Data[i * 4], l_Data[i * 4 + 1], l_Data[i * 4 + 2], l_Data[i * 4 + 3]);
            return l_Pixels;
        }

        private void ReadSurfaceFormat()
        {
            // This stub reads only Color surfaces; XNA also loads DXT and other packed formats.
            int l_Format = ReadInt32();
            // SurfaceFormat.Color is 1 in XNA 3.1's enumeration and 0 in 4.0's.
            if (l_Format != (m_Version == 4 ? 1 : 0))
                throw Error("Surface format " + l_Format + " is not supported by the stand-in (Color only).");
        }

        /// <summary>
        /// In this stub mip levels after the first are read and dropped, so every texture has one
        /// level; XNA keeps them.
        /// </summary>
        private void SkipLevels(int p_Levels)
        {
            for (int i = 1; i < p_Levels; i++)
                ReadBytes(ReadInt32());
        }

        private Texture2D ReadTexture2D()
        {
            ReadSurfaceFormat();
            int l_Width = ReadInt32(), l_Height = ReadInt32(), l_Levels = ReadInt32();
            Texture2D l_Texture = new Texture2D(Device, l_Width, l_Height);
            l_Texture.SetData(ReadColorLevel(l_Width * l_Height));
            SkipLevels(l_Levels);
            return l_Texture;
        }

        private TextureCube ReadTextureCube()
        {
            ReadSurfaceFormat();
            int l_Size = ReadInt32(), l_Levels = ReadInt32();
            TextureCube l_Cube = new TextureCube(Device, l_Size, false, SurfaceFormat.Color);
            for (int f = 0; f < 6; f++)
            {
                l_Cube.SetData((CubeMapFace)f, ReadColorLevel(l_Size * l_Size));
                SkipLevels(l_Levels);
            }
            return l_Cube;
        }

        private SpriteFont ReadSpriteFont()
        {
            SpriteFont l_Font = new SpriteFont();
            l_Font.Texture = ReadObject<Texture2D>();
            List<Rectangle> l_Glyphs = ReadObject<List<Rectangle>>();
            // This stub reads the cropping rectangles here and the kerning list below and discards
            // both; XNA's SpriteFont uses them to place glyphs.
            ReadObject<List<Rectangle>>();
            List<char> l_Chars = ReadObject<List<char>>();
            l_Font.LineSpacing = ReadInt32();
            l_Font.Spacing = ReadSingle();
            ReadObject<List<Vector3>>();
            if (ReadBoolean())
                l_Font.DefaultCharacter = ReadChar();
            for (int i = 0; i < l_Chars.Count; i++)
                l_Font.m_Glyphs[l_Chars[i]] = l_Glyphs[i];
            return l_Font;
        }

        private int ReadBoneReference(int p_BoneCount)
        {
            int l_Ref = p_BoneCount < 255 ? ReadByte() : ReadInt32();
            return l_Ref - 1;
        }

        private Model ReadModel()
        {
            Model l_Model = new Model();
            int l_BoneCount = ReadInt32();
            for (int i = 0; i < l_BoneCount; i++)
                l_Model.Bones.Add(new ModelBone { Index = i, Name = ReadObject<string>(), Transform = ReadMatrix() });
            foreach (ModelBone l_Bone in l_Model.Bones)
            {
                int l_Parent = ReadBoneReference(l_BoneCount);
                if (l_Parent >= 0)
                    l_Bone.Parent = l_Model.Bones[l_Parent];
                int l_Children = ReadInt32();
                for (int c = 0; c < l_Children; c++)
                    l_Bone.Children.Add(l_Model.Bones[ReadBoneReference(l_BoneCount)]);
            }
            // XNA 3.1 lists the vertex declarations, gives each mesh its buffers and each part a
            // stream offset and a declaration index; 4.0 gives each part shared buffers.
            bool l_Xna31 = m_Version == 4;
            for (int d = l_Xna31 ? ReadInt32() : 0; d > 0; d--)
                ReadObject<VertexDeclaration>();
            int l_MeshCount = ReadInt32();
            for (int m = 0; m < l_MeshCount; m++)
            {
                ModelMesh l_Mesh = new ModelMesh { m_Device = Device, Name = ReadObject<string>() };
                l_Mesh.ParentBone = l_Model.Bones[ReadBoneReference(l_BoneCount)];
                l_Mesh.BoundingSphere = new BoundingSphere(ReadVector3(), ReadSingle());
                VertexBuffer l_Vertices = l_Xna31 ? ReadObject<VertexBuffer>() : null;
                IndexBuffer l_Indices = l_Xna31 ? ReadObject<IndexBuffer>() : null;
                l_Mesh.Tag = ReadObject<object>();
                int l_PartCount = ReadInt32();
                for (int p = 0; p < l_PartCount; p++)
                {
                    int l_StreamOffset = l_Xna31 ? ReadInt32() : 0;
                    ModelMeshPart l_Part = new ModelMeshPart { ParentMesh = l_Mesh, VertexBuffer = l_Vertices, IndexBuffer = l_Indices, VertexOffset = ReadInt32(), NumVertices = ReadInt32(), StartIndex = ReadInt32(), PrimitiveCount = ReadInt32() };
                    int l_Declaration = l_Xna31 ? ReadInt32() : 0;
                    l_Part.Tag = ReadObject<object>();
                    if (!l_Xna31)
                    {
                        ReadSharedResource<VertexBuffer>(v => l_Part.VertexBuffer = v);
                        ReadSharedResource<IndexBuffer>(i => l_Part.IndexBuffer = i);
                    }
                    ReadSharedResource<Effect>(e => l_Part.Effect = e);
                    l_Mesh.MeshParts.Add(l_Part);
                }
                l_Model.Meshes.Add(l_Mesh);
            }
            int l_Root = ReadBoneReference(l_BoneCount);
            l_Model.Root = l_Root >= 0 ? l_Model.Bones[l_Root] : null;
            l_Model.Tag = ReadObject<object>();
            return l_Model;
        }

        /// <summary>
        /// XNA 3.1's declaration: per element a stream, offset, format, method, usage and usage
        /// index. Its formats and usages are numbered otherwise than 4.0's, and no caller reads
        /// them, so the stand-in keeps none.
        /// </summary>
        private VertexDeclaration ReadVertexDeclaration()
        {
            ReadBytes(ReadInt32() * 8);
            return new VertexDeclaration(0);
        }

        private VertexBuffer ReadVertexBuffer()
        {
            // XNA 3.1's vertex buffer is plain bytes, kept as one-byte vertices: the model's
            // declarations say how to read them.
            if (m_Version == 4)
            {
                int l_Bytes = ReadInt32();
                // This stub reads the vertex bytes and never puts them into the buffer; XNA's
                // reader fills the buffer from the file.
                ReadBytes(l_Bytes);
                return new VertexBuffer(Device, new VertexDeclaration(1), l_Bytes, BufferUsage.None);
            }
            int l_Stride = ReadInt32(), l_Count = ReadInt32();
            VertexElement[] l_Elements = new VertexElement[l_Count];
            for (int i = 0; i < l_Count; i++)
                l_Elements[i] = new VertexElement(ReadInt32(), (VertexElementFormat)ReadInt32(), (VertexElementUsage)ReadInt32(), ReadInt32());
            int l_Vertices = ReadInt32();
            VertexBuffer l_Buffer = new VertexBuffer(Device, new VertexDeclaration(l_Stride, l_Elements), l_Vertices, BufferUsage.None);
            // In this stub the vertex data is skipped without SetData, so the buffer holds no
            // vertices, unlike XNA's, which it fills.
            ReadBytes(l_Vertices * l_Stride);
            return l_Buffer;
        }

        private IndexBuffer ReadIndexBuffer()
        {
            bool l_Sixteen = ReadBoolean();
            byte[] l_Data = ReadBytes(ReadInt32());
            // This stub reads the index bytes but never puts them into the buffer, whereas XNA's
            // reader fills it.
            IndexBuffer l_Buffer = new IndexBuffer(Device, l_Sixteen ? IndexElementSize.SixteenBits : IndexElementSize.ThirtyTwoBits, l_Data.Length / (l_Sixteen ? 2 : 4), BufferUsage.None);
            return l_Buffer;
        }

        private BasicEffect ReadBasicEffect()
        {
            BasicEffect l_Effect = new BasicEffect(Device);
            l_Effect.Texture = ReadExternalReference<Texture2D>();
            l_Effect.TextureEnabled = l_Effect.Texture != null;
            l_Effect.DiffuseColor = ReadVector3();
            l_Effect.EmissiveColor = ReadVector3();
            l_Effect.SpecularColor = ReadVector3();
            l_Effect.SpecularPower = ReadSingle();
            l_Effect.Alpha = ReadSingle();
            l_Effect.VertexColorEnabled = ReadBoolean();
            return l_Effect;
        }

        private SoundEffect ReadSoundEffect()
        {
            // This stub skips the format and sample data and drops the loop start and length,
            // keeping only the duration, so the effect has no sound, unlike XNA.
            ReadBytes(ReadInt32());
            ReadBytes(ReadInt32());
            ReadInt32();
            ReadInt32();
            return new SoundEffect(TimeSpan.FromMilliseconds(ReadInt32()));
        }
        #endregion
    }
}
