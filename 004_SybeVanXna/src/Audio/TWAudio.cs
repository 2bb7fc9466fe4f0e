/*
 * Handles the game's sound playback. InitFromXACTProject sets up an XACT engine and its banks for
 * cue lookup and playback. Individual sound effects are either loaded by name from the shared
 * resource manager or passed in directly. One tracked instance lets the name-based PlaySoundOnce
 * refuse to start a second copy while the previous one is still playing. Update must be called
 * every frame: it pumps the audio engine when one exists and steps the playlist's fades.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace SybeVan.Xna.Audio
{
    public class TWAudio : TWObject
    {
        protected AudioEngine m_AudioEngine;
        protected WaveBank m_WaveBank;
        protected SoundBank m_SoundBank;

        public TWPlaylist PlayList
        {
            get { return m_Playlist; }
        }

        /// <summary>
        /// The playlist is created with the object, so PlayList is never null and Update can always
        /// step it, even when no XACT project was loaded.
        /// </summary>
        private TWPlaylist m_Playlist = new TWPlaylist();

        public TWAudio()
        {
        }

        /// <summary>
        /// The engine is created first because both banks are constructed against it. The method
        /// has no false path; it returns true whenever it completes.
        /// </summary>
        public bool InitFromXACTProject(string p_XGSPath, string p_SoundBankPath, string p_WaveBankPath)
        {
            m_AudioEngine = new AudioEngine(p_XGSPath);
            m_SoundBank = new SoundBank(m_AudioEngine, p_SoundBankPath);
            m_WaveBank = new WaveBank(m_AudioEngine, p_WaveBankPath);

            return true;
        }

        // the cool way.
        // load a Sound from the current ResMgr and play it.
        public void PlaySound(string p_Name)
        {
            SoundEffect l_SFX = TWObject.ResMgr.LoadSound(p_Name);

            if (l_SFX != null)
            {
                l_SFX.Play();
            }
        }

        public void PlaySound(SoundEffect sfx)
        {
            if (sfx != null)
            {
                sfx.Play();
            }
        }

        /// <summary>
        /// Shared by both PlaySoundOnce overloads, but only the name-based one checks it before
        /// starting a new sound.
        /// </summary>
        private SoundEffectInstance m_CurSound;
        public void PlaySoundOnce(string p_Name)
        {
            // Returns early while the tracked instance is still playing, so calling this every
            // frame starts the sound again only after it has finished.
            if ((m_CurSound != null) && (m_CurSound.State == SoundState.Playing))
                return;

            SoundEffect l_SFX = TWObject.ResMgr.LoadSound(p_Name);

            if (l_SFX != null)
            {
                // The previous instance has stopped playing: it is released before it is replaced.
                if (m_CurSound != null)
                    m_CurSound.Dispose();
                m_CurSound = l_SFX.CreateInstance();
                m_CurSound.Play();
            }
        }

        /// <summary>
        /// Unlike the name-based overload, this one starts unconditionally and replaces the tracked
        /// instance, so a later name-based call will wait for this sound to finish.
        /// </summary>
        public void PlaySoundOnce(SoundEffect p_SE)
        {
            if (p_SE != null)
            {
                m_CurSound = p_SE.CreateInstance();
                m_CurSound.Play();
            }
        }

        // return a Cue for a precomputed sound collection.
        // if no soundbank is loaded, this will always return null.
        public Cue GetCue(string p_Name)
        {
            Cue l_Sound = null;

            if (m_SoundBank != null)
            {
                l_Sound = m_SoundBank.GetCue(p_Name);
            }
            else
            {
                TWObject.Logs.TraceError("TWAudio::GetCue called without initialized soundbank");
            }
            return l_Sound;
        }

        // directly play a cue
        public Cue PlayCue(string p_Name)
        {
            // GetCue returns null when no sound bank is loaded, and that null is passed back to
            // the caller.
            Cue l_Sound = GetCue(p_Name);

            if (l_Sound != null)
            {
                l_Sound.Play();
            }

            return l_Sound;
        }

        //
        // Update Audio subsystem
        //
        public void Update(GameTime p_GT)
        {
            // Until InitFromXACTProject has run the engine is null, so only the playlist is
            // updated.
            if (m_AudioEngine != null)
            {
                m_AudioEngine.Update();
            }

            m_Playlist.Update();
        }
    }
}
