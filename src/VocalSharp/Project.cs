using System.Collections.Generic;

namespace VocalSharp
{
    /// <summary>
    /// 工程
    /// </summary>
    public class Project
    {
        /// <summary>
        /// The per-index arrays (a track's pitch and frequency, its sound in frames) hold this
        /// many indices a second.
        /// </summary>
        public const int IndexRate = 100;
        /// <summary>
        /// 音轨; a track adds itself when it is made
        /// </summary>
        public List<Track> Tracks = new List<Track>();
        /// <summary>
        /// 速度, in position order; a new project has 120 BPM from tick 0
        /// </summary>
        public List<Tempo> Tempos = new List<Tempo> { new Tempo(0, 120) };
        /// <summary>
        /// 新音符的颤音
        /// </summary>
        public Trill DefaultTrill = Trill.DefaultTrill;
        /// <summary>
        /// 是否有音轨独奏
        /// </summary>
        public bool HasSolo
        {
            get { return Tracks.Exists(track => track.IsSolo); }
        }
        /// <summary>
        /// 位置对应的索引: each tempo's Index is where it starts, following from the tempo before
        /// it, and its BPMConst the indices a tick (a beat is a quarter of Theory.resolution).
        /// </summary>
        public int Pos2Index(int pos)
        {
            Tempo tempo = null;
            foreach (Tempo next in Tempos)
            {
                next.BPMConst = IndexRate * 60.0 / (next.bpm * Theory.resolution / 4);
                next.Index = tempo == null ? 0 : tempo.Index + (int)((next.pos - tempo.pos) * tempo.BPMConst);
                if (tempo != null && next.pos > pos) break;
                tempo = next;
            }
            return tempo.Index + (int)((pos - tempo.pos) * tempo.BPMConst);
        }
    }
}
