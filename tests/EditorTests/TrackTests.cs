/*
 * Exercises a note track in the shared scene. The tests cover note ordering and the transition
 * symbols chosen for touching syllables, pitch offsets feeding the frequency curve, and
 * tick-to-index mapping under a tempo change. They also cover rendering each frame with pausing
 * and WAV export, and the gain, pan, mute and solo state.
 */
using System.IO;
using NAudio.Wave;
using VocalSharp;
using Xunit;

namespace EditorTests
{
    public class TrackTests : SceneTest
    {
        /// <summary>
        /// Builds a note with the project's default trill, inserts it into Track and returns it for
        /// later asserts.
        /// </summary>
        private Note Insert(int pos, int duration, string lyric, Pitch pitch = Pitch.A4)
        {
            Note note = new Note(pos, duration, pitch, lyric, Editor.EditProject.DefaultTrill);
            Track.InsertNote(note);
            return note;
        }

        [Fact]
        public void NotesStayOrderedAndTouchingSyllablesShareTheirTransition()
        {
            // A4 is index 57, below 60, so every note here uses sample "low".
            Track.Singer = Singer.ReadSRDX(Path.Combine(Voicebank.Write(), "voice.srdx"));
            Note third = Insert(40000, 480, "la");
            Note first = Insert(0, 480, "la");
            Note second = Insert(480, 480, "ka");
            Assert.Equal(new[] { first, second, third }, Track.Notes);
            Assert.True(Track.DYN.Count >= 40480 && Track.PIT.Count == Track.DYN.Count);

            Assert.Equal("ka", second.syllable.syllable);
            Assert.Same(first.syllable.nextSymbolIndex, second.syllable.symbolIndex);
            Assert.True(second.syllable.symbolIndex == Track.Singer.GetSymbolIndex("low", "la ka"));
            Assert.True(first.syllable.symbolIndex == Track.Singer.GetSymbolIndex("low", " la"));
            // The head's y is the joint symbol's frame count, and "la ka" has 4 frames in the
            // voicebank.
            Assert.Equal(new UnityEngine.Vector2(480, 4), second.syllable.headPoints[1]);

            // With first removed, second starts from silence and ends before the note at 40000, so
            // both its ends use the space-padded symbols.
            Track.RemoveNote(first);
            Assert.True(second.syllable.symbolIndex == Track.Singer.GetSymbolIndex("low", " ka"));
            Assert.True(second.syllable.nextSymbolIndex == Track.Singer.GetSymbolIndex("low", "ka "));
        }

        [Fact]
        public void PitchOffsetsAndTempoChangesReachTheFrequency()
        {
            Note note = Insert(1920, 1920, "a");
            // Zero trill amplitude keeps the frequency flat, which makes the values below exact.
            note.trill.amplitude = 0;
            // PIT is indexed by tick, and 100 there raises A4 by one semitone to 466.16 Hz while
            // the base pitch stays 5700.
            for (int i = 1920; i < 3840; i++) Track.PIT[i] = 100;
            Project project = Editor.EditProject;
            Track.ReFrequency(project.Pos2Index(1920), project.Pos2Index(3840));
            Assert.Equal(5700, Track.pitch[project.Pos2Index(2000)]);
            Assert.Equal(466.16f, Track.frequency[project.Pos2Index(2000)], 1);
            Assert.Equal(466.16f, Track.frequency[project.Pos2Index(3800)], 1);
            // 3900 lies past the note's end at 3840, where PIT is 0.
            Assert.Equal(440f, Track.frequency[project.Pos2Index(3900)], 1);

            Assert.Equal(200, project.Pos2Index(1920));
            // A tempo of 60 from tick 1920 leaves earlier indices alone, but the next 1920 ticks
            // now span 400 indices where the first 1920 took 200.
            project.Tempos.Add(new Tempo(1920, 60));
            Assert.Equal(200, project.Pos2Index(1920));
            Assert.Equal(600, project.Pos2Index(3840));
        }

        [Fact]
        public void NotesRenderEachFrameUnlessHeld()
        {
            Note note = Insert(960, 960, "a");
            Player.Frame();
            Assert.True(note.syllable.isRendered);
            Assert.Equal(0, Track.Total);
            float[] rms = Track.GetFloatData(0, 1920);
            Assert.Equal(0f, rms[100]);
            Assert.True(rms[1400] > 0.1f);

            // The corrected range overlaps the note, so its rendered flag clears. While paused, a
            // frame renders nothing. Lowering Runable lets the next frame redo it with the same
            // result.
            Track.CorrectRender(1000, 1100);
            Assert.False(note.syllable.isRendered);
            Track.Pause();
            Player.Frame();
            Assert.False(note.syllable.isRendered);
            Track.Runable--;
            Player.Frame();
            Assert.True(note.syllable.isRendered);
            Assert.Equal(rms[1400], Track.GetFloatData(1400, 1)[0], 4);

            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".wav");
            Track.CorrectRender(1000, 1100);
            Track.WriteWAV(path, out string info, out int index, out int total, out float progress);
            Assert.Equal((1, 1, 1f), (index, total, progress));
            using (WaveFileReader reader = new WaveFileReader(path))
            {
                Assert.Equal(16, reader.WaveFormat.BitsPerSample);
                // The expected length counts 960 ticks per second up to the note's end at 1920,
                // plus the syllable tail.
                Assert.Equal((1920 + Syllable.TailLength) / 960.0, reader.TotalTime.TotalSeconds, 2);
                byte[] data = new byte[reader.Length];
                reader.ReadExactly(data);
                Assert.Contains(data, b => b != 0);
            }
        }

        [Fact]
        public void MixerState()
        {
            Track.Gain = 0.5f;
            Track.Pan = -0.5f;
            // The gain slider shows gain times 10 and the pan slider shows pan times 100.
            Assert.Equal(5f, Track.TrackPanel.GainSlider.value);
            Assert.Equal(-50f, Track.TrackPanel.PanSlider.value);
            Assert.True(Track.HasVoice);
            Track.IsMute = true;
            Assert.False(Track.HasVoice);

            TrackPanel panel = new UnityEngine.GameObject("panel").AddComponent<TrackPanel>();
            panel.Mute = new UnityEngine.GameObject("mute").AddComponent<UnityEngine.UI.Toggle>();
            panel.Solo = new UnityEngine.GameObject("solo").AddComponent<UnityEngine.UI.Toggle>();
            NoteTrack other = new NoteTrack("other", Editor.EditProject, Singer.DefaultSinger) { TrackPanel = panel };
            Assert.True(other.HasVoice);
            // Track is still muted from above, yet solo gives it voice and silences the track that
            // is not soloed.
            Track.IsSolo = true;
            Assert.True(Track.HasVoice);
            Assert.False(other.HasVoice);
        }
    }
}
