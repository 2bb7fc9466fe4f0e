namespace SybeVan.Xna
{
    /// <summary>
    /// What drives a controller; Pad1 to Pad4 follow PlayerIndex One to Four, so they cast to it.
    /// </summary>
    public enum TWControllerType
    {
        Pad1,
        Pad2,
        Pad3,
        Pad4,
        Mouse,
        Keyboard,
        NoOne,
    }
}
