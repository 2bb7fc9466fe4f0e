namespace SybeVan.Xna.ui
{
    /// <summary>
    /// The item that holds the buttons of a screen; the game's pages handle their commands.
    /// </summary>
    public class TWUIPage : TWUIItem
    {
        public virtual void OnCommand(string p_Command, TWControllerType p_Player)
        {
        }
    }
}
