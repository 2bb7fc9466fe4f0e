/*
 * Declares an internal class, TWAtmosphere, that has no members.
 */
namespace SybeVan.Xna.TW3D
{
    class TWAtmosphere
    {
    }
}
