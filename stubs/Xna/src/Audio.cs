// Stand-in for Microsoft's XNA framework: audio, media and gamer services. A sound device is not
// rebuilt: sounds, songs, XACT banks and cues keep their state and play no sound. Guide answers
// trial mode (not bought) unless a test's own call sets SimulateTrialMode to false.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState { Playing, Paused, Stopped }

    public class SoundEffect : IDisposable
    {
        public TimeSpan Duration { get; private set; }
        internal SoundEffect(TimeSpan p_Duration) { Duration = p_Duration; }

        public bool Play() { CreateInstance().Play(); return true; }
        public SoundEffectInstance CreateInstance() { return new SoundEffectInstance(this); }
        public void Dispose() { }
    }

    public class SoundEffectInstance : IDisposable
    {
        private SoundEffect m_Effect;
        private SoundState m_State = SoundState.Stopped;
        private DateTime m_Started;

        internal SoundEffectInstance(SoundEffect p_Effect) { m_Effect = p_Effect; }


        /// <summary>Playing until the sound's duration has passed.</summary>
        public SoundState State
        {
            get
            {
                // In this stub the state falls to Stopped by wall-clock time and nothing is heard;
                // XNA's instance plays the sound and tracks its real playback.
                if (m_State == SoundState.Playing && DateTime.Now - m_Started >= m_Effect.Duration)
                    m_State = SoundState.Stopped;
                return m_State;
            }
        }

        public void Play() { m_Started = DateTime.Now; m_State = SoundState.Playing; }
        public void Stop() { m_State = SoundState.Stopped; }
        public void Pause() { m_State = SoundState.Paused; }
        public void Dispose() { }
    }

    public class AudioEngine : IDisposable
    {
        public AudioEngine(string p_SettingsFile)
        {
            if (!File.Exists(p_SettingsFile))
                throw new FileNotFoundException("Could not find the XACT settings file.", p_SettingsFile);
        }
        /// <summary>
        /// Does nothing in this stub; XNA's AudioEngine.Update advances the engine's playing cues.
        /// </summary>
        public void Update() { }
        public void Dispose() { }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine p_Engine, string p_Path)
        {
            if (!File.Exists(p_Path))
                throw new FileNotFoundException("Could not find the wave bank.", p_Path);
        }
        public void Dispose() { }
    }

    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine p_Engine, string p_Path)
        {
            if (!File.Exists(p_Path))
                throw new FileNotFoundException("Could not find the sound bank.", p_Path);
        }
        public Cue GetCue(string p_Name) { return new Cue(p_Name); }
        public void Dispose() { }
    }

    public class Cue : IDisposable
    {
        public string Name { get; private set; }
        public bool IsPlaying { get; private set; }
        internal Cue(string p_Name) { Name = p_Name; }
        /// <summary>
        /// In this stub IsPlaying stays true once set, whereas XNA's cue reports false again when
        /// its sound ends.
        /// </summary>
        public void Play() { IsPlaying = true; }
        public void Dispose() { }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    public sealed class Song : IDisposable
    {
        public string Name { get; private set; }
        public TimeSpan Duration { get; private set; }
        internal Song(string p_Name, TimeSpan p_Duration) { Name = p_Name; Duration = p_Duration; }
        public void Dispose() { }
    }

    public static class MediaPlayer
    {
        private static float g_Volume = 1.0f;

        public static MediaState State { get; private set; }
        public static Song Song { get; private set; }

        public static float Volume
        {
            get { return g_Volume; }
            set { g_Volume = MathHelper.Clamp(value, 0, 1); }
        }

        public static void Play(Song p_Song)
        {
            Song = p_Song;
            State = MediaState.Playing;
        }

        public static void Stop() { State = MediaState.Stopped; }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool g_SimulateTrialMode = true;

        /// <summary>The stand-in has no store: the game is in trial unless a test sets SimulateTrialMode to false.</summary>
        public static bool SimulateTrialMode
        {
            get { return g_SimulateTrialMode; }
            set { g_SimulateTrialMode = value; }
        }

        public static bool IsTrialMode { get { return g_SimulateTrialMode; } }
    }
}
