namespace SybeVan.Xna.ResourceMgr
{
    /// <summary>
    /// The element names of the assets list.
    /// </summary>
    public enum TWAssetType
    {
        Font,
        Layout,
        Model,
        Shader,
        Sound,
        Soundtrack,
        Texture,
        XACT,
    }

    /// <summary>
    /// When a group of assets loads: at once, or on the loading thread.
    /// </summary>
    public enum TWLoadPriority
    {
        Immediate,
        Deferred,
    }
}
