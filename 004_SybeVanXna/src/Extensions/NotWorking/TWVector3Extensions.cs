/*
 * Extension methods that overwrite a Vector3 passed by reference, either from three components or
 * from a string parsed by TWHelper.ParseVector3.
 */
using Microsoft.Xna.Framework;

namespace SybeVan.Xna.Extensions.NotWorking
{
    public static class TWVector3Extensions
    {
        public static void Set(this ref Vector3 p_Src, float p_X, float p_Y, float p_Z)
        {
            p_Src.X = p_X;
            p_Src.Y = p_Y;
            p_Src.Z = p_Z;
        }

        public static void Parse(this ref Vector3 p_Src, string p_Str)
        {
            p_Src = TWHelper.ParseVector3(p_Str);
        }
    }
}
