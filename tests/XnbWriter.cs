/*
 * Builds small uncompressed XNB content files for tests. Write assembles the reader list, the
 * shared-resource count and a caller-supplied body in memory, then writes the header, whose size
 * field covers that payload. The public helpers each pass Write their reader names and a lambda
 * that writes one primary object. Inside a body, each object starts with a 7-bit reader index
 * counted from one in that helper's reader list, and 0 marks an absent object. Sound, Song and
 * Effect always write format 5, whatever the caller wants.
 */
using System;
using System.IO;
using System.Text;

namespace SybeVan.Tests
{
    /// <summary>
    /// Writes the uncompressed XNB files that the tests load: format 4 (XNA 3.1) or 5 (XNA 4.0).
    /// </summary>
    internal static class XnbWriter
    {
        private const string NS = "Microsoft.Xna.Framework.Content.";

        /// <summary>
        /// Writes the value seven bits per byte, low bits first, setting the top bit on every byte
        /// but the last: 300 (0x12C) becomes 0xAC 0x02. A negative value skips the loop and is
        /// written as its low byte alone.
        /// </summary>
        private static void Write7Bit(BinaryWriter p_W, int p_Value)
        {
            while (p_Value >= 0x80) { p_W.Write((byte)(p_Value | 0x80)); p_Value >>= 7; }
            p_W.Write((byte)p_Value);
        }

        /// <summary>
        /// The payload is buffered first because the header's size field must hold the total length
        /// before any payload byte reaches the file. p_Shared is only a count, so the body must
        /// write that many shared objects after the primary one.
        /// </summary>
        public static void Write(string p_Path, int p_Version, byte p_Flags, string[] p_Readers, int p_Shared, Action<BinaryWriter> p_Body)
        {
            MemoryStream l_Payload = new MemoryStream();
            BinaryWriter l_W = new BinaryWriter(l_Payload, Encoding.UTF8);
            Write7Bit(l_W, p_Readers.Length);
            // Each reader name gets the namespace prefix, is written length-prefixed in UTF-8, and
            // is followed by an int 0.
            foreach (string l_Reader in p_Readers) { l_W.Write(NS + l_Reader); l_W.Write(0); }
            Write7Bit(l_W, p_Shared);
            p_Body(l_W);
            l_W.Flush();
            using (BinaryWriter l_File = new BinaryWriter(File.Create(p_Path)))
            {
                l_File.Write(Encoding.ASCII.GetBytes("XNBw"));
                l_File.Write((byte)p_Version);
                l_File.Write(p_Flags);
                // The header itself is 10 bytes (four magic bytes, version, flags, size int), so a
                // 50-byte payload gives a size of 60.
                l_File.Write((int)(10 + l_Payload.Length));
                l_File.Write(l_Payload.ToArray());
            }
        }

        /// <summary>One level of colour pixels, each RGBA given as 0xRRGGBBAA.</summary>
        private static void Pixels(BinaryWriter p_W, int p_Version, uint[] p_Rgba)
        {
            // The level's byte count comes first, four per pixel. For example, 0x11223344 splits
            // into r 0x11, g 0x22, b 0x33, a 0x44, and is written 33 22 11 44 for format 4 and 11
            // 22 33 44 otherwise.
            p_W.Write(p_Rgba.Length * 4);
            foreach (uint l_Pixel in p_Rgba)
            {
                byte r = (byte)(l_Pixel >> 24), g = (byte)(l_Pixel >> 16), b = (byte)(l_Pixel >> 8), a = (byte)l_Pixel;
                p_W.Write(p_Version == 4 ? new[] { b, g, r, a } : new[] { r, g, b, a });
            }
        }

        private static uint[] Fill(int p_Count, uint p_Rgba) { uint[] l_All = new uint[p_Count]; for (int i = 0; i < p_Count; i++) l_All[i] = p_Rgba; return l_All; }

        private static void TextureBody(BinaryWriter p_W, int p_Version, int p_Width, int p_Height, uint[] p_Rgba)
        {
            // The leading int is 1 for format 4 and 0 otherwise. It is followed by width, height
            // and a count of 1, which matches the single level Pixels writes.
            p_W.Write(p_Version == 4 ? 1 : 0);
            p_W.Write(p_Width); p_W.Write(p_Height); p_W.Write(1);
            Pixels(p_W, p_Version, p_Rgba);
        }

        public static void Texture(string p_Path, int p_Version, int p_Width, int p_Height, uint p_Rgba, byte p_Flags = 0)
        {
            // Fills width times height copies of one colour, so a 4 by 2 texture gets 8 pixels.
            Texture(p_Path, p_Version, p_Width, p_Height, Fill(p_Width * p_Height, p_Rgba), p_Flags);
        }

        public static void Texture(string p_Path, int p_Version, int p_Width, int p_Height, uint[] p_Rgba, byte p_Flags = 0)
        {
            // The leading 1 selects Texture2DReader, the only reader in the list.
            Write(p_Path, p_Version, p_Flags, new[] { "Texture2DReader" }, 0, w => { Write7Bit(w, 1); TextureBody(w, p_Version, p_Width, p_Height, p_Rgba); });
        }

        public static void Cube(string p_Path, int p_Version, int p_Size, uint[] p_Faces)
        {
            Write(p_Path, p_Version, 0, new[] { "TextureCubeReader" }, 0, w =>
            {
                Write7Bit(w, 1);
                w.Write(p_Version == 4 ? 1 : 0); w.Write(p_Size); w.Write(1);
                // Each face is one level of p_Size squared pixels in a single colour. The number
                // of faces is whatever p_Faces holds.
                foreach (uint l_Face in p_Faces)
                    Pixels(w, p_Version, Fill(p_Size * p_Size, l_Face));
            });
        }

        public static void Font(string p_Path, int p_Version, string p_Chars)
        {
            string[] l_Readers = { "SpriteFontReader", "Texture2DReader", "ListReader`1[[Microsoft.Xna.Framework.Rectangle, Microsoft.Xna.Framework]]",
                "ListReader`1[[System.Char, mscorlib]]", "ListReader`1[[Microsoft.Xna.Framework.Vector3, Microsoft.Xna.Framework]]" };
            Write(p_Path, p_Version, 0, l_Readers, 0, w =>
            {
                Write7Bit(w, 1);
                // Reader 2 writes an inline 8 by 8 texture of 64 zero pixels.
                Write7Bit(w, 2); TextureBody(w, p_Version, 8, 8, Fill(64, 0));
                // Writes two rectangle lists, each with one 0,0,8,8 box per character, so both
                // have the same length as the character list.
                for (int l_List = 0; l_List < 2; l_List++)
                {
                    Write7Bit(w, 3); w.Write(p_Chars.Length);
                    foreach (char c in p_Chars) { w.Write(0); w.Write(0); w.Write(8); w.Write(8); }
                }
                Write7Bit(w, 4); w.Write(p_Chars.Length);
                // Characters go through the UTF-8 writer, so one outside ASCII takes more than one
                // byte.
                foreach (char c in p_Chars) w.Write(c);
                w.Write(12); w.Write(1.0f);
                Write7Bit(w, 5); w.Write(p_Chars.Length);
                // Writes one Vector3 of 0, 8, 0 per character, then a final false.
                foreach (char c in p_Chars) { w.Write(0f); w.Write(8f); w.Write(0f); }
                w.Write(false);
            });
        }

        /// <summary>
        /// One bone, one mesh of one part whose bounding sphere is given, with a vertex buffer, an
        /// index buffer and a BasicEffect. Format 5 shares the buffers and the effect; format 4 is
        /// laid out as XNA 3.1 writes models: a vertex declaration, the buffers in the mesh and only
        /// the effect shared.
        /// </summary>
        public static void Model(string p_Path, int p_Version, float p_X, float p_Y, float p_Z, float p_Radius)
        {
            bool l_Xna31 = p_Version == 4;
            string[] l_Readers = { "ModelReader", "StringReader", "VertexBufferReader", "IndexBufferReader", "BasicEffectReader", "VertexDeclarationReader" };
            // The shared count must match what the body writes at its end: 1 for format 4 (the
            // effect) and 3 for format 5 (vertex buffer, index buffer, effect).
            Write(p_Path, p_Version, 0, l_Readers, l_Xna31 ? 1 : 3, w =>
            {
                // Called inside the mesh for format 4 and among the shared resources for format 5,
                // so the buffer bytes appear exactly once either way.
                Action l_Buffers = () =>
                {
                    Write7Bit(w, 3);
                    if (!l_Xna31) { w.Write(12); w.Write(1); w.Write(0); w.Write(2); w.Write(0); w.Write(0); }
                    // Format 4 gives a byte count of 36; format 5 gives a count of 3 after its
                    // inline 12-byte declaration. Either way 36 zero bytes follow.
                    w.Write(l_Xna31 ? 36 : 3); w.Write(new byte[36]);
                    // Writes reader 4, a true flag, then six zero bytes for the three indices of
                    // the one triangle.
                    Write7Bit(w, 4); w.Write(true); w.Write(6); w.Write(new byte[6]);
                };
                Write7Bit(w, 1);
                w.Write(1);
                Write7Bit(w, 2); w.Write("Root");
                // Identity transform for the single bone.
                foreach (float f in new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }) w.Write(f);
                w.Write((byte)0); w.Write(0);
                // XNA 3.1: one declaration of one Vector3 position element.
                if (l_Xna31) { w.Write(1); Write7Bit(w, 6); w.Write(1); w.Write((short)0); w.Write((short)0); w.Write(new byte[] { 2, 0, 0, 0 }); }
                w.Write(1);
                Write7Bit(w, 2); w.Write("Mesh");
                // Parent bone reference 1, the Root bone counted from one.
                w.Write((byte)1);
                w.Write(p_X); w.Write(p_Y); w.Write(p_Z); w.Write(p_Radius);
                if (l_Xna31) l_Buffers();
                Write7Bit(w, 0);
                w.Write(1);
                if (l_Xna31) w.Write(0);
                // Part values 0, 3, 0, 1 describe one triangle over the three vertices.
                w.Write(0); w.Write(3); w.Write(0); w.Write(1);
                if (l_Xna31) w.Write(0);
                Write7Bit(w, 0);
                // These are shared-resource references, counted from one in the order the shared
                // objects are written: format 4 points only at the effect, format 5 at the vertex
                // buffer, index buffer and effect.
                if (l_Xna31) Write7Bit(w, 1);
                else { Write7Bit(w, 1); Write7Bit(w, 2); Write7Bit(w, 3); }
                w.Write((byte)1);
                Write7Bit(w, 0);
                // Shared resources: for format 5 vertex buffer and index buffer, then the effect.
                if (!l_Xna31) l_Buffers();
                // Writes reader 5, an empty texture name, nine 1 values, then 16, 1 and false.
                Write7Bit(w, 5); w.Write("");
                for (int i = 0; i < 9; i++) w.Write(1f);
                w.Write(16f); w.Write(1f); w.Write(false);
            });
        }

        public static void Sound(string p_Path, int p_DurationMs)
        {
            Write(p_Path, 5, 0, new[] { "SoundEffectReader" }, 0, w =>
            {
                Write7Bit(w, 1);
                // Writes an 18-byte and a 4-byte zeroed block, each after its length, then two
                // zero ints, then the duration.
                w.Write(18); w.Write(new byte[18]); w.Write(4); w.Write(new byte[4]); w.Write(0); w.Write(0); w.Write(p_DurationMs);
            });
        }

        public static void Song(string p_Path, int p_DurationMs)
        {
            // The duration is a nested Int32Reader object, so it carries its own reader index 2.
            Write(p_Path, 5, 0, new[] { "SongReader", "Int32Reader" }, 0, w => { Write7Bit(w, 1); w.Write("song.wma"); Write7Bit(w, 2); w.Write(p_DurationMs); });
        }

        public static void Effect(string p_Path)
        {
            // Four zero bytes after their length form the whole effect body.
            Write(p_Path, 5, 0, new[] { "EffectReader" }, 0, w => { Write7Bit(w, 1); w.Write(4); w.Write(new byte[4]); });
        }
    }
}
