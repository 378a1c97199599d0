/*
 * Plays pointer, wheel and key input on the piano roll, then checks the notes of the edited track
 * and the editor's view state. A left drag over empty piano draws a note snapped to the grid, and
 * a left click selects a note; Control adds or toggles, and a right drag selects by box. Pressing
 * a selected note moves every selected note, and pressing just inside a note's start or end
 * stretches it. Waits of 31 or 40 frames between clicks keep them from pairing as a double press,
 * which opens the lyric input.
 */
using System.IO;
using UnityEngine;
using VocalSharp;
using Xunit;
using static UnityEngine.EventSystems.PointerEventData;

namespace EditorTests
{
    public class PianoRollTests : SceneTest
    {
        [Fact]
        public void DrawingANoteOnTheGrid()
        {
            // A click without a drag draws nothing.
            Player.Click(InputButton.Left, X(3000), Y(Pitch.C5));
            Assert.Empty(Track.Notes);

            // Ticks 500 to 1000 snap to a note at 480 lasting 480, with the preset singer's
            // default lyric.
            Drag(InputButton.Left, X(500), Y(Pitch.A4), X(1000), Y(Pitch.A4));
            Note note = Assert.Single(Track.Notes);
            Assert.Equal((480, 480, Pitch.A4, "a"), (note.pos, note.duration, note.pitch, note.lyric));
            RectTransform drawn = Editor.PianoWindowRender.Notes[0];
            Assert.True(drawn.gameObject.activeSelf);
            // The note is drawn at x 480 / 10 = 48 and on A4's row, 20 pixels per key.
            Assert.Equal(new Vector2(48, 57 * 20), drawn.anchoredPosition);
            Assert.False(Editor.NewNotePreview.activeSelf);

            WithKey(KeyCode.LeftControl, () => Player.Key(KeyCode.Z, true));
            Player.Key(KeyCode.Z, false);
            Assert.Empty(Track.Notes);
            WithKey(KeyCode.LeftControl, () => Player.Key(KeyCode.Y, true));
            Player.Key(KeyCode.Y, false);
            // Redo restores the same Note object, not a new one.
            Assert.Same(note, Assert.Single(Track.Notes));
        }

        [Fact]
        public void SelectingByClickAndByBox()
        {
            Note a = DrawNote(480, 480, Pitch.A4);
            Note b = DrawNote(1440, 480, Pitch.C5);
            // Clicking inside a selects only it and paints its back in the singer's selected
            // colour.
            Player.Click(InputButton.Left, X(720), Y(Pitch.A4));
            Assert.Equal(new[] { a }, Editor.SelectedNotes);
            Assert.Equal(Singer.DefaultSinger.SelectedColor, Editor.PianoWindowRender.Notes[0].GetComponent<NoteSelf>().Back.color);
            Player.Frame(31);
            WithKey(KeyCode.LeftControl, () => Player.Click(InputButton.Left, X(1680), Y(Pitch.C5)));
            Assert.True(a.isSelected && b.isSelected);
            Player.Frame(31);
            // Control-clicking a note that is already selected removes it from the selection.
            WithKey(KeyCode.LeftControl, () => Player.Click(InputButton.Left, X(720), Y(Pitch.A4)));
            Assert.Equal(new[] { b }, Editor.SelectedNotes);
            // A click on empty piano clears the selection and each note's flag.
            Player.Click(InputButton.Left, X(3000), Y(Pitch.A4));
            Assert.Empty(Editor.SelectedNotes);
            Assert.False(b.isSelected);

            // A plain box drawn flat along E4 still catches the notes at A4 and C5, so only the
            // tick span counts. With Shift, the pitch span Ab4 to Bb4 counts too and drops the C5
            // note. With Control, the box adds to the selection.
            Drag(InputButton.Right, X(0), Y(Pitch.E4), X(2400), Y(Pitch.E4));
            Assert.Equal(new[] { a, b }, Editor.SelectedNotes);
            Assert.False(Editor.NoteSelect.gameObject.activeSelf);
            WithKey(KeyCode.LeftShift, () => Drag(InputButton.Right, X(0), Y(Pitch.Ab4), X(2400), Y(Pitch.Bb4)));
            Assert.Equal(new[] { a }, Editor.SelectedNotes);
            WithKey(KeyCode.LeftControl, () => Drag(InputButton.Right, X(0), Y(Pitch.E4), X(2400), Y(Pitch.E4)));
            Assert.Equal(new[] { a, b }, Editor.SelectedNotes);

            // A box gesture at y 70 shows no selection box.
            Drag(InputButton.Right, X(500), 70, X(1500), 70);
            Assert.False(Editor.NoteSelect.gameObject.activeSelf);
        }

        [Fact]
        public void MovingSelectedNotes()
        {
            Note a = DrawNote(480, 480, Pitch.A4);
            Note b = DrawNote(1440, 480, Pitch.C5);
            Player.Click(InputButton.Left, X(720), Y(Pitch.A4));
            Player.Frame(31);
            WithKey(KeyCode.LeftControl, () => Player.Click(InputButton.Left, X(1680), Y(Pitch.C5)));
            Player.Frame(31);

            // Pressing on b drags both selected notes. A 100-pixel move one key up only shows
            // previews: a's preview sits at 480 + 1000 = 1480, snapped to 1440, on Bb4, while a
            // itself stays at 480.
            Player.PressButton(InputButton.Left, X(1680), Y(Pitch.C5));
            Player.Move(X(1680) + 100, Y(Pitch.C5) + 20);
            Assert.Equal(2, Window.PreviewNotes.Count);
            Assert.Equal((1440, Pitch.Bb4), (Window.PreviewNotes[0].pos, Window.PreviewNotes[0].pitch));
            Assert.Equal(480, a.pos);
            // A 2000-pixel move left would put both notes far below tick 0. On release both are
            // clamped to 0, keep their one-key rise and remain on the track.
            Player.Move(X(1680) - 2000, Y(Pitch.C5) + 20);
            Player.ReleaseButton(InputButton.Left, X(1680) - 2000, Y(Pitch.C5) + 20);
            Assert.Empty(Window.PreviewNotes);
            Assert.Equal((0, Pitch.Bb4), (a.pos, a.pitch));
            Assert.Equal((0, Pitch.Db5), (b.pos, b.pitch));
            Assert.Equal(2, Track.Notes.Count);
        }

        [Fact]
        public void StretchingATailOrAHead()
        {
            Note a = DrawNote(480, 480, Pitch.A4);
            DrawNote(1440, 480, Pitch.A4);
            // Presses one pixel inside a's end (tick 950) and start (tick 490) grab its tail and
            // its head.
            float tail = X(960) - 1, head = X(480) + 1;
            // Stretching the tail 300 pixels would reach tick 3950, but it stops at the next
            // note's start, 1440, so the duration is 960.
            Drag(InputButton.Left, tail, Y(Pitch.A4), tail + 300, Y(Pitch.A4));
            Assert.Equal(960, a.duration);
            // A press just left of 1440 now grabs a's tail. Pulling it back 3000 ticks leaves 240,
            // not less.
            Drag(InputButton.Left, X(1440) - 1, Y(Pitch.A4), X(1440) - 1 - 300, Y(Pitch.A4));
            Assert.Equal(240, a.duration);
            // Moving the head 500 ticks right would pass the end at 720, so nothing changes.
            Drag(InputButton.Left, head, Y(Pitch.A4), head + 50, Y(Pitch.A4));
            Assert.Equal((480, 240), (a.pos, a.duration));
            // Pulling the head left to near tick 190 lands on 240 with the end held at 720, so the
            // duration becomes 480.
            Drag(InputButton.Left, head, Y(Pitch.A4), head - 30, Y(Pitch.A4));
            Assert.Equal((240, 480), (a.pos, a.duration));
        }

        [Fact]
        public void TypingALyricAfterADoubleClick()
        {
            // The written voicebank's default lyric is la, so new notes get it.
            Track.Singer = Singer.ReadSRDX(Path.Combine(Voicebank.Write(), "voice.srdx"));
            Note note = DrawNote(480, 480, Pitch.A4);
            Assert.Equal("la", note.lyric);
            Player.Click(InputButton.Left, X(720), Y(Pitch.A4));
            // After a plain click and 40 frames, the next press counts as a first press. Only the
            // press right after it opens the lyric input, filled with the current lyric.
            Player.Frame(40);
            Player.PressButton(InputButton.Left, X(720), Y(Pitch.A4));
            Assert.False(Editor.LyricInput.gameObject.activeSelf);
            Player.ReleaseButton(InputButton.Left, X(720), Y(Pitch.A4));
            Player.PressButton(InputButton.Left, X(720), Y(Pitch.A4));
            Assert.True(Editor.LyricInput.gameObject.activeSelf);
            Assert.Equal("la", Editor.LyricInput.text);
            Player.ReleaseButton(InputButton.Left, X(720), Y(Pitch.A4));
            // Ending the edit sets both the lyric and the syllable, and hides the input. The
            // syllable renders on the next frame.
            Player.EndEdit("LyricInput", "ka");
            Assert.Equal(("ka", "ka"), (note.lyric, note.syllable.syllable));
            Assert.False(Editor.LyricInput.gameObject.activeSelf);
            Player.Frame();
            Assert.True(note.syllable.isRendered);
        }

        [Fact]
        public void ContextMenuAndColourPanels()
        {
            Note note = DrawNote(480, 480, Pitch.A4);
            // A right click on a note selects it and opens its menu at the pointer.
            Player.PressButton(InputButton.Right, X(720), Y(Pitch.A4));
            Player.ReleaseButton(InputButton.Right, X(720), Y(Pitch.A4));
            Assert.True(note.isSelected);
            Assert.True(Editor.NoteSelfMenu.activeSelf);
            Assert.Equal(new Vector3(X(720), Y(Pitch.A4)), Editor.NoteSelfMenu.transform.position);

            Player.Frame(31);
            // A click with C held on a note closes the menu and opens the singer colour panel for
            // this track. On empty piano it opens the piano colour panel and draws no note.
            WithKey(KeyCode.C, () => Player.Click(InputButton.Left, X(700), Y(Pitch.A4)));
            Assert.False(Editor.NoteSelfMenu.activeSelf);
            Assert.True(Editor.SingerColor.activeSelf);
            Assert.Same(Track.TrackPanel, Editor.EditTrackPanel);
            Assert.False(Editor.PianoColor.activeSelf);
            WithKey(KeyCode.C, () => Player.Click(InputButton.Left, X(3000), Y(Pitch.A4)));
            Assert.True(Editor.PianoColor.activeSelf);
            Assert.Single(Track.Notes);
        }

        [Fact]
        public void WheelAndMiddleButtonScrollAndZoom()
        {
            RectTransform content = Editor.PianoInterface;
            Player.Move(500, 500);
            Vector2 start = content.anchoredPosition;
            // The wheel scrolls 1 pixel vertically and Shift+wheel 5 pixels horizontally.
            // Control+wheel down zooms x to 0.08 and resizes the content to the track length, and
            // Alt+wheel sets quantization to 16.
            Player.Wheel(1);
            Assert.Equal(start.y - 1, content.anchoredPosition.y, 3);
            WithKey(KeyCode.LeftShift, () => Player.Wheel(-1));
            Assert.Equal(start.x - 5, content.anchoredPosition.x, 3);
            WithKey(KeyCode.LeftControl, () => Player.Wheel(-1));
            Assert.Equal(0.08f, Editor.PianoScaleX, 4);
            Assert.Equal(Editor.Pos2PianoX(Editor.Duration), content.sizeDelta.x, 3);
            WithKey(KeyCode.LeftAlt, () => Player.Wheel(1));
            Assert.Equal(16, Editor.PianoQuantificationLevel);
            // The wheel with the middle button held zooms y to 1.25. The 120 frames let the motion
            // settle.
            Player.PressButton(InputButton.Middle, 500, 500);
            Player.Wheel(1);
            Assert.Equal(1.25f, Editor.PianoScaleY, 4);
            Player.ReleaseButton(InputButton.Middle, 500, 500);
            Player.Frame(120);

            Vector2 rest = content.anchoredPosition;
            Player.PressButton(InputButton.Middle, 500, 500);
            // A middle drag moves the content by the pointer's offset, and after release the
            // content keeps sliding the same way.
            Player.Move(300, 400);
            Assert.Equal(rest + new Vector2(-200, -100), content.anchoredPosition);
            Player.ReleaseButton(InputButton.Middle, 300, 400);
            Assert.True(content.anchoredPosition.x < rest.x - 200);
            Player.Frame(300);
            float x = content.anchoredPosition.x;
            // Once the content is still, the scrollbar value is its x as a share of the scrollable
            // width.
            Assert.Equal(x / -(content.sizeDelta.x - 984), Window.horizontalScrollbar.value, 3);

            // Dragging past the start shows the content beyond x 0. It then eases back to 0, and
            // the scrollbar returns to 0.
            Drag(InputButton.Middle, 300, 500, 300 - x + 200, 500);
            Assert.True(content.anchoredPosition.x > 0 && content.anchoredPosition.x < 200);
            Player.Frame(300);
            Assert.Equal(0, content.anchoredPosition.x, 1);
            Assert.Equal(0, Window.horizontalScrollbar.value, 3);
        }
    }
}
