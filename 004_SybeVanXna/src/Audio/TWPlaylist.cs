using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using System.Xml;

namespace SybeVan.Xna.Audio
{
    // Playlist for Background music songs/loops
    public class TWPlaylist
    {
        Random m_Rand = new Random();
        List<TWSong> m_Songs = new List<TWSong>();
        int m_CurIndex = -1;

        TWMorphableFloat m_FadingVolume = new TWMorphableFloat();
        bool m_Fading = false;
        const int FadeSteps = 60;

        DateTime m_LastPlay = DateTime.Now;
        TimeSpan m_LastDuration = new TimeSpan(0);

        public TWSong CurrentSong
        {
            get
            {
                if (m_CurIndex < 0)
                    return null;

                return m_Songs[m_CurIndex];
            }
        }



        /// <summary>
        /// Reads the song entries under body/seq in a playlist XML file. Only direct children that
        /// have a src attribute become songs. Any exception is logged and the method returns false,
        /// but songs added before the failure stay in the list.
        /// </summary>
        public bool LoadFromFile(string p_Path)
        {
            XmlDocument l_XmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            l_XmlDoc.XmlResolver = null;
            try
            {
                l_XmlDoc.Load(p_Path);

                // get playlist node
                XmlElement l_Playlist = l_XmlDoc.DocumentElement.SelectSingleNode("body/seq") as XmlElement;

                // iterate through songs, passing over comments and other nodes between them
                for ( l_Playlist = l_Playlist.SelectSingleNode("*") as XmlElement;
                       l_Playlist != null;
                       l_Playlist = l_Playlist.SelectSingleNode("following-sibling::*") as XmlElement)
                {

                    // if the direct childs are songs, load them
                    if (l_Playlist.HasAttribute("src"))
                    {
                        // create song descriptor
                        TWSong l_Song = new TWSong();

                        // load song
                        l_Song.m_Song = TWObject.ResMgr.LoadSong(l_Playlist.GetAttribute("src"));

                        // set title and auhtor properties
                        if (l_Playlist.HasAttribute("title"))
                            l_Song.Title = l_Playlist.GetAttribute("title");

                        if (l_Playlist.HasAttribute("author"))
                            l_Song.Author = l_Playlist.GetAttribute("author");

                        // add to song list
                        m_Songs.Add(l_Song);
                    }
                }
            }
            catch (Exception e)
            {
                TWObject.Logs.TraceError(e.Message);
                return false;
            }

            return true;
        }

        //
        // Play song by index, stoping current song
        //
        public TWSong PlaySong(int p_Index)
        {
            if (m_Songs.Count < 1)
                return null;

            // A negative index is not rejected here; the indexer throws on it.
            if (p_Index >= m_Songs.Count)
                return null;

            m_CurIndex = p_Index;
            m_LastPlay = DateTime.Now;
            // The start time and the song length are stored so that IsPlaying can tell when a song
            // has ended without asking MediaPlayer.
            m_LastDuration = m_Songs[m_CurIndex].m_Song.Duration;
            FadeInStart();
            MediaPlayer.Play(m_Songs[m_CurIndex].m_Song);
            return m_Songs[m_CurIndex];
        }

        public bool IsPlaying()
        {
            TWSong l_Song = this.CurrentSong;
            if (l_Song != null)
            {
                // Wall-clock check: pausing the player does not stop this time from running, so a
                // paused song still counts as finished once its duration has elapsed.
                TimeSpan l_PlayedForTime = new TimeSpan(DateTime.Now.Ticks - m_LastPlay.Ticks);
                return l_PlayedForTime.Ticks < m_LastDuration.Ticks;
            }
            return false;
        }

        //
        // Play first song from playlist, stop current
        //
        public TWSong PlayFirstSong()
        {
            return PlaySong(0);
        }

        //
        // Play random song
        //
        public TWSong PlayRandomSong()
        {
            // With an empty list this gives Next(0) = 0, and PlaySong then returns null.
            return PlaySong(m_Rand.Next(m_Songs.Count));
        }

        //
        // Play next song
        //
        public TWSong PlayNextSong()
        {
            if (m_Songs.Count < 1)
                return null;

            // Wraps around from the last song to index 0; from the -1 start state this picks song
            // 0.
            return PlaySong((m_CurIndex + 1) % m_Songs.Count);
        }

        //
        // Play prev song
        //
        public TWSong PlayPrevSong()
        {
            // Both the very first call (index -1) and a call at index 0 wrap to the last song.
            if (m_CurIndex <= 0)
                return PlaySong(m_Songs.Count - 1);
            else
                return PlaySong(m_CurIndex - 1);
        }

        //
        // Fade the player's volume out over FadeSteps updates, then stop it
        //
        public void FadeOutStop()
        {
            m_FadingVolume.SetRange(MediaPlayer.Volume, 0.0f, 0, FadeSteps);
            m_FadingVolume.SetPosition(0);
            m_Fading = true;
        }

        //
        // Start the new song silent and fade it in over FadeSteps updates
        //
        public void FadeInStart()
        {
            m_FadingVolume.SetRange(0.0f, 1.0f, 0, FadeSteps);
            m_FadingVolume.SetPosition(0);
            MediaPlayer.Volume = 0.0f;
            m_Fading = true;
        }

        //
        // One fading step per call; a fade out ends by stopping the player
        //
        public void Update()
        {
            if (!m_Fading)
                return;

            m_FadingVolume.IncPosition();
            MediaPlayer.Volume = m_FadingVolume.Value;
            if (m_FadingVolume.Value == m_FadingVolume.StopValue)
            {
                m_Fading = false;
                if (m_FadingVolume.StopValue == 0.0f)
                    MediaPlayer.Stop();
            }
        }
    }
}
