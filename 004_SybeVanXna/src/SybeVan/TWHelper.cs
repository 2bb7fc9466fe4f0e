/*
 * Static helpers that turn strings, typically XML attribute text, into ints, floats, bools,
 * vectors and colours. Other helpers convert between Rectangle and Vector4 and read the
 * application directory. ParseInt, ParseHex and ParseFloat catch their exceptions and fall back to
 * zero, and the vector parsers build on them, so malformed numbers become zero components. Most
 * GetAttribAs helpers read an attribute, which is an empty string when absent, and pass it to the
 * matching parser.
 */
using System;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using System.Globalization;

using System.IO;

namespace SybeVan
{
    public class TWHelper
    {
        /// <summary>
        /// A single generator shared by all callers of Rand.
        /// </summary>
        protected static Random g_Rand = new Random();
        /// <summary>
        /// p_Max is inclusive: Next excludes its upper bound, so adding one makes Rand(1, 6) return
        /// 1 through 6.
        /// </summary>
        public static int Rand(int p_Min, int p_Max)
        {
            return g_Rand.Next(p_Min, p_Max + 1);
        }

        /// <summary>
        /// Any failure, including empty, null or out-of-range text, yields 0, so a real "0" cannot
        /// be told apart from bad input.
        /// </summary>
        public static int ParseInt(string p_String)
        {
            int l_Res = 0;

            try
            {
                l_Res = int.Parse(p_String);
            }
            catch (Exception e)
            {
            }

            return l_Res;
        }

        /// <summary>
        /// Expects bare hex digits: "FF" gives 255, while "0xFF" fails and yields 0. Eight digits
        /// can set the sign bit, so "FF000000" comes back negative.
        /// </summary>
        public static int ParseHex(string p_String)
        {
            int l_Res = 0;

            try
            {
                l_Res = int.Parse(p_String, NumberStyles.HexNumber);
            }
            catch (Exception e)
            {
            }

            return l_Res;
        }

        /// <summary>
        /// An empty string counts as true here because only "false" or "0" give false.
        /// </summary>
        public static bool ParseBool(string p_String)
        {
            p_String = p_String.ToLower();

            // false (or "0") is the only false statement, "true", "1", or anything else will return true
            bool l_Res = true;
            if (p_String == "false" || p_String == "0")
                l_Res = false;

            return l_Res;
        }

        /// <summary>
        /// The first parse uses the current culture, without group separators. If that fails, dots
        /// are swapped for commas so that "1.5" still reads as 1.5 where the comma is the decimal
        /// separator and the dot groups thousands. Returns 0 if both attempts fail.
        /// </summary>
        public static float ParseFloat(string p_String)
        {
            float l_Res = 0.0f;

            try
            {
                l_Res = float.Parse(p_String, NumberStyles.Float);
            }
            catch (Exception e)
            {
                // maybe the . locale is wrong.
                // try to replace it by comma
                try
                {
                    l_Res = float.Parse(p_String.Replace('.', ','));
                }
                catch (Exception e2)
                {
                    
                }
            }

            return l_Res;
        }

        /// <summary>
        /// Direction words map to unit vectors with Y pointing down, so "up" is (0,-1). Any other
        /// text is read as "(x;y)": "(1.5; 2)" gives (1.5, 2), and fewer than two parts returns
        /// zero.
        /// </summary>
        public static Vector2 ParseVector2(string p_String)
        {
            Vector2 l_Res = new Vector2(0.0f, 0.0f);
               
            p_String = p_String.ToLower();

            if (p_String == "down")
            {
                return Vector2.UnitY;
            }

            if (p_String == "up")
            {
                return -Vector2.UnitY;
            }

            if (p_String == "right")
            {
                return Vector2.UnitX;
            }

            if (p_String == "left")
            {
                return -Vector2.UnitX;
            }

            // remove brackets
            p_String = p_String.Trim('(');
            p_String = p_String.Trim(')');


            // Components are split on semicolons, which leaves commas free inside a component for
            // ParseFloat's comma retry.
            string[] l_Floats = p_String.Split(';');

            if (l_Floats.Length < 2)
            {
                // missing x or y value
                return l_Res;
            }
            l_Res.X = ParseFloat(l_Floats[0].Trim());
            l_Res.Y = ParseFloat(l_Floats[1].Trim());

            return l_Res;
        }

        /// <summary>
        /// In 3D "up" is +Y, the opposite of ParseVector2, and "front" is +Z. Missing components
        /// stay zero: "(2)" gives (2,0,0), and an empty string gives all zeros through ParseFloat's
        /// fallback.
        /// </summary>
        public static Vector3 ParseVector3(string p_String)
        {
            Vector3 l_Res = new Vector3(0.0f, 0.0f, 0.0f);

            p_String = p_String.ToLower();

            if (p_String == "down")
            {
                return -Vector3.UnitY;
            }

            if (p_String == "up")
            {
                return Vector3.UnitY;
            }

            if (p_String == "right")
            {
                return Vector3.UnitX;
            }

            if (p_String == "left")
            {
                return -Vector3.UnitX;
            }

            if (p_String == "front")
            {
                return Vector3.UnitZ;
            }

            if (p_String == "back")
            {
                return -Vector3.UnitZ;
            }

            // remove brackets
            p_String = p_String.Trim('(');
            p_String = p_String.Trim(')');


            string[] l_Floats = p_String.Split(';');

            l_Res.X = ParseFloat(l_Floats[0].Trim());

            if (l_Floats.Length >= 2)
            {
                l_Res.Y = ParseFloat(l_Floats[1].Trim());
            }

            if (l_Floats.Length >= 3)
            {
                l_Res.Z = ParseFloat(l_Floats[2].Trim());
            }

            return l_Res;
        }

        /// <summary>
        /// "#RRGGBB" gets full alpha, while "#AARRGGBB" keeps its own alpha. For example, "#FF8000"
        /// becomes 0xFFFF8000, which gives R=255, G=128, B=0, A=255. An empty string gives white,
        /// and an unknown name gives black.
        /// </summary>
        public static Color ParseColor(string p_Col)
        {
            // basic colors
            if (p_Col == "") // white is default
            {
                return Color.White;
            }

            if (p_Col[0] == '#')
            {
                p_Col = p_Col.TrimStart('#');
                int v = 0;
                v = ParseHex(p_Col);
                if (p_Col.Length <= 6)
                {
                    // enable alpha-bit if color is given in RGB values
                    v |= unchecked((int)0xFF000000);
                }
                // hex color
                return new Color( 
                    (byte)(v >> 16 & 0xFF),
                    (byte)(v >> 8 & 0xFF),
                    (byte)(v >> 0 & 0xFF),
                    (byte)(v >> 24));
            }

            // colour name
            p_Col = p_Col.ToLower();
            if (p_Col == "black")
            {
                return Color.Black;
            }
            if (p_Col == "white")
            {
                return Color.White;
            }
            if (p_Col == "red")
            {
                return Color.Red;
            }
            if (p_Col == "green")
            {
                return Color.Green;
            }
            if (p_Col == "blue")
            {
                return Color.Blue;
            }
            if (p_Col == "gray")
            {
                return Color.Gray;
            }

            // default to black for unknown colour names
            return Color.Black;
        }

        /// <summary>
        /// Writes ARGB order as "#AARRGGBB", which ParseColor reads back with alpha in the top
        /// byte; white becomes "#FFFFFFFF".
        /// </summary>
        public static string ColorToString(Color p_Col)
        {
            string strResult = String.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", p_Col.A, p_Col.R, p_Col.G, p_Col.B);
            return strResult;
        }

        /// <summary>
        /// Maps X, Y, Z and W to X, Y, Width and Height, truncating toward zero. RectangleToVector4
        /// below does the reverse mapping.
        /// </summary>
        public static void Vector4ToRectangle(out Rectangle p_Dest, ref Vector4 p_Src)
        {
            p_Dest = Rectangle.Empty;
            p_Dest.X = (int)p_Src.X;
            p_Dest.Y = (int)p_Src.Y;
            p_Dest.Width = (int)p_Src.Z;
            p_Dest.Height = (int)p_Src.W;
        }

        public static void RectangleToVector4(out Vector4 p_Dest, ref Rectangle p_Src)
        {
            p_Dest = Vector4.Zero;
            p_Dest.X = p_Src.X;
            p_Dest.Y = p_Src.Y;
            p_Dest.Z = p_Src.Width;
            p_Dest.W = p_Src.Height;
        }

        //
        // XmlElement tools
        //
      
        public static int GetAttribAsInt(XmlElement p_Node, string p_Name)
        {
            return TWHelper.ParseInt(p_Node.GetAttribute(p_Name));
        }

        public static float GetAttribAsFloat(XmlElement p_Node, string p_Name)
        {
            string l_Attrib = p_Node.GetAttribute(p_Name);
            float l_Res = TWHelper.ParseFloat(l_Attrib);

            return l_Res;
        }

        /// <summary>
        /// Unlike ParseBool, only "true" or "1" (in any case) count as true; a missing or different
        /// attribute gives false.
        /// </summary>
        public static bool GetAttribAsBool(XmlElement p_Node, string p_Name)
        {
            string l_Attrib = "";
            if (p_Node.HasAttribute(p_Name))
                l_Attrib = p_Node.GetAttribute(p_Name).ToLower();

            bool l_Res = (l_Attrib == "true" || l_Attrib == "1");

            return l_Res;
        }

        public static Vector2 GetAttribAsVector2(XmlElement p_Node, string p_Name)
        {

            return TWHelper.ParseVector2(p_Node.GetAttribute(p_Name));
        }

        public static Vector3 GetAttribAsVector3(XmlElement p_Node, string p_Name)
        {
            return TWHelper.ParseVector3(p_Node.GetAttribute(p_Name));
        }

        /// <summary>
        /// Sets the process working directory to the application base directory, so relative paths
        /// resolve from the binary's location.
        /// </summary>
        public static void SetCWD()
        {
            string cwd = AppDomain.CurrentDomain.BaseDirectory;
            System.IO.Directory.SetCurrentDirectory(cwd);
        }

        //
        // return the directory from which the application binary lies
        //
        public static string GetBinPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
