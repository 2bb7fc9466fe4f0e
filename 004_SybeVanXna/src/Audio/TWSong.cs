using Microsoft.Xna.Framework.Media;

namespace SybeVan.Xna.Audio
{
    /// <summary>
    /// A song of the playlist and its credits.
    /// </summary>
    public class TWSong
    {
        public Song m_Song;
        public string Title = "";
        public string Author = "";
    }
}
