namespace SybeVan.Xna.ui
{
    /// <summary>
    /// Where a window is in its Show/Hide transition.
    /// </summary>
    public enum TWUIWndState
    {
        Hidden,
        Activating,
        Displayed,
        Deactivating,
    }
}
