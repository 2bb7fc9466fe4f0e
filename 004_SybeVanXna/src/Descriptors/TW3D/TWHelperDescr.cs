using Microsoft.Xna.Framework;

namespace SybeVan.Xna.Descriptors.TW3D
{
    // explicit descriptor for a Helper, used for inheritance to have explicit helper icons in the editor

    public class TWHelperDescr : TWRenderableObjectDescr
    {
    }
}
