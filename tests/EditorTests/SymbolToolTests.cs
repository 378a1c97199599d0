/*
 * Clicks in the symbol tool area and checks which symbol is being edited and which menus and
 * dropdowns open. A double press marks one symbol as edited, with a black back, white text and its
 * panel shown, and clears the one before. Right clicks open the menu for the item under the
 * pointer and close the others.
 */
using UnityEngine;
using UnityEngine.UI;
using VocalSharp;
using Xunit;
using static UnityEngine.EventSystems.PointerEventData;

namespace EditorTests
{
    public class SymbolToolTests : SceneTest
    {
        private VSDXMFTool Menus => Player.Scene.VSDXMFTool;

        private static Color BackOf(string name) => SceneHost.Scene.Find(name).GetComponent<Image>().color;

        [Fact]
        public void DoublePressMakesASymbolTheEditedOne()
        {
            // With 31 frames between them, the two clicks count as singles, so Symbol0 stays
            // white. A third click right after the second makes the double press.
            Player.Click(InputButton.Left, 1030, 530);
            Player.Frame(31);
            Player.Click(InputButton.Left, 1030, 530);
            Assert.Equal(Color.white, BackOf("Symbol0"));
            Assert.False(SceneHost.Scene.Find("Panel0").activeSelf);

            Player.Click(InputButton.Left, 1030, 530);
            Assert.Equal(Color.black, BackOf("Symbol0"));
            Assert.Equal(Color.white, SceneHost.Scene.Find("Symbol0").GetComponent<Symbol>().text.color);
            Assert.True(SceneHost.Scene.Find("Panel0").activeSelf);

            // A double press on Symbol1 moves the edited state there and hides Panel0.
            Player.Click(InputButton.Left, 1090, 530);
            Player.Click(InputButton.Left, 1090, 530);
            Assert.Equal(Color.white, BackOf("Symbol0"));
            Assert.False(SceneHost.Scene.Find("Panel0").activeSelf);
            Assert.Equal(Color.black, BackOf("Symbol1"));
            Assert.True(SceneHost.Scene.Find("Panel1").activeSelf);
        }

        [Fact]
        public void RightClickOnASymbolTextOpensItsMenu()
        {
            // The menu opens at the pointer, and EditLast and EditNext record the item the right
            // click hit.
            Player.Click(InputButton.Right, 1060, 500);
            Assert.True(Menus.LastMenu.activeSelf);
            Assert.Equal(1, Menus.EditLast);
            Assert.Equal(new Vector3(1060, 500), Menus.LastMenu.transform.position);

            Player.Click(InputButton.Right, 1180, 495);
            Assert.False(Menus.LastMenu.activeSelf);
            Assert.True(Menus.NextMenu.activeSelf);
            Assert.Equal(4, Menus.EditNext);

            // A right click at x 1100 closes both menus. After another right click, a left click
            // at x 1020 leaves NextMenu closed.
            Player.Click(InputButton.Right, 1100, 495);
            Assert.False(Menus.NextMenu.activeSelf || Menus.LastMenu.activeSelf);
            Player.Click(InputButton.Right, 1150, 495);
            Player.Click(InputButton.Left, 1020, 495);
            Assert.False(Menus.NextMenu.activeSelf);
        }

        [Fact]
        public void SymbolFileMenuAndOptions()
        {
            Dropdown file = SceneHost.Scene.Find("SymbolFile").GetComponent<Dropdown>();
            // Right-clicking the file dropdown opens the menu bound to it. Its item at x 1020
            // expands the dropdown and closes the menu.
            Player.Click(InputButton.Right, 1050, 470);
            Assert.True(Menus.DoubleMenu.activeSelf);
            Assert.Same(file, Menus.EditDropDown);
            Assert.False(file.IsExpanded);
            Player.Click(InputButton.Left, 1020, 470);
            Assert.True(file.IsExpanded);
            Assert.False(Menus.DoubleMenu.activeSelf);
            // A left click at x 1150 does not expand the empty symbol file dropdown.
            Player.Click(InputButton.Left, 1150, 470);
            Assert.False(SceneHost.Scene.Find("EmptySymbolFile").GetComponent<Dropdown>().IsExpanded);

            Text label = file.transform.Find("Label").GetComponent<Text>();
            label.color = Color.white;
            // Option 1 sets the label to bold and italic and keeps its colour, while option 0 sets
            // it black.
            Player.SetDropdown("SymbolFile", 1);
            Assert.Equal(FontStyle.BoldAndItalic, label.fontStyle);
            Assert.Equal(Color.white, label.color);
            Player.SetDropdown("SymbolFile", 0);
            Assert.Equal(Color.black, label.color);
        }
    }
}
