/*
 * Checks the engine's audio layer, the morphable values and the timer. WriteAudio lays out the
 * content that Engine.Run writes into a fresh game folder before the game starts: a sound, three
 * songs, a SMIL playlist, three XACT project files and an assets list. The two audio tests run
 * their bodies at the end of the game's Initialize, so TWObject.Audio and TWObject.ResMgr are
 * already set up when they start. The morphable and timer tests build their objects directly and
 * need no game.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using SybeVan.Xna;
using SybeVan.Xna.Audio;
using SybeVan.Xna.gfx2d;
using Xunit;

namespace SybeVan.Tests
{
    /// <summary>
    /// 004: audio and the playlist, values over time and the timer.
    /// </summary>
    public class AudioValueTests
    {
        /// <summary>
        /// Engine.Xnb creates the asset's folder under Content and returns its .xnb path; the SMIL
        /// and assets files go straight into the folders they are read from.
        /// </summary>
        private static void WriteAudio(string p_Dir)
        {
            XnbWriter.Sound(Engine.Xnb(p_Dir, "AudioFX/boom"), 200);
            foreach (string l_Song in new[] { "a", "b", "c" })
                XnbWriter.Song(Engine.Xnb(p_Dir, "Soundtracks/" + l_Song), 10000);
            // Four audio entries with a comment node between the first two: A by X, B, a titled
            // entry with no src, and c with no title. The untitled c is the last entry, which is
            // why the backward wrap below yields an empty Title.
            File.WriteAllText(Path.Combine(p_Dir, "playlist.smil"),
                "<smil><body><seq><audio src='a' title='A' author='X'/><!-- next --><audio src='b' title='B'/><audio title='none'/><audio src='c'/></seq></body></smil>");
            Directory.CreateDirectory(Path.Combine(p_Dir, "Content/Audio"));
            foreach (string l_File in new[] { "game.xgs", "sounds.xsb", "waves.xwb" })
                File.WriteAllText(Path.Combine(p_Dir, "Content/Audio", l_File), "xact");
            File.WriteAllText(Path.Combine(p_Dir, "Content/assets.xml"),
                "<assets><group id='sfx' load='immediate'><xact src='game.xgs' soundbank='sounds.xsb' wavebank='waves.xwb'/><sound name='boom' src='boom'/></group></assets>");
        }

        [Fact]
        public void Playlist_PlaysWrapsAndFadesThroughTheAudioUpdate()
        {
            Engine.Run(WriteAudio, p_Game =>
            {
                TWPlaylist l_List = TWObject.Audio.PlayList;
                Assert.Null(l_List.PlayFirstSong());
                Assert.True(l_List.LoadFromFile(Path.Combine(p_Game.Dir, "playlist.smil")));
                TWSong l_First = l_List.PlayFirstSong();
                Assert.Equal("A", l_First.Title);
                Assert.Equal("X", l_First.Author);
                Assert.Same(l_First.m_Song, MediaPlayer.Song);
                Assert.True(l_List.IsPlaying());
                // From the first song, Prev wraps to the last entry, c; Next then wraps from there
                // back to A.
                Assert.Equal("", l_List.PlayPrevSong().Title);
                Assert.Equal("A", l_List.PlayNextSong().Title);
                Assert.Equal("B", l_List.PlayNextSong().Title);
                Assert.Null(l_List.PlaySong(3));
                TWSong l_Random = l_List.PlayRandomSong();
                Assert.Same(l_List.CurrentSong, l_Random);

                // A new song fades in, one step per frame.
                Assert.Equal(0f, MediaPlayer.Volume);
                // Engine.Time(0) gives zero elapsed time, so the fade moves per Update call: 30
                // calls take the volume from 0 to 0.5, about 1/60 a call. The 40 further calls
                // would add about 0.67, so ending at exactly 1 shows the volume is held at full.
                for (int i = 0; i < 30; i++)
                    TWObject.Audio.Update(Engine.Time(0));
                Assert.Equal(0.5f, MediaPlayer.Volume, 3);
                for (int i = 0; i < 40; i++)
                    TWObject.Audio.Update(Engine.Time(0));
                Assert.Equal(1f, MediaPlayer.Volume);
                // Fading out from full at that pace takes 60 calls: after 30 the song still plays,
                // and only once the volume reaches 0 is it stopped.
                l_List.FadeOutStop();
                for (int i = 0; i < 30; i++)
                    TWObject.Audio.Update(Engine.Time(0));
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                for (int i = 0; i < 30; i++)
                    TWObject.Audio.Update(Engine.Time(0));
                Assert.Equal(0f, MediaPlayer.Volume);
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);

                Assert.False(new TWPlaylist().LoadFromFile(Path.Combine(p_Game.Dir, "missing.smil")));
            });
        }

        [Fact]
        public void Audio_PlaysCuesOfTheXactProjectInTheAssetsList()
        {
            // The assets list marks the sfx group immediate, so the sound and the XACT project are
            // ready when this body runs.
            Engine.Run(WriteAudio, p_Game =>
            {
                Assert.NotNull(TWObject.ResMgr.Sounds["boom"]);
                TWObject.Audio.PlaySound("boom");
                TWObject.Audio.PlaySoundOnce("boom");
                TWObject.Audio.PlaySoundOnce("missing");
                var l_Cue = TWObject.Audio.PlayCue("explosion");
                Assert.Equal("explosion", l_Cue.Name);
                Assert.True(l_Cue.IsPlaying);
                Assert.False(TWObject.Audio.GetCue("other").IsPlaying);
            });
            // This run writes no content, so there is no soundbank: PlayCue gives null and the
            // reason goes to logs.htm in the game's working folder.
            Engine.Run(p_Game =>
            {
                Assert.Null(TWObject.Audio.PlayCue("explosion"));
                Assert.Contains("TWAudio::GetCue called without initialized soundbank", File.ReadAllText("logs.htm"));
            });
        }

        [Fact]
        public void Morphables_MapTheirRangeOntoTheirValuesClamped()
        {
            TWMorphableFloat l_Float = new TWMorphableFloat();
            // Positions 0 to 100 map linearly onto values 2 to 4: position 25 gives 2 + 2 × 25/100
            // = 2.5, and positions below the range give the start value.
            l_Float.SetRange(2, 4, 0, 100);
            l_Float.SetPosition(25);
            Assert.Equal(2.5f, l_Float.Value);
            l_Float.SetPosition(-5);
            Assert.Equal(2f, l_Float.Value);
            // The position itself is clamped: 150 becomes 100, IncPosition cannot pass it, and
            // DecPosition then lands on 99, giving 2 + 2 × 0.99 = 3.98.
            l_Float.SetPosition(150);
            l_Float.IncPosition();
            Assert.Equal(4f, l_Float.Value);
            l_Float.DecPosition();
            Assert.Equal(3.98f, l_Float.Value, 4);
            // Equal start and end positions give the start value.
            l_Float.SetRange(1, 5, 10, 10);
            l_Float.SetPosition(10);
            Assert.Equal(1f, l_Float.Value);

            TWMorphableVector3 l_Vector = new TWMorphableVector3();
            Assert.True(l_Vector.IsComplete);
            // Four steps cover the range, so one IncPosition moves a quarter of the way, to (1, 2,
            // 0).
            l_Vector.SetRange(Vector3.Zero, new Vector3(4, 8, 0), 0, 4);
            Assert.False(l_Vector.IsComplete);
            l_Vector.IncPosition();
            Assert.Equal(new Vector3(1, 2, 0), l_Vector.Value);
            for (int i = 0; i < 5; i++)
                l_Vector.IncPosition();
            Assert.True(l_Vector.IsComplete);
            Assert.Equal(new Vector3(4, 8, 0), l_Vector.Value);

            TWMorphableColor l_Color = new TWMorphableColor();
            l_Color.SetRange(Color.Black, new Color(200, 100, 0), 10, 30);
            // Position 15 is 5 of the 20 steps from 10 to 30, so the colour is a quarter of (200,
            // 100, 0).
            l_Color.SetPosition(15);
            Assert.Equal(new Color(50, 25, 0), l_Color.Value);
            l_Color.SetPosition(99);
            Assert.Equal(new Color(200, 100, 0), l_Color.Value);

            TWMorphableQuad l_Quad = new TWMorphableQuad();
            l_Quad.SetRange(new Rectangle(0, 0, 0, 10), new Rectangle(0, 0, 200, 10), 0, 100);
            // Only the width changes: a quarter of 200 is 50, and -1 falls back to the start
            // rectangle.
            l_Quad.SetPosition(25);
            Assert.Equal(new Rectangle(0, 0, 50, 10), l_Quad.ValueAsRect);
            l_Quad.SetPosition(-1);
            Assert.Equal(new Rectangle(0, 0, 0, 10), l_Quad.ValueAsRect);
        }

        [Fact]
        public void Timer_RunsCountsDownPausesAndResumes()
        {
            TWTimer l_Timer = new TWTimer();
            // A count-down reports the time left, just under 2 seconds, and ToString prints it as
            // hours, minutes and seconds with a fraction.
            l_Timer.StartCountDown(2);
            TimeSpan l_Left = l_Timer.ElapsedTime;
            Assert.InRange(l_Left.TotalSeconds, 1.5, 2.0);
            Assert.StartsWith("00:00:01.", l_Timer.ToString());

            l_Timer.Start();
            Thread.Sleep(100);
            l_Timer.Pause();
            TimeSpan l_Paused = l_Timer.ElapsedTime;
            Assert.True(l_Paused.TotalMilliseconds >= 90);
            Thread.Sleep(200);
            // Pause freezes the value; Resume adds the new running time on top of it rather than
            // starting from zero, and Stop freezes it as Pause does.
            Assert.Equal(l_Paused, l_Timer.ElapsedTime);
            l_Timer.Resume();
            Thread.Sleep(100);
            Assert.InRange(l_Timer.ElapsedTime.TotalMilliseconds, l_Paused.TotalMilliseconds + 90, l_Paused.TotalMilliseconds + 400);
            l_Timer.Stop();
            TimeSpan l_Stopped = l_Timer.ElapsedTime;
            Thread.Sleep(50);
            Assert.Equal(l_Stopped, l_Timer.ElapsedTime);

            l_Timer.StartCountDown(0);
            Thread.Sleep(20);
            Assert.Equal(TimeSpan.Zero, l_Timer.ElapsedTime);
        }
    }
}
