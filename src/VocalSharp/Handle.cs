/*
 * Keeps one static undo history that every edit shares. Building any Handle records it: the
 * constructor drops the entries past the current position, appends itself and counts it as done,
 * so an edit must already be applied when its handle is made. Undo steps the done counter back and
 * calls OnUndo; Redo calls OnRedo and steps forward. Curve strokes write a span of cells back and
 * redraw, and note creation removes or reinserts its note.
 */
using System;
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
        /// <summary>
        /// Count of entries now applied; entries from this index on can be redone.
        /// </summary>
        private static int done;
        protected Handle()
        {
            // With 5 entries and done 3 after two undos, the 2 redoable entries are dropped and
            // the new one is added, leaving 4 entries, all done.
            history.RemoveRange(done, history.Count - done);
            history.Add(this);
            done++;
        }
        protected abstract void OnUndo();
        protected abstract void OnRedo();
        public static void Undo()
        {
            // With done 3 this undoes history[2] and leaves done at 2; with an empty history or
            // done at 0 nothing happens.
            if (done > 0) history[--done].OnUndo();
        }
        public static void Redo()
        {
            // With done 2 this redoes history[2] and sets done to 3.
            if (done < history.Count) history[done++].OnRedo();
        }
    }
    /// <summary>
    /// A stroke on one of the track's curves: the cells before, the cells after (null for a
    /// reset to the default), from the index of the first cell; redrawn in its view.
    /// </summary>
    public abstract class DrawHandle<T> : Handle
    {
        /// <summary>
        /// When after is given, it must hold at least before.Count values, since redo indexes it by
        /// before's length.
        /// </summary>
        private readonly List<T> before, after, cells;
        private readonly int index;
        /// <summary>
        /// Called at redo time, so a reset writes the track's default as it is then.
        /// </summary>
        private readonly Func<T> byDefault;
        private readonly CurveView view;
        protected readonly NoteTrack track;
        protected DrawHandle(List<T> before, List<T> after, int index, NoteTrack track, List<T> cells, Func<T> byDefault, CurveView view)
        {
            this.before = before;
            this.after = after;
            this.index = index;
            this.track = track;
            this.cells = cells;
            this.byDefault = byDefault;
            this.view = view;
        }
        protected override void OnUndo()
        {
            // For index 10 and 3 saved cells, cells 10, 11 and 12 are written back.
            for (int i = 0; i < before.Count; i++) cells[index + i] = before[i];
            Redraw();
        }
        protected override void OnRedo()
        {
            // A null after means a reset: every cell in the span gets the current default.
            for (int i = 0; i < before.Count; i++) cells[index + i] = after == null ? byDefault() : after[i];
            Redraw();
        }
        protected virtual void Redraw()
        {
            view.Draw();
            Track.VSEditor.NoteTrackWaveRender.Draw();
            // Marks the syllables that overlap ticks index to index+before.Count for rendering
            // again.
            track.CorrectRender(index, index + before.Count);
        }
    }
    public class DrawDYNHandle : DrawHandle<byte>
    {
        /// <summary>
        /// Each curve subclass binds its own cell list, default and view. The lambda reads the
        /// track's default field when it runs.
        /// </summary>
        public DrawDYNHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track, track.DYN, () => track.DefaultDYN, Track.VSEditor.PianoWindow.DYN) { }
    }
    public class DrawSTRHandle : DrawHandle<byte>
    {
        public DrawSTRHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track, track.STR, () => track.DefaultSTR, Track.VSEditor.PianoWindow.STR) { }
    }
    public class DrawBRIHandle : DrawHandle<byte>
    {
        public DrawBRIHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track, track.BRI, () => track.DefaultBRI, Track.VSEditor.PianoWindow.BRI) { }
    }
    public class DrawVOCHandle : DrawHandle<byte>
    {
        public DrawVOCHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track, track.VOC, () => track.DefaultVOC, Track.VSEditor.PianoWindow.VOC) { }
    }
    public class DrawBREHandle : DrawHandle<byte>
    {
        public DrawBREHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track, track.BRE, () => track.DefaultBRE, Track.VSEditor.PianoWindow.BRE) { }
    }
    public class DrawGENHandle : DrawHandle<byte>
    {
        public DrawGENHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track, track.GEN, () => track.DefaultGEN, Track.VSEditor.PianoWindow.GEN) { }
    }
    public class DrawGWLHandle : DrawHandle<byte>
    {
        public DrawGWLHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track, track.GWL, () => track.DefaultGWL, Track.VSEditor.PianoWindow.GWL) { }
    }
    public class DrawXSYHandle : DrawHandle<byte>
    {
        public DrawXSYHandle(List<byte> before, List<byte> after, int index, NoteTrack track) : base(before, after, index, track, track.XSY, () => track.DefaultXSY, Track.VSEditor.PianoWindow.XSY) { }
    }
    /// <summary>
    /// 音高偏移的记录: a reset writes 0; the frequency is computed again before it renders.
    /// </summary>
    public class DrawPITHandle : DrawHandle<short>
    {
        public DrawPITHandle(List<short> before, List<short> after, int index, NoteTrack track) : base(before, after, index, track, track.PIT, () => 0, Track.VSEditor.PianoWindow.PIT) { }
        protected override void Redraw()
        {
            // Frequency is built from pitch plus PIT, so it is recomputed over every index before
            // the base class draws and marks syllables.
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
            // Captured at creation, so undo acts on the track that was being edited then, even if
            // another track is open now.
            track = Track.VSEditor.EditTrack;
        }
        protected override void OnUndo()
        {
            track.RemoveNote(note);
            note.isSelected = false;
            // Clears the note's selection so a removed note is not left selected.
            Track.VSEditor.SelectedNotes.Remove(note);
            Redraw();
        }
        protected override void OnRedo()
        {
            // InsertNote puts the note back in position order and rebuilds the syllables.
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
