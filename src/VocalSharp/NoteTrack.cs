using NAudio.Wave;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VocalSharp
{
    /// <summary>
    /// 音符轨道: notes sung by a singer, their parameter curves (one cell a tick), the pitch and
    /// frequency (one value a project index) and the rendered sound. The rendering is a plain
    /// stand-in for the synthesis engine, which is not among these files (see Render).
    /// </summary>
    public class NoteTrack : Track
    {
        /// <summary>
        /// The ticks a new track's curves cover: 16 bars.
        /// </summary>
        public const int StartDuration = Theory.resolution * 16;
        public const int SampleRate = 44100;
        private const int SamplesPerIndex = SampleRate / Project.IndexRate;
        public Singer Singer;
        /// <summary>
        /// 音符, in position order
        /// </summary>
        public List<Note> Notes = new List<Note>();
        public List<byte> DYN = new List<byte>(), STR = new List<byte>(), BRI = new List<byte>(), VOC = new List<byte>(), BRE = new List<byte>(), GEN = new List<byte>(), GWL = new List<byte>(), XSY = new List<byte>();
        public byte DefaultDYN = 128, DefaultSTR = 128, DefaultBRI = 128, DefaultVOC = 128, DefaultBRE = 128, DefaultGEN = 128, DefaultGWL = 128, DefaultXSY = 128;
        /// <summary>
        /// 音高偏移, in cents over the notes' pitch
        /// </summary>
        public List<short> PIT = new List<short>();
        /// <summary>
        /// 音高 a project index: the sounding note's pitch times 100
        /// </summary>
        public short[] pitch = new short[0];
        /// <summary>
        /// 频率 a project index
        /// </summary>
        public float[] frequency = new float[0];
        /// <summary>
        /// 渲染的声音, SampleRate samples a second
        /// </summary>
        public float[] sound = new float[0];
        /// <summary>
        /// 暂停渲染的次数: rendering runs while it is 0
        /// </summary>
        public int Runable;
        public NoteTrack(string name, Project project, Singer singer) : base(name, project)
        {
            Singer = singer;
            Grow(StartDuration);
            RePitch();
        }
        /// <summary>
        /// The ticks the curves cover
        /// </summary>
        public override int Duration
        {
            get { return DYN.Count; }
        }
        public override int EI
        {
            get { return Notes.Count; }
        }
        public override Sprite Head
        {
            get { return Singer.Head; }
        }
        public override int Total
        {
            get { return Notes.FindAll(note => !note.syllable.isRendered).Count; }
        }
        public override Color Color
        {
            get { return Singer.Color; }
            set { OnColorChange(value); }
        }
        public override void OnColorChange(Color color)
        {
            Singer.Color = color;
            if (VSEditor != null && VSEditor.EditTrack == this) VSEditor.PianoWindowRender.DrawNotes();
        }
        public override Color SelectedColor
        {
            get { return Singer.SelectedColor; }
            set { OnSelectedColorChange(value); }
        }
        public override void OnSelectedColorChange(Color color)
        {
            Singer.SelectedColor = color;
            if (VSEditor != null && VSEditor.EditTrack == this) VSEditor.PianoWindowRender.DrawNotes();
        }
        public void InsertNote(Note note)
        {
            int i = Notes.FindLastIndex(n => n.pos <= note.pos);
            Notes.Insert(i + 1, note);
            ReLink();
        }
        public void InsertNotes(List<Note> notes)
        {
            foreach (Note note in notes) InsertNote(note);
        }
        public void RemoveNote(Note note)
        {
            if (!Notes.Remove(note)) return;
            if (note.syllable != null)
            {
                Unrender(note.syllable);
                note.syllable.shape = null;
            }
            ReLink();
        }
        public void RemoveNotes(List<Note> notes)
        {
            foreach (Note note in notes) RemoveNote(note);
        }
        /// <summary>
        /// Makes each note's syllable and its transitions again where the note or a touching
        /// neighbour changed: " "+s at a start, s+" " at an end, a+" "+b at a joint, one index
        /// shared by both syllables there, on the pitch sample of the note entered.
        /// </summary>
        private void ReLink()
        {
            int end = 0;
            foreach (Note note in Notes) end = Math.Max(end, note.pos + note.duration);
            Grow(end + Syllable.TailLength);
            string[] syllables = Notes.ConvertAll(note => Singer.GetSymbols(note.lyric)).ToArray();
            for (int i = 0; i < Notes.Count; i++)
            {
                Note note = Notes[i];
                Syllable syllable = note.syllable ?? new Syllable(note, this);
                bool touchPrev = i > 0 && Notes[i - 1].pos + Notes[i - 1].duration == note.pos;
                bool touchNext = i < Notes.Count - 1 && note.pos + note.duration == Notes[i + 1].pos;
                string shape = note.pos + " " + note.duration + " " + note.pitch + " " + syllables[i]
                    + (touchPrev ? " <" + syllables[i - 1] : "") + (touchNext ? " >" + syllables[i + 1] + Notes[i + 1].pitch : "");
                if (shape == syllable.shape) continue;
                syllable.shape = shape;
                syllable.syllable = syllables[i];
                syllable.symbol = null;
                syllable.nextSymbol = null;
                syllable.symbolIndex = touchPrev ? Notes[i - 1].syllable.nextSymbolIndex : Singer.GetSymbolIndex(note.pitch, " " + syllables[i]);
                syllable.nextSymbolIndex = touchNext ? Singer.GetSymbolIndex(Notes[i + 1].pitch, syllables[i] + " " + syllables[i + 1]) : Singer.GetSymbolIndex(note.pitch, syllables[i] + " ");
                syllable.ReCUR();
            }
            RePitch();
        }
        /// <summary>
        /// Lengthens the curves to cover the given ticks, and the per-index arrays with them.
        /// </summary>
        private void Grow(int ticks)
        {
            List<byte>[] curves = { DYN, STR, BRI, VOC, BRE, GEN, GWL, XSY };
            byte[] defaults = { DefaultDYN, DefaultSTR, DefaultBRI, DefaultVOC, DefaultBRE, DefaultGEN, DefaultGWL, DefaultXSY };
            while (DYN.Count < ticks)
            {
                for (int i = 0; i < curves.Length; i++) curves[i].Add(defaults[i]);
                PIT.Add(0);
            }
            int indexCount = project.Pos2Index(DYN.Count) + 1;
            if (pitch.Length >= indexCount) return;
            Array.Resize(ref pitch, indexCount);
            Array.Resize(ref frequency, indexCount);
            Array.Resize(ref sound, indexCount * SamplesPerIndex);
        }
        /// <summary>
        /// Each index takes the pitch of the note on, or between notes of the one before (before
        /// the first, of the first).
        /// </summary>
        private void RePitch()
        {
            short value = (short)((Notes.Count > 0 ? (int)Notes[0].pitch : 57) * 100);
            int index = 0;
            foreach (Note note in Notes)
            {
                int start = Clamp(project.Pos2Index(note.pos)), end = Clamp(project.Pos2Index(note.pos + note.duration));
                for (; index < start; index++) pitch[index] = value;
                value = (short)((int)note.pitch * 100);
                for (index = start; index < end; index++) pitch[index] = value;
            }
            for (; index < pitch.Length; index++) pitch[index] = value;
            ReFrequency(0, pitch.Length - 1);
        }
        private int Clamp(int index)
        {
            return Math.Max(0, Math.Min(index, pitch.Length));
        }
        /// <summary>
        /// 重新计算频率 from leftIndex to rightIndex: pitch plus PIT, plus each note's vibrato from
        /// its Trill's share of the note on.
        /// </summary>
        public void ReFrequency(int leftIndex, int rightIndex)
        {
            for (int index = Math.Max(0, leftIndex); index <= rightIndex && index < frequency.Length; index++)
            {
                float cents = pitch[index] + PIT[PosOf(index)];
                foreach (Note note in Notes)
                {
                    int start = project.Pos2Index(note.pos), end = project.Pos2Index(note.pos + note.duration);
                    float trillStart = start + (end - start) * note.trill.pos;
                    if (index >= trillStart && index < end)
                    {
                        float seconds = (index - trillStart) / Project.IndexRate;
                        cents += 100 * note.trill.amplitude * (float)Math.Sin(2 * Math.PI * note.trill.frequency * seconds + note.trill.phase);
                    }
                }
                frequency[index] = Theory.GetFrequency((short)cents);
            }
        }
        /// <summary>
        /// The first tick at or after the index.
        /// </summary>
        private int PosOf(int index)
        {
            int low = 0, high = DYN.Count - 1;
            while (low < high)
            {
                int middle = (low + high) / 2;
                if (project.Pos2Index(middle) < index) low = middle + 1;
                else high = middle;
            }
            return low;
        }
        /// <summary>
        /// 标记需要重新渲染的音节 over the ticks from left to right.
        /// </summary>
        public void CorrectRender(int left, int right)
        {
            foreach (Note note in Notes)
            {
                Syllable syllable = note.syllable;
                if (syllable.headPoints[0].x <= right && syllable.tailPoints[syllable.tailPoints.Count - 1].x >= left)
                    syllable.isRendered = false;
            }
        }
        public void ReAllRender()
        {
            foreach (Note note in Notes) note.syllable.isRendered = false;
        }
        public void Pause()
        {
            Runable++;
        }
        /// <summary>
        /// 渲染一步, run each frame: every syllable not rendered, unless rendering is held.
        /// </summary>
        public void RenderStep()
        {
            if (Runable > 0) return;
            foreach (Note note in Notes)
                if (!note.syllable.isRendered) Render(note.syllable);
        }
        /// <summary>
        /// Stand-in for the synthesis engine, which is not among these files: a tone along the
        /// frequency curve over the syllable's span, as loud as DYN says, faded in over the head
        /// and out over the tail. The syllable's previous tone is taken out of the sound first.
        /// </summary>
        private void Render(Syllable syllable)
        {
            Unrender(syllable);
            int start = SampleOf(syllable.headPoints[0].x), body = SampleOf(syllable.points[0].x);
            int bodyEnd = SampleOf(syllable.points[syllable.points.Count - 1].x), end = SampleOf(syllable.tailPoints[syllable.tailPoints.Count - 1].x);
            syllable.waveStart = start;
            syllable.wave = new float[end - start];
            double phase = 0;
            float loudness = 0;
            for (int n = start; n < end; n++)
            {
                int index = n / SamplesPerIndex;
                if (n % SamplesPerIndex == 0 || n == start) loudness = 0.5f * DYN[PosOf(index)] / 255f;
                phase += 2 * Math.PI * frequency[index] / SampleRate;
                float fade = Math.Min(1, Math.Min((n - start + 1f) / Math.Max(1, body - start), (end - n) / (float)Math.Max(1, end - bodyEnd)));
                float wave = loudness * fade * (float)Math.Sin(phase);
                syllable.wave[n - start] = wave;
                sound[n] += wave;
            }
            syllable.isRendered = true;
        }
        private void Unrender(Syllable syllable)
        {
            if (syllable.wave == null) return;
            for (int i = 0; i < syllable.wave.Length; i++) sound[syllable.waveStart + i] -= syllable.wave[i];
            syllable.wave = null;
        }
        private int SampleOf(float tick)
        {
            return Math.Max(0, Math.Min(project.Pos2Index((int)tick), frequency.Length - 1)) * SamplesPerIndex;
        }
        /// <summary>
        /// The sound's RMS over each tick's index.
        /// </summary>
        public override float[] GetFloatData(int p, int n)
        {
            float[] data = new float[n];
            for (int i = 0; i < n; i++)
            {
                int index = project.Pos2Index(p + i);
                if (index < 0 || index >= frequency.Length) continue;
                double sum = 0;
                for (int s = index * SamplesPerIndex; s < (index + 1) * SamplesPerIndex; s++) sum += sound[s] * sound[s];
                data[i] = (float)Math.Sqrt(sum / SamplesPerIndex);
            }
            return data;
        }
        /// <summary>
        /// One quad a GUI unit from left, right units wide, as high as the sound's RMS there.
        /// </summary>
        public override List<UIVertex[]> GetVertices(float left, float right)
        {
            List<UIVertex[]> vertices = new List<UIVertex[]>();
            for (int x = 0; x < right; x++)
            {
                int tick = (int)VSEditor.PianoX2Pos(left + x);
                if (tick < 0 || tick >= DYN.Count) continue;
                float rms = GetFloatData(tick, 1)[0];
                vertices.Add(new UIVertex[]
                {
                    new UIVertex { position = new Vector3(x, -rms), color = Color },
                    new UIVertex { position = new Vector3(x, rms), color = Color },
                    new UIVertex { position = new Vector3(x + 1, rms), color = Color },
                    new UIVertex { position = new Vector3(x + 1, -rms), color = Color }
                });
            }
            return vertices;
        }
        /// <summary>
        /// Renders what is left, then writes the sound to the end of the last tail as 16-bit PCM
        /// at the track's gain.
        /// </summary>
        public override void WriteWAV(string path, out string info, out int index, out int total, out float progress)
        {
            total = Total;
            index = 0;
            foreach (Note note in Notes)
            {
                if (note.syllable.isRendered) continue;
                Render(note.syllable);
                index++;
            }
            int end = 0;
            foreach (Note note in Notes) end = Math.Max(end, SampleOf(note.syllable.tailPoints[note.syllable.tailPoints.Count - 1].x));
            float[] samples = new float[end];
            for (int i = 0; i < end; i++) samples[i] = sound[i] * Gain;
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(SampleRate, 16, 1)))
            {
                writer.WriteSamples(samples, 0, samples.Length);
            }
            info = path;
            progress = 1;
        }
    }
}
