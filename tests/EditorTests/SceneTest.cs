using SceneHost;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VocalSharp;
using Xunit;

namespace EditorTests
{
    /// <summary>
    /// Each test starts the program through the example host's scene, and plays input through it.
    /// Screen: tick t at x = t / 10, pitch p from y = 100 - 660 + 20 p (A4: 580 to 600).
    /// </summary>
    public abstract class SceneTest : System.IDisposable
    {
        protected readonly Player Player;
        protected VSEditor Editor => Player.Scene.Editor;
        protected PianoWindow Window => Player.Scene.PianoWindow;
        protected NoteTrack Track => Editor.EditTrack;

        /// <summary>
        /// The scene starts on the voicebank at singerPath, or on the preset without one.
        /// </summary>
        protected SceneTest(string singerPath = null)
        {
            Player = new Player(Scene.Build(singerPath));
        }

        /// <summary>
        /// The pointer leaves the screen, so that nothing stays hovered for the next test.
        /// </summary>
        public void Dispose()
        {
            Player.Move(-1, -1);
        }

        protected static float X(int tick) => tick / 10f;
        protected static float Y(Pitch pitch) => -560 + 20 * (int)pitch + 10;

        protected void Drag(PointerEventData.InputButton button, float x1, float y1, float x2, float y2)
        {
            Player.PressButton(button, x1, y1);
            Player.Move((x1 + x2) / 2, (y1 + y2) / 2);
            Player.Move(x2, y2);
            Player.ReleaseButton(button, x2, y2);
        }

        /// <summary>
        /// Draws a note with the left button over empty piano.
        /// </summary>
        protected Note DrawNote(int pos, int duration, Pitch pitch)
        {
            Drag(PointerEventData.InputButton.Left, X(pos) + 1, Y(pitch), X(pos + duration) + 1, Y(pitch));
            return Track.Notes.Find(note => note.pos == pos);
        }

        protected static void Near(float expected, float actual, float tolerance)
        {
            Assert.InRange(actual, expected - tolerance, expected + tolerance);
        }

        protected void WithKey(KeyCode key, System.Action action)
        {
            Player.Key(key, true);
            action();
            Player.Key(key, false);
        }
    }
}
