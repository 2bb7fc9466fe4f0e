namespace AssetPlayer
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            ParamsParser.Instance.FromArgs(args);

            using (AssetPlayer game = new AssetPlayer())
            {
                MainFrame frame = new MainFrame();
                HostReader reader = new HostReader();
                
                game.Run();
                reader.Release();
            }
        }
    }
#endif
}
