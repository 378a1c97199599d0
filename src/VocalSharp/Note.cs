namespace VocalSharp
{
    /// <summary>
    /// 音符
    /// </summary>
    public class Note
    {
        /// <summary>
        /// 位置, in ticks
        /// </summary>
        public int pos;
        /// <summary>
        /// 时长, in ticks
        /// </summary>
        public int duration;
        public Pitch pitch;
        public string lyric;
        public Trill trill;
        public bool isSelected;
        /// <summary>
        /// 音节, made by the track that holds the note
        /// </summary>
        public Syllable syllable;
        public Note(int pos, int duration, Pitch pitch, string lyric, Trill trill)
        {
            this.pos = pos;
            this.duration = duration;
            this.pitch = pitch;
            this.lyric = lyric;
            this.trill = trill;
        }
    }
    /// <summary>
    /// 音符的副本, drawn while notes are moved
    /// </summary>
    public class NoteView
    {
        public int pos;
        public int duration;
        public Pitch pitch;
        public NoteView(Note note)
        {
            pos = note.pos;
            duration = note.duration;
            pitch = note.pitch;
        }
    }
}
