
namespace SybeVan.Xna.Descriptors.TW3D
{
    //
    // descriptor used by the editor to place visual representation
    // of a trigger in the world, representing an area in which
    // an event gets triggered when a player enters that area
    //
    public class TWTriggerDescr : TWRenderableObjectDescr
    {
    }
}
