namespace SybeVan.Xna.ui
{
    /// <summary>
    /// Shows and hides TWMessageMgr's messages; each call returns the updates to wait before the
    /// next step.
    /// </summary>
    public interface TWIMessageHandler
    {
        int ShowMessage(TWMessage p_Msg);
        int HideMessage();
    }
}
