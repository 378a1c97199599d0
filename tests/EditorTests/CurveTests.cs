/*
 * Drives the parameter rows under the piano roll with simulated pointer and key input, then checks
 * the curve arrays on the edited track. A left drag writes a straight ramp between the press and
 * the release, a right drag resets a span to the default, and Ctrl+Z and Ctrl+Y step back and
 * forward through those edits. Pitch edits write the PIT curve, either freehand or through anchors
 * joined by a Hermite curve. The value dragger shifts a whole byte curve at once.
 */
using System.Linq;
using UnityEngine;
using VocalSharp;
using Xunit;
using static UnityEngine.EventSystems.PointerEventData;

namespace EditorTests
{
    /// <summary>
    /// The parameter rows run from y 100 (0) to y 298 (1).
    /// </summary>
    public class CurveTests : SceneTest
    {
        /// <summary>
        /// Maps a share of the row height to a screen y. For example, 0.5 gives 100 + 99 = 199,
        /// which the DYN tests read back as about 127 of 255.
        /// </summary>
        private static float Row(float ratio) => 100 + 198 * ratio;

        /// <summary>
        /// Presses the key while Control is held and releases it after Control is up, so Z undoes
        /// one step and Y redoes one.
        /// </summary>
        private void Undo(KeyCode key)
        {
            WithKey(KeyCode.LeftControl, () => Player.Key(key, true));
            Player.Key(key, false);
        }

        [Fact]
        public void PencilAndResetOnAByteCurveWithUndo()
        {
            // Ramp from 0.2 to 0.8 of the range over ticks 1000 to 1999: about 51 at the start,
            // 127 halfway and 203 on the last cell. The cells on either side keep the default 128.
            Drag(InputButton.Left, X(1000), Row(0.2f), X(2000), Row(0.8f));
            Assert.Equal(128, Track.DYN[999]);
            Near(51, Track.DYN[1000], 1);
            Near(127, Track.DYN[1500], 1);
            Near(203, Track.DYN[1999], 1);
            Assert.Equal(128, Track.DYN[2000]);
            // The drawn line uses the row's own coordinates, so its y at x 150 (tick 1500) is the
            // cell value scaled from 0–255 to the 198-pixel height.
            Assert.Equal(Track.DYN[1500] / 255f * 198, Window.DYN.Line.Find(p => p.x == 150).y, 2);

            Undo(KeyCode.Z);
            Assert.All(Track.DYN, cell => Assert.Equal(128, cell));
            Undo(KeyCode.Y);
            Near(127, Track.DYN[1500], 1);

            // With Control held, the drag from 0.5 down to 0 leaves tick 3400 at 127, the level at
            // the press. A ramp toward 0 would be about 25 there.
            WithKey(KeyCode.LeftControl, () => Drag(InputButton.Left, X(3000), Row(0.5f), X(3500), Row(0)));
            Assert.Equal(127, Track.DYN[3400]);
            // A right drag over ticks 1200 to 1800 resets only that span to 128. Tick 1100 keeps
            // its ramp value.
            Drag(InputButton.Right, X(1200), Row(0.5f), X(1800), Row(0.5f));
            Assert.Equal(128, Track.DYN[1500]);
            Assert.NotEqual(128, Track.DYN[1100]);
            Undo(KeyCode.Z);
            Near(127, Track.DYN[1500], 1);

            // The release at x -50 is left of the screen, so the edit is clamped to tick 0.
            Drag(InputButton.Left, X(100), Row(0.5f), -50, Row(0.5f));
            Assert.Equal(127, Track.DYN[0]);
            Undo(KeyCode.Z);
            Assert.Equal(128, Track.DYN[0]);
            // Six Ctrl+wheel-down steps zoom out until a drag from x 700 to 950 passes the end of
            // the track. The last cell, Duration - 1, still gets the level.
            Player.Move(500, 500);
            for (int i = 0; i < 6; i++) WithKey(KeyCode.LeftControl, () => Player.Wheel(-1));
            Drag(InputButton.Left, 700, Row(0.5f), 950, Row(0.5f));
            Assert.Equal(127, Track.DYN[Track.Duration - 1]);
        }

        [Fact]
        public void PencilOnThePitchCurve()
        {
            // The note spans ticks 960 to 2880, so the pitch drag lies over it and its syllable
            // must be rendered again.
            Note note = DrawNote(960, 1920, Pitch.A4);
            Player.SetToggle("EditPIT", true);
            Assert.False(Window.DYN.isEdit);
            // From A4 at tick 1000 to B4 at tick 2000, PIT ramps from 0 to 200, so tick 1500 holds
            // about 100.
            Drag(InputButton.Left, X(1000), Y(Pitch.A4), X(2000), Y(Pitch.B4));
            Assert.Equal(0, Track.PIT[1000]);
            Near(100, Track.PIT[1500], 1);
            Assert.Equal(0, Track.PIT[2000]);
            // The frequency array, indexed through Pos2Index, follows the base pitch plus the PIT
            // offset at that tick.
            Assert.Equal(Theory.GetFrequency((short)(5700 + Track.PIT[1200])), Track.frequency[Editor.EditProject.Pos2Index(1200)], 2);
            Player.Frame();
            Assert.True(note.syllable.isRendered);

            // A drag with no note beneath it still writes PIT. Tick 3000, outside both drags,
            // stays 0.
            Drag(InputButton.Left, X(5000), Y(Pitch.A4), X(6000), Y(Pitch.B4));
            Assert.Equal(0, Track.PIT[3000]);
            Near(100, Track.PIT[5500], 1);
            Drag(InputButton.Right, X(1400), Y(Pitch.A4), X(1600), Y(Pitch.A4));
            Assert.Equal(0, Track.PIT[1500]);
            Assert.NotEqual(0, Track.PIT[1300]);

            // Two resets, the second dragged right to left, cut the 5000–6000 ramp into stretches,
            // so the sampled ticks alternate between kept and zero.
            Drag(InputButton.Right, X(5200), Y(Pitch.A4), X(5400), Y(Pitch.A4));
            Drag(InputButton.Right, X(5800), Y(Pitch.A4), X(5600), Y(Pitch.A4));
            Assert.Equal(new[] { true, false, true, false, true }, new[] { 5100, 5300, 5500, 5700, 5900 }.Select(i => Track.PIT[i] != 0));
            // Undo reverts only the last reset, which puts tick 5700 back on the ramp: 0.7 × 200 =
            // 140.
            Undo(KeyCode.Z);
            Near(140, Track.PIT[5700], 1);
        }

        [Fact]
        public void AnchorModeFollowsAHermiteCurve()
        {
            Player.SetToggle("EditPIT", true);
            // Turning DrawMode off selects anchor mode, which shows its label and the anchor
            // shape.
            Player.SetToggle("DrawMode", false);
            Assert.Equal("模式：锚点", Window.DrawMode.text);
            Assert.True(Editor.AnchorShape.gameObject.activeSelf);

            // Submitting a single anchor changes no cell and closes the anchor panel.
            Player.Click(InputButton.Left, X(1000), Y(Pitch.A4));
            Player.Click("AnchorSubmit");
            Assert.All(Track.PIT, cell => Assert.Equal(0, cell));
            Assert.False(Window.Anchor.gameObject.activeSelf);

            Player.Click(InputButton.Left, X(1000), Y(Pitch.A4));
            Player.Click(InputButton.Left, X(3000), Y(Pitch.A4));
            // Pressing between the anchors and dragging adds a third anchor at tick 2000 on B4.
            // The anchor list stays in tick order.
            Drag(InputButton.Left, X(2500), Y(Pitch.A4), X(2000), Y(Pitch.B4));
            Assert.Equal(new[] { 1000f, 2000f, 3000f }, Window.Anchor.Anchors.Select(anchor => anchor.x));
            Player.Click("AnchorSubmit");
            Assert.False(Window.Anchor.gameObject.activeSelf);
            // The curve passes through the anchor values 0, 200 and 0, but follows the Hermite
            // shape between them, so tick 1500 is only near 100.
            Assert.Equal(0, Track.PIT[1000]);
            Near(200, Track.PIT[2000], 1);
            Near(100, Track.PIT[1500], 20);
            Assert.Equal(0, Track.PIT[3000]);
            Undo(KeyCode.Z);
            Assert.Equal(0, Track.PIT[2000]);
            Player.Click(InputButton.Left, X(1000), Y(Pitch.A4));
            Player.Click(InputButton.Left, X(3000), Y(Pitch.A4));
            // An anchor dragged from tick 500 off the left edge still bends the curve at tick 0.
            Drag(InputButton.Left, X(500), Y(Pitch.A4), -20, Y(Pitch.B4));
            Player.Click("AnchorSubmit");
            Assert.NotEqual(0, Track.PIT[0]);
            Assert.False(Window.Anchor.gameObject.activeSelf);

            // Switching back to freehand with an anchor pending hides the panel and drops the
            // anchors.
            Player.Click(InputButton.Left, X(1000), Y(Pitch.A4));
            Player.SetToggle("DrawMode", true);
            Assert.Equal("模式：手绘", Window.DrawMode.text);
            Assert.False(Window.Anchor.gameObject.activeSelf);
            Assert.Empty(Window.Anchor.Anchors);
        }

        [Fact]
        public void ParameterPanelAndValueDragger()
        {
            // Choosing STR shows its name and default, and moves its window to the last child of
            // the parameter window.
            Player.SetToggle("EditSTR", true);
            Assert.Equal(("张力", "128"), (Window.ParameterName.text, Window.DefaultValue.text));
            Assert.Same(Window.STR.transform, Window.ParameterWindow.GetChild(Window.ParameterWindow.childCount - 1));
            // CUR has no default value and hides the info panel. GEN shows the Edit button, which
            // opens the GEN editor.
            Player.SetToggle("EditCUR", true);
            Assert.Equal(("曲线", ""), (Window.ParameterName.text, Window.DefaultValue.text));
            Assert.False(Window.ParameterInfo.gameObject.activeSelf);
            Player.SetToggle("EditGEN", true);
            Assert.True(Window.Edit.activeSelf);
            Player.Click("Edit");
            Assert.True(Window.GENEditor.activeSelf);

            Player.SetToggle("EditDYN", true);
            // Moving 10 pixels right of the press adds 10 to every cell: the default 128 becomes
            // 138, while 250 clips at 255.
            Track.DYN[10] = 250;
            Player.PressButton(InputButton.Left, 1050, 210);
            Player.Move(1060, 210);
            Assert.Equal((255, 138), (Track.DYN[10], Track.DYN[0]));
            Assert.Equal("138", Window.DefaultValue.text);
            Assert.True(DragValue.isDragging);
            // The shift is applied to the curve as it was at the press, so moving back restores
            // 250 after the clip.
            Player.Move(1050, 210);
            Assert.Equal(250, Track.DYN[10]);
            // Released 10 pixels left of the press, the -10 shift stays: 240 and 118, and the
            // track default becomes 118 as well.
            Player.Move(1040, 210);
            Player.ReleaseButton(InputButton.Left, 1040, 210);
            Assert.Equal((240, 118, 118), (Track.DYN[10], Track.DYN[0], Track.DefaultDYN));
            Assert.False(DragValue.isDragging);
        }

        [Fact]
        public void TitleAndReferencePanel()
        {
            // Dragging the title to y 398 raises the window top to 398. The rows then run from 100
            // to 398, so y 249 is their middle and gives about 127.
            Drag(InputButton.Left, 500, 305, 500, 398);
            Vector3[] corners = new Vector3[4];
            Window.ParameterWindow.GetWorldCorners(corners);
            Assert.Equal(398, corners[1].y, 3);
            Assert.Equal(398, Window.Title.position.y, 3);
            Drag(InputButton.Left, X(1000), 249, X(2000), 249);
            Near(127, Track.DYN[1500], 1);

            // The reference button toggles its label and changes the function area's height offset
            // between -216 and -296.
            Player.Click("RefButton");
            Assert.Equal("关　闭　参　考", Window.RefText.text);
            Assert.Equal(new Vector2(0, -296), Window.FunctionAreaRange.sizeDelta);
            Player.Click("RefButton");
            Assert.Equal("打　开　参　考", Window.RefText.text);
            Assert.Equal(new Vector2(0, -216), Window.FunctionAreaRange.sizeDelta);
        }
    }
}
