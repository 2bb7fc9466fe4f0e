using Microsoft.Xna.Framework;

namespace SybeVan.Xna.Descriptors.TW3D
{
    // explicit descriptor for a model, used for inheritance to have explicit model icons in the editor

    public class TWModelDescr : TWRenderableObjectDescr
    {
    }
}
