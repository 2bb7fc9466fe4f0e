namespace SybeVan.Xna.Descriptors.TW3D
{
    // explicit descriptor for a light, used for inheritance to have explicit light icons in the editor

    public class TWLightDescr : TWRenderableObjectDescr
    {
    }
}
