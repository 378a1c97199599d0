/*
 * Drives the transition editor with simulated pointer input over two touching notes. Long marks on
 * the wave strip move a head, a joint or a tail. Short marks and curve-view points are added,
 * moved, reshaped and removed. A click near the strip's top opens the sample panel for the joint.
 * Edits made while paused stay unrendered until Runable is lowered and a frame runs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using VocalSharp;
using Xunit;
using static UnityEngine.EventSystems.PointerEventData;

namespace EditorTests
{
    /// <summary>
    /// Two touching notes, "la" then "ka", on the test voicebank; the wave strip runs from y 40 to
    /// 100 and a mark's piano X is its tick / 10.
    /// </summary>
    public class TransitionTests : SceneTest
    {
        /// <summary>
        /// A height inside the wave strip, below the band at 45 used to open the sample panel.
        /// </summary>
        private const float Strip = 80;
        private readonly Note a, b;

        public TransitionTests() : base(Path.Combine(Voicebank.Write(), "voice.srdx"))
        {
            a = new Note(480, 480, Pitch.A4, "la", Trill.DefaultTrill);
            b = new Note(960, 480, Pitch.A4, "ka", Trill.DefaultTrill);
            Track.InsertNotes(new System.Collections.Generic.List<Note> { a, b });
            Player.SetToggle("EditWave", true);
        }

        [Fact]
        public void CurvesAndLongMarks()
        {
            // Each head and tail spans 60 ticks and rises to its symbol's frame count: 3 for " la"
            // and 4 for "la ka".
            Assert.Equal(new[] { new Vector2(420, 0), new Vector2(480, 3) }, a.syllable.headPoints);
            Assert.Equal(new[] { new Vector2(960, 0), new Vector2(1020, 4) }, a.syllable.tailPoints);
            // The marks sit at tick / 10, at head start 420, note start 480, joint 960, note end
            // 1440 and tail end 1500.
            Assert.Equal(new[] { "Head@42", "Self@48", "Self@96", "Self@144", "Tail@150" }, NoteTrackWaveRender.CURLongs.Select(m => m.CURType + "@" + m.pos));
            CURMove joint = NoteTrackWaveRender.CURLongs[2];
            Assert.Equal((a.syllable, b.syllable, "low"), (joint.LeftSyllable, joint.RightSyllable, joint.sample));

            Player.Move(96, Strip);
            Assert.Same(Editor.Stretch, Cursor.current);
            Player.Frame();
            Player.PressButton(InputButton.Left, 96, Strip);
            Player.Move(110, Strip);
            // Pausing before the release keeps the edit unrendered, so the cleared flags can be
            // checked.
            Track.Pause();
            Player.ReleaseButton(InputButton.Left, 110, Strip);
            Assert.Equal(1100, a.syllable.points[1].x, 3);
            Assert.Equal(1100, b.syllable.points[0].x, 3);
            // The joint moves to 1100, and a's tail and b's head follow it while keeping their
            // 60-tick spans.
            Assert.Equal(1160, a.syllable.tailPoints[1].x, 3);
            Assert.Equal(1040, b.syllable.headPoints[0].x, 3);
            Assert.False(a.syllable.isRendered || b.syllable.isRendered);
            Track.Runable--;
            Player.Frame();
            Assert.True(a.syllable.isRendered && b.syllable.isRendered);

            // A joint dragged past b's end stops at 1440.
            Drag(InputButton.Left, 110, Strip, 200, Strip);
            Assert.Equal(1440, b.syllable.points[0].x, 3);
            // The head start moves to 300 while its end stays on the note start.
            Drag(InputButton.Left, 42, Strip, 30, Strip);
            Assert.Equal((300, 480), (a.syllable.headPoints[0].x, a.syllable.headPoints[1].x));
            Drag(InputButton.Left, 150, Strip, 170, Strip);
            Assert.Equal(1700, b.syllable.tailPoints[1].x, 3);
        }

        [Fact]
        public void ShortMarksOnTheStrip()
        {
            Player.Click(InputButton.Left, 70, Strip);
            // A double click adds a point between the note start and the joint, and its y is the
            // elapsed fraction of the note: (700 - 480) / 480.
            Player.Click(InputButton.Left, 70, Strip);
            Assert.Equal(3, a.syllable.points.Count);
            Assert.Equal(new Vector2(700, 220f / 480), a.syllable.points[1]);
            Assert.Equal(70, Assert.Single(NoteTrackWaveRender.CURShorts).pos, 3);

            Player.Frame(31);
            Drag(InputButton.Left, 70, Strip, 80, Strip);
            Assert.Equal(800, a.syllable.points[1].x, 3);
            // With Shift held, the drag leaves the point in place.
            WithKey(KeyCode.LeftShift, () => Drag(InputButton.Left, 80, Strip, 90, Strip));
            Assert.Equal(800, a.syllable.points[1].x, 3);
            Player.PressButton(InputButton.Left, 80, Strip);
            // Two wheel steps while the point is held raise its y by 0.1.
            Player.Wheel(2);
            Player.ReleaseButton(InputButton.Left, 80, Strip);
            Assert.Equal(220f / 480 + 0.1f, a.syllable.points[1].y, 4);
            Player.Frame(31);
            Player.Click(InputButton.Right, 80, Strip);
            Assert.Equal(2, a.syllable.points.Count);

            Player.Click(InputButton.Left, 70, Strip);
            Player.Click(InputButton.Left, 70, Strip);
            Player.Frame(31);
            // A new point dragged past the joint stops at 960.
            Drag(InputButton.Left, 70, Strip, 200, Strip);
            Assert.Equal(960, a.syllable.points[1].x, 3);
        }

        [Fact]
        public void PointsInTheCurveView()
        {
            Player.SetToggle("EditCUR", true);
            // The curve view starts at y 100 and is 198 high, so this height is y 0.5.
            float middle = 100 + 198 * 0.5f;
            Player.Click(InputButton.Left, 70, middle);
            Player.Click(InputButton.Left, 70, middle);
            Assert.Equal(new Vector2(700, 0.5f), a.syllable.points[1]);
            Assert.Equal(7, Window.CUR.Line.Count);

            Player.Frame(31);
            Drag(InputButton.Left, 70, middle, 80, 100 + 198 * 0.75f);
            Assert.Equal(new Vector2(800, 0.75f), a.syllable.points[1]);
            Player.Frame(31);
            // With Control held, y is kept and only x follows the pointer.
            WithKey(KeyCode.LeftControl, () => Drag(InputButton.Left, 80, 100 + 198 * 0.75f, 85, 100));
            Assert.Equal(new Vector2(850, 0.75f), a.syllable.points[1]);
            Player.Frame(31);
            // The note's first point stays at (480, 0) when dragged.
            Drag(InputButton.Left, 48, 100, 60, 150);
            Assert.Equal(new Vector2(480, 0), a.syllable.points[0]);

            Player.Frame(31);
            Player.Click(InputButton.Right, 85, 100 + 198 * 0.75f);
            Player.Click(InputButton.Right, 85, 100 + 198 * 0.75f);
            Assert.Equal(2, a.syllable.points.Count);
        }

        [Fact]
        public void SamplePanelAtAJoint()
        {
            // At the joint's x, a click at height 45 opens the sample panel for b's head.
            Player.Click(InputButton.Left, 96, 45);
            Assert.True(Window.SampleList.gameObject.activeSelf);
            Assert.Equal(new[] { "low", "high" }, Window.SampleChoose.options.Select(o => o.text));
            Assert.Equal(0, Window.SampleChoose.value);
            Assert.Equal("", Window.SymbolInput.text);
            Assert.True(Window.isSampleUser);

            Player.EndEdit("SymbolInput", "x");
            Assert.Equal("x", b.syllable.symbol);
            Assert.Same(a.syllable.nextSymbolIndex, b.syllable.symbolIndex);
            Assert.True(b.syllable.symbolIndex == Track.Singer.GetSymbolIndex("low", "x"));
            // The head's y takes the new symbol's frame count, which is 1 for "x".
            Assert.Equal(1, b.syllable.headPoints[1].y);

            Player.Click(InputButton.Left, 96, 45);
            Assert.Equal("x", Window.SymbolInput.text);
            Player.EndEdit("SymbolInput", "zz");
            // "zz" has no frames in the voicebank, so "x" is kept.
            Assert.Equal("x", b.syllable.symbol);
            Player.EndEdit("SymbolInput", "");
            Assert.Null(b.syllable.symbol);
            // An empty entry clears the override, and the joint goes back to "la ka".
            Assert.True(b.syllable.symbolIndex == Track.Singer.GetSymbolIndex("low", "la ka"));

            Player.Click(InputButton.Left, 96, 45);
            Player.SetDropdown("SampleChoose", 1);
            // Choosing "high" gives the blank symbol index, still shared by both sides of the
            // joint.
            Assert.Same(SymbolIndex.BlankSymbolIndex, b.syllable.symbolIndex);
            Assert.Same(a.syllable.nextSymbolIndex, b.syllable.symbolIndex);
        }
    }
}
