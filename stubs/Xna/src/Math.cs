// Stand-in for Microsoft's XNA framework: vectors, matrices, quaternions, colours and shapes,
// computed for real with XNA's conventions (right-handed, row vectors: v' = v * M).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Vector3.Transform applies a Matrix with the translation in row four, and Quaternion
    /// rotations reach vectors through CreateFromQuaternion and that same Transform. BoundingSphere
    /// and BoundingBox are built from Vector3 and Matrix in turn. Color keeps its four channels in
    /// one uint with red in the low byte, and its constructors clamp each channel to 0..255.
    /// </summary>
    public enum PlayerIndex { One, Two, Three, Four }

    public static class MathHelper
    {
        public const float TwoPi = (float)(Math.PI * 2);
        public const float PiOver2 = (float)(Math.PI / 2);
        public const float PiOver4 = (float)(Math.PI / 4);
        public static float ToRadians(float p_Degrees) { return (float)(p_Degrees * Math.PI / 180.0); }
        public static float Clamp(float p_Value, float p_Min, float p_Max) { return p_Value < p_Min ? p_Min : (p_Value > p_Max ? p_Max : p_Value); }
        public static float Lerp(float p_A, float p_B, float p_Amount) { return p_A + (p_B - p_A) * p_Amount; }
    }

    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X, Y;
        public Vector2(float p_X, float p_Y) { X = p_X; Y = p_Y; }
        public Vector2(float p_Value) { X = Y = p_Value; }
        public static Vector2 Zero { get { return new Vector2(); } }
        public static Vector2 One { get { return new Vector2(1, 1); } }
        public static Vector2 UnitX { get { return new Vector2(1, 0); } }
        public static Vector2 UnitY { get { return new Vector2(0, 1); } }
        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public static Vector2 Lerp(Vector2 p_A, Vector2 p_B, float p_T) { return p_A + (p_B - p_A) * p_T; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator *(float s, Vector2 a) { return a * s; }
        public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public bool Equals(Vector2 o) { return this == o; }
        public override bool Equals(object o) { return o is Vector2 && this == (Vector2)o; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() << 1); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + "}"; }
    }

    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X, Y, Z;
        public Vector3(float p_X, float p_Y, float p_Z) { X = p_X; Y = p_Y; Z = p_Z; }
        public Vector3(float p_Value) { X = Y = Z = p_Value; }
        public static Vector3 Zero { get { return new Vector3(); } }
        public static Vector3 One { get { return new Vector3(1, 1, 1); } }
        public static Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
        public static Vector3 UnitZ { get { return new Vector3(0, 0, 1); } }
        public static Vector3 Up { get { return UnitY; } }
        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        public void Normalize() { float l = Length(); X /= l; Y /= l; Z /= l; }
        public static Vector3 Normalize(Vector3 p_V) { p_V.Normalize(); return p_V; }
        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).Length(); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)); }
        public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z)); }
        public static Vector3 Transform(Vector3 v, Matrix m)
        {
            return new Vector3(v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41,
                               v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42,
                               v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43);
        }
        public static Vector3 Transform(Vector3 v, Quaternion q) { return Transform(v, Matrix.CreateFromQuaternion(q)); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.X, -a.Y, -a.Z); }
        public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3 operator *(float s, Vector3 a) { return a * s; }
        public static Vector3 operator *(Vector3 a, Vector3 b) { return new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z); }
        public static Vector3 operator /(Vector3 a, float s) { return new Vector3(a.X / s, a.Y / s, a.Z / s); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public bool Equals(Vector3 o) { return this == o; }
        public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() << 1) ^ (Z.GetHashCode() << 2); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + " Z:" + Z + "}"; }
    }

    [Serializable]
    public struct Vector4 : IEquatable<Vector4>
    {
        public float X, Y, Z, W;
        public Vector4(float p_X, float p_Y, float p_Z, float p_W) { X = p_X; Y = p_Y; Z = p_Z; W = p_W; }
        public Vector4(Vector3 p_V, float p_W) : this(p_V.X, p_V.Y, p_V.Z, p_W) { }
        public static Vector4 Zero { get { return new Vector4(); } }
        public static Vector4 One { get { return new Vector4(1, 1, 1, 1); } }
        public static Vector4 Lerp(Vector4 a, Vector4 b, float t) { return new Vector4(MathHelper.Lerp(a.X, b.X, t), MathHelper.Lerp(a.Y, b.Y, t), MathHelper.Lerp(a.Z, b.Z, t), MathHelper.Lerp(a.W, b.W, t)); }
        public static bool operator ==(Vector4 a, Vector4 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }
        public bool Equals(Vector4 o) { return this == o; }
        public override bool Equals(object o) { return o is Vector4 && this == (Vector4)o; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() << 1) ^ (Z.GetHashCode() << 2) ^ (W.GetHashCode() << 3); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + " Z:" + Z + " W:" + W + "}"; }
    }

    [Serializable]
    public struct Quaternion
    {
        public float X, Y, Z, W;
        public Quaternion(float p_X, float p_Y, float p_Z, float p_W) { X = p_X; Y = p_Y; Z = p_Z; W = p_W; }
        public static Quaternion Identity { get { return new Quaternion(0, 0, 0, 1); } }
        public static Quaternion CreateFromAxisAngle(Vector3 p_Axis, float p_Angle)
        {
            float s = (float)Math.Sin(p_Angle * 0.5), c = (float)Math.Cos(p_Angle * 0.5);
            return new Quaternion(p_Axis.X * s, p_Axis.Y * s, p_Axis.Z * s, c);
        }
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
                                  a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
                                  a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
                                  a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
        }
    }

    [Serializable]
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34; M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity { get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); } }
        public Vector3 Translation { get { return new Vector3(M41, M42, M43); } set { M41 = value.X; M42 = value.Y; M43 = value.Z; } }

        public static Matrix CreateTranslation(Vector3 p) { Matrix m = Identity; m.Translation = p; return m; }
        public static Matrix CreateTranslation(float x, float y, float z) { return CreateTranslation(new Vector3(x, y, z)); }
        public static Matrix CreateScale(Vector3 s) { Matrix m = Identity; m.M11 = s.X; m.M22 = s.Y; m.M33 = s.Z; return m; }
        public static Matrix CreateScale(float s) { return CreateScale(new Vector3(s)); }

        public static Matrix CreateFromQuaternion(Quaternion q)
        {
            float xx = q.X * q.X, yy = q.Y * q.Y, zz = q.Z * q.Z, xy = q.X * q.Y, zw = q.Z * q.W, xz = q.X * q.Z, yw = q.Y * q.W, yz = q.Y * q.Z, xw = q.X * q.W;
            return new Matrix(1 - 2 * (yy + zz), 2 * (xy + zw), 2 * (xz - yw), 0,
                              2 * (xy - zw), 1 - 2 * (zz + xx), 2 * (yz + xw), 0,
                              2 * (xz + yw), 2 * (yz - xw), 1 - 2 * (yy + xx), 0,
                              0, 0, 0, 1);
        }

        public static Matrix CreateLookAt(Vector3 p_Camera, Vector3 p_Target, Vector3 p_Up)
        {
            Vector3 z = Vector3.Normalize(p_Camera - p_Target);
            Vector3 x = Vector3.Normalize(Vector3.Cross(p_Up, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                              -Vector3.Dot(x, p_Camera), -Vector3.Dot(y, p_Camera), -Vector3.Dot(z, p_Camera), 1);
        }

        public static Matrix CreatePerspectiveFieldOfView(float p_Fov, float p_Aspect, float p_Near, float p_Far)
        {
            // Every out-of-range argument, a bad near or far distance included, is reported under
            // the name p_Fov in this stub, whereas XNA names the argument at fault.
            if (p_Fov <= 0 || p_Fov >= Math.PI || p_Near <= 0 || p_Far <= 0 || p_Near >= p_Far)
                throw new ArgumentOutOfRangeException("p_Fov");
            float ys = 1.0f / (float)Math.Tan(p_Fov * 0.5), xs = ys / p_Aspect;
            return new Matrix(xs, 0, 0, 0, 0, ys, 0, 0, 0, 0, p_Far / (p_Near - p_Far), -1, 0, 0, p_Near * p_Far / (p_Near - p_Far), 0);
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix r;
            Multiply(ref a, ref b, out r);
            return r;
        }

        public static void Multiply(ref Matrix a, ref Matrix b, out Matrix r)
        {
            r = new Matrix(
                a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41, a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
                a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43, a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
                a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41, a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
                a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43, a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
                a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41, a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
                a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43, a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
                a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41, a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
                a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43, a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44);
        }
    }

    [Serializable]
    public struct Point
    {
        public int X, Y;
        public Point(int p_X, int p_Y) { X = p_X; Y = p_Y; }
    }

    [Serializable]
    public struct Rectangle : IEquatable<Rectangle>
    {
        public int X, Y, Width, Height;
        public Rectangle(int p_X, int p_Y, int p_Width, int p_Height) { X = p_X; Y = p_Y; Width = p_Width; Height = p_Height; }
        public static Rectangle Empty { get { return new Rectangle(); } }
        public int Left { get { return X; } }
        public int Right { get { return X + Width; } }
        public int Top { get { return Y; } }
        public int Bottom { get { return Y + Height; } }
        public Point Location { get { return new Point(X, Y); } set { X = value.X; Y = value.Y; } }
        public Point Center { get { return new Point(X + Width / 2, Y + Height / 2); } }
        public void Offset(Point p_Amount) { X += p_Amount.X; Y += p_Amount.Y; }
        public void Offset(int p_X, int p_Y) { X += p_X; Y += p_Y; }
        public bool Contains(int p_X, int p_Y) { return p_X >= X && p_X < Right && p_Y >= Y && p_Y < Bottom; }
        public static bool operator ==(Rectangle a, Rectangle b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Rectangle a, Rectangle b) { return !(a == b); }
        public bool Equals(Rectangle o) { return this == o; }
        public override bool Equals(object o) { return o is Rectangle && this == (Rectangle)o; }
        public override int GetHashCode() { return X ^ (Y << 8) ^ (Width << 16) ^ (Height << 24); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + " Width:" + Width + " Height:" + Height + "}"; }
    }

    [Serializable]
    public struct Color : IEquatable<Color>
    {
        private uint m_Packed;

        private static byte Sat(int v) { return (byte)(v < 0 ? 0 : (v > 255 ? 255 : v)); }
        private static byte Sat(float v) { return Sat((int)Math.Round(v * 255.0f)); }

        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { m_Packed = (uint)(Sat(r) | Sat(g) << 8 | Sat(b) << 16 | Sat(a) << 24); }
        public Color(byte r, byte g, byte b, byte a) : this((int)r, (int)g, (int)b, (int)a) { }
        public Color(float r, float g, float b) : this(r, g, b, 1.0f) { }
        public Color(float r, float g, float b, float a) { m_Packed = (uint)(Sat(r) | Sat(g) << 8 | Sat(b) << 16 | Sat(a) << 24); }
        public Color(Vector3 v) : this(v.X, v.Y, v.Z) { }
        public Color(Vector4 v) : this(v.X, v.Y, v.Z, v.W) { }

        public byte R { get { return (byte)m_Packed; } set { m_Packed = (m_Packed & 0xFFFFFF00u) | value; } }
        public byte G { get { return (byte)(m_Packed >> 8); } set { m_Packed = (m_Packed & 0xFFFF00FFu) | (uint)value << 8; } }
        public byte B { get { return (byte)(m_Packed >> 16); } set { m_Packed = (m_Packed & 0xFF00FFFFu) | (uint)value << 16; } }
        public byte A { get { return (byte)(m_Packed >> 24); } set { m_Packed = (m_Packed & 0x00FFFFFFu) | (uint)value << 24; } }
        public uint PackedValue { get { return m_Packed; } set { m_Packed = value; } }

        public Vector3 ToVector3() { return new Vector3(R / 255.0f, G / 255.0f, B / 255.0f); }
        public Vector4 ToVector4() { return new Vector4(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f); }

        public static Color Lerp(Color a, Color b, float t)
        {
            return new Color((int)MathHelper.Lerp(a.R, b.R, t), (int)MathHelper.Lerp(a.G, b.G, t), (int)MathHelper.Lerp(a.B, b.B, t), (int)MathHelper.Lerp(a.A, b.A, t));
        }

        public static Color operator *(Color c, float s) { return new Color((int)(c.R * s), (int)(c.G * s), (int)(c.B * s), (int)(c.A * s)); }
        public static bool operator ==(Color a, Color b) { return a.m_Packed == b.m_Packed; }
        public static bool operator !=(Color a, Color b) { return a.m_Packed != b.m_Packed; }
        public bool Equals(Color o) { return this == o; }
        public override bool Equals(object o) { return o is Color && this == (Color)o; }
        public override int GetHashCode() { return (int)m_Packed; }
        public override string ToString() { return "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}"; }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color LightBlue { get { return new Color(173, 216, 230); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237); } }
    }

    [Serializable]
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;
        public BoundingSphere(Vector3 p_Center, float p_Radius) { Center = p_Center; Radius = p_Radius; }

        public static BoundingSphere CreateMerged(BoundingSphere a, BoundingSphere b)
        {
            Vector3 d = b.Center - a.Center;
            float dist = d.Length();
            if (dist + b.Radius <= a.Radius) return a;
            if (dist + a.Radius <= b.Radius) return b;
            float r = (dist + a.Radius + b.Radius) * 0.5f;
            return new BoundingSphere(a.Center + d * ((r - a.Radius) / dist), r);
        }

        public BoundingSphere Transform(Matrix m)
        {
            float s = Math.Max(new Vector3(m.M11, m.M12, m.M13).Length(), Math.Max(new Vector3(m.M21, m.M22, m.M23).Length(), new Vector3(m.M31, m.M32, m.M33).Length()));
            return new BoundingSphere(Vector3.Transform(Center, m), Radius * s);
        }
    }

    [Serializable]
    public struct BoundingBox
    {
        public Vector3 Min, Max;
        public BoundingBox(Vector3 p_Min, Vector3 p_Max) { Min = p_Min; Max = p_Max; }

        public static BoundingBox CreateFromSphere(BoundingSphere s)
        {
            Vector3 r = new Vector3(s.Radius);
            return new BoundingBox(s.Center - r, s.Center + r);
        }

        public static BoundingBox CreateMerged(BoundingBox a, BoundingBox b)
        {
            return new BoundingBox(Vector3.Min(a.Min, b.Min), Vector3.Max(a.Max, b.Max));
        }
    }

    public class GameTime
    {
        public TimeSpan TotalGameTime { get; set; }
        public TimeSpan ElapsedGameTime { get; set; }
        public GameTime() { }
        public GameTime(TimeSpan p_Total, TimeSpan p_Elapsed) { TotalGameTime = p_Total; ElapsedGameTime = p_Elapsed; }
    }
}
