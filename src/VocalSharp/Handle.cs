using System.Collections.Generic;

namespace VocalSharp
{
    /// <summary>
    /// 撤销记录: each one enters the one history as it is made; Ctrl+Z undoes the last done,
    /// Ctrl+Y redoes the next.
    /// </summary>
    public abstract class Handle
    {
        private static readonly List<Handle> history = new List<Handle>();
        private static int done;
        protected Handle()
        {
            history.RemoveRange(done, history.Count - done);
            history.Add(this);
            done++;
        }
        protected abstract void OnUndo();
        protected abstract void OnRedo();
        public static void Undo()
        {
            if (done > 0) history[--done].OnUndo();
        }
        public static void Redo()
        {
            if (done < history.Count) history[done++].OnRedo();
        }
    }
    /// <summary>
    /// A stroke on one of the track's curves: the cells before, the cells after (null for a
    /// reset to the default), from the index of the first cell.
    /// </summary>
    public abstract class DrawHandle<T> : Handle
    {
        private readonly List<T> before, after;
        private readonly int index;
        protected readonly NoteTrack track;
        protected DrawHandle(List<T> before, List<T> after, int index, NoteTrack track)
        {
            this.before = before;
            this.after = after;
            this.index = index;
            this.track = track;
        }
        protected abstract List<T> Cells { get; }
        protected abstract T Default { get; }
        protected abstract CurveView View { get; }
        protected override void OnUndo()
        {
            for (int i = 0; i < before.Count; i++) Cells[index + i] = before[i];
            Redraw();
        }
        protected override void OnRedo()
        {
            for (int i = 0; i < before.Count; i++) Cells[index + i] = after == null ? Default : after[i];
            Redraw();
        }
        protected virtual void Redraw()
        {
            View.Draw();
            Track.VSEditor.NoteTrackWaveRender.Draw();
            track.CorrectRender(index, index + before.Count);
        }
    }
    public class DrawDYNHandle : DrawHandle<byte>
    {
        public DrawDYNHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track) { }
        protected override List<byte> Cells => track.DYN;
        protected override byte Default => track.DefaultDYN;
        protected override CurveView View => Track.VSEditor.PianoWindow.DYN;
    }
    public class DrawSTRHandle : DrawHandle<byte>
    {
        public DrawSTRHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track) { }
        protected override List<byte> Cells => track.STR;
        protected override byte Default => track.DefaultSTR;
        protected override CurveView View => Track.VSEditor.PianoWindow.STR;
    }
    public class DrawBRIHandle : DrawHandle<byte>
    {
        public DrawBRIHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track) { }
        protected override List<byte> Cells => track.BRI;
        protected override byte Default => track.DefaultBRI;
        protected override CurveView View => Track.VSEditor.PianoWindow.BRI;
    }
    public class DrawVOCHandle : DrawHandle<byte>
    {
        public DrawVOCHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track) { }
        protected override List<byte> Cells => track.VOC;
        protected override byte Default => track.DefaultVOC;
        protected override CurveView View => Track.VSEditor.PianoWindow.VOC;
    }
    public class DrawBREHandle : DrawHandle<byte>
    {
        public DrawBREHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track) { }
        protected override List<byte> Cells => track.BRE;
        protected override byte Default => track.DefaultBRE;
        protected override CurveView View => Track.VSEditor.PianoWindow.BRE;
    }
    public class DrawGENHandle : DrawHandle<byte>
    {
        public DrawGENHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track) { }
        protected override List<byte> Cells => track.GEN;
        protected override byte Default => track.DefaultGEN;
        protected override CurveView View => Track.VSEditor.PianoWindow.GEN;
    }
    public class DrawGWLHandle : DrawHandle<byte>
    {
        public DrawGWLHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track) { }
        protected override List<byte> Cells => track.GWL;
        protected override byte Default => track.DefaultGWL;
        protected override CurveView View => Track.VSEditor.PianoWindow.GWL;
    }
    public class DrawXSYHandle : DrawHandle<byte>
    {
        public DrawXSYHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track) { }
        protected override List<byte> Cells => track.XSY;
        protected override byte Default => track.DefaultXSY;
        protected override CurveView View => Track.VSEditor.PianoWindow.XSY;
    }
    /// <summary>
    /// 音高偏移的记录: a reset writes 0; the span's frequency is computed again before it renders.
    /// </summary>
    public class DrawPITHandle : DrawHandle<short>
    {
        public DrawPITHandle(List<short> before, List<short> after, int index, NoteTrack track) : base(before, after, index, track) { }
        protected override List<short> Cells => track.PIT;
        protected override short Default => 0;
        protected override CurveView View => Track.VSEditor.PianoWindow.PIT;
        protected override void Redraw()
        {
            track.ReFrequency(0, track.frequency.Length - 1);
            base.Redraw();
        }
    }
    /// <summary>
    /// 新建音符的记录: undo takes the note out of the track, redo puts it back.
    /// </summary>
    public class NewNoteHandle : Handle
    {
        private readonly Note note;
        private readonly NoteTrack track;
        public NewNoteHandle(Note note)
        {
            this.note = note;
            track = Track.VSEditor.EditTrack;
        }
        protected override void OnUndo()
        {
            track.RemoveNote(note);
            note.isSelected = false;
            Track.VSEditor.SelectedNotes.Remove(note);
            Redraw();
        }
        protected override void OnRedo()
        {
            track.InsertNote(note);
            Redraw();
        }
        private void Redraw()
        {
            Track.VSEditor.PianoWindowRender.DrawNotes();
            track.TrackBox.Draw();
        }
    }
}
