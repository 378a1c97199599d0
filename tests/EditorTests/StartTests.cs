/*
 * Checks the state a fresh scene starts in. The static tool references point at the scene's
 * instances, and the project has one empty track on the preset singer. DYN is shown with default
 * 128, and the content is the track's width by 128 keys.
 */
using UnityEngine;
using VocalSharp;
using Xunit;

namespace EditorTests
{
    public class StartTests : SceneTest
    {
        [Fact]
        public void SceneStartsWithAnEmptyTrackOnThePresetSinger()
        {
            Assert.Same(Editor, VocalSharp.Track.VSEditor);
            Assert.Same(Player.Scene.VSDXTool, Symbol.VSDXTool);
            Assert.Same(Player.Scene.VSDXMFTool, SymbolText.VSDXMFTool);
            Assert.Same(Player.Scene.VSDXMFTool, SymbolFile.VSDXMFTool);
            Assert.NotNull(Theory.pitch2f);
            Assert.Equal("Preset", Singer.DefaultSinger.Name);
            Assert.Same(Track, Assert.Single(Editor.EditProject.Tracks));
            Assert.Same(Singer.DefaultSinger, Track.Singer);
            Assert.Empty(Track.Notes);
            Assert.Equal(("动态", "128"), (Window.ParameterName.text, Window.DefaultValue.text));
            Assert.Equal(NoteTrack.StartDuration, Editor.Duration);
            Assert.Equal(new Vector2(Editor.Pos2PianoX(Editor.Duration), 128 * Editor.PianoKeyHeight), Editor.PianoInterface.sizeDelta);
        }
    }
}
