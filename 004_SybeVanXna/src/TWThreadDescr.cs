using System.Threading;

namespace SybeVan.Xna
{
    /// <summary>
    /// A thread that TWThreadManager starts and stops; its body runs while Working is true.
    /// </summary>
    public class TWThreadDescr
    {
        public string Name = "";
        public Thread Thread;
        public bool Enabled = true;
        public volatile bool Working = false;
        /// <summary>
        /// Milliseconds that StopThread waits for the thread to end.
        /// </summary>
        public int StopTimeout = 1000;
    }
}
