using System.IO.Pipes;
namespace AssetPlayer
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            ParamsParser.Instance.FromArgs(args);
            using (AssetPlayer game = new AssetPlayer())
            {
                MainFrame l_MainFrame = new MainFrame();
                HostReader l_Reader = new HostReader();
                
                game.Run();
                l_Reader.Release();
            }
        }
    }
#endif
}
