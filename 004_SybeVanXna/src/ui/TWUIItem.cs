namespace SybeVan.Xna.ui
{
    /// <summary>
    /// An item of a UI page: a caption, whether it takes input, and its focus.
    /// </summary>
    public class TWUIItem : TWUIWnd
    {
        public string Text = "";
        public bool Enabled = false;
        public bool HasFocus = false;
        /// <summary>
        /// Updates to wait before a focused item takes input again.
        /// </summary>
        protected int m_NextFocus = 0;
        public TWUIItem Parent = null;
    }
}
