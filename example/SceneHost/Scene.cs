/*
 * Builds the editor's whole object tree in code and leaves it inactive for Player to start. Build
 * creates each object through Make, which adds a child, places its rect from the parent's bottom
 * left with Rect and adds one component. It then fills the public fields, reaches private ones
 * through Set and adds the UnityEvent listeners. As built, the track box covers screen y 0–40, the
 * wave strip 40–100 and the piano window 100–760, with most toggles and panels right of x 1000.
 * Find looks objects up by name in GameObject.All, which Build clears first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;
using VocalSharp;

namespace SceneHost
{
    /// <summary>
    /// Builds the editor's scene as the engine would load it: the objects, what the inspector
    /// sets (private serialized fields included) and the events the scene wires. Screen pixels
    /// and canvas units agree (scale factor 1); y grows upward.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// Root is what Player activates and raycasts through; Editor is what Program.Describe
        /// reads.
        /// </summary>
        public GameObject Root;
        public VSEditor Editor;
        public PianoWindow PianoWindow;
        public VSDXTool VSDXTool;
        public VSDXMFTool VSDXMFTool;

        /// <summary>
        /// The scene, its editor starting with the voicebank at singerPath, or the preset without one.
        /// </summary>
        public static Scene Build(string singerPath = null)
        {
            // Clearing first keeps Find from matching objects left by an earlier Build.
            GameObject.All.Clear();
            Scene scene = new Scene();
            scene.Root = new GameObject("Canvas");
            // Inactive while built; nothing under it is active in the hierarchy until Player calls
            // SetActive(true).
            scene.Root.SetActive(false);
            RectTransform canvas = Rect(scene.Root, 0, 0, 1280, 800);
            scene.Root.AddComponent<Canvas>();
            CanvasScaler scaler = scene.Root.AddComponent<CanvasScaler>();
            // With factor 1, the world corners Player compares against Input.mousePosition are
            // screen pixels.
            scaler.scaleFactor = 1;

            VSEditor editor = scene.Editor = Make<VSEditor>("VSEditor", canvas, 0, 0, 0, 0);
            editor.DefaultSingerName = "Preset";
            editor.DefaultSingerDescription = "The preset voice";
            editor.DefaultSingerLyric = "a";
            editor.DefaultSingerColor = new Color(0.2f, 0.6f, 1f);
            editor.DefaultSingerSelectedColor = new Color(1f, 0.5f, 0.2f);
            editor.DefaultSingerHead = Blank();
            editor.DefaultSingerImage = Blank();
            // Null leaves the editor on the preset voice set up just above.
            editor.SingerPath = singerPath;
            editor.Stretch = new Texture2D(16, 16, GraphicsFormat.R8G8B8A8_UNorm, TextureCreationFlags.None);
            editor.CanvasScaler = scaler;

            // The piano window: viewport and content above the title, parameter rows below it, the
            // wave strip under the window.
            PianoWindow window = scene.PianoWindow = Make<PianoWindow>("PianoWindow", canvas, 0, 100, 1000, 660);
            window.VSEditor = editor;
            editor.PianoWindow = window;
            // The horizontal bar takes the first 984 units of the bottom edge; the vertical one
            // fills the 16-unit column from x 984.
            Scrollbar horizontal = Make<Scrollbar>("HorizontalScrollbar", window.transform, 0, 0, 984, 16);
            Scrollbar vertical = Make<Scrollbar>("VerticalScrollbar", window.transform, 984, 0, 16, 660);
            // anchorMax one with sizeDelta (-16, 0) fills the window less the scrollbar column:
            // 984 by 660.
            RectTransform viewport = Stretch(Child("Viewport", window.transform), Vector2.one, new Vector2(-16, 0));
            // As built, the content runs from 660 below the viewport's bottom to 1900 above it, so
            // the viewport shows content rows 660 to 1320.
            RectTransform content = Rect(Child("PianoInterface", viewport), 0, -660, 3072, 2560);
            // The Image makes the content a raycast target, so clicks on empty piano space land
            // here.
            content.gameObject.AddComponent<Image>();
            // The window's viewport and content are private fields, filled through reflection.
            Set(window, "m_Content", content);
            Set(window, "m_Viewport", viewport);
            window.horizontalScrollbar = horizontal;
            window.verticalScrollbar = vertical;
            editor.PianoInterface = content;
            // Both previews sit in the viewport at zero size and start hidden.
            editor.NewNotePreview = Make<Image>("NewNotePreview", viewport, 0, 0, 0, 0).gameObject;
            editor.NewNotePreview.SetActive(false);
            editor.NoteSelect = (RectTransform)Make<Image>("NoteSelect", viewport, 0, 0, 0, 0).transform;
            editor.NoteSelect.gameObject.SetActive(false);
            editor.PianoWindowRender = Make<PianoWindowRender>("PianoWindowRender", content, 0, 0, 0, 0);
            editor.PianoWindowRender.VSEditor = editor;
            window.PIT = View<PIT>("PIT", content, editor);
            // Hidden at start; Anchor only listens to VSPlugin.AnchorPlugin.Cancel while enabled,
            // so it ignores Cancel until shown.
            window.Anchor = Make<Anchor>("Anchor", window.transform, 0, 0, 984, 660);
            window.Anchor.gameObject.SetActive(false);

            RectTransform area = Stretch(Child("ParameterArea", window.transform), Vector2.one, new Vector2(-16, 0));
            // anchorMax (1, 0.3) makes the rows the bottom 30% of the 984 by 660 area: 984 by 198.
            RectTransform parameterWindow = Stretch(Make<Image>("ParameterWindow", area, 0, 0, 0, 0).gameObject, new Vector2(1, 0.3f), Vector2.zero);
            window.ParameterArea = area;
            window.ParameterWindow = parameterWindow;
            // The title is the handle of a slider over the area, which has no Image of its own.
            Slider title = Make<Slider>("TitleSlider", area, 0, 0, 0, 0);
            Stretch(title.gameObject, Vector2.one, Vector2.zero);
            // Stretch anchors the title from the bottom to 0.3 with a height of 20; moving
            // anchorMin up to 0.3 as well leaves a 20-unit strip from y 198 to 218 of the area,
            // just above the rows.
            window.Title = Stretch(Make<Image>("Title", title.transform, 0, 0, 0, 0).gameObject, new Vector2(1, 0.3f), new Vector2(0, 20));
            window.Title.anchorMin = new Vector2(0, 0.3f);
            title.handleRect = window.Title;
            title.direction = Slider.Direction.BottomToTop;
            // The value is set before the listener is added, so building does not call
            // OnTitleMove.
            title.value = 0.3f;
            title.onValueChanged.AddListener(value => window.OnTitleMove());
            // Every curve view is stretched over the whole parameter rows, so all nine overlap.
            window.DYN = View<DYN>("DYN", parameterWindow, editor);
            window.STR = View<STR>("STR", parameterWindow, editor);
            window.BRI = View<BRI>("BRI", parameterWindow, editor);
            window.VOC = View<VOC>("VOC", parameterWindow, editor);
            window.BRE = View<BRE>("BRE", parameterWindow, editor);
            window.GEN = View<GEN>("GEN", parameterWindow, editor);
            window.GWL = View<GWL>("GWL", parameterWindow, editor);
            window.XSY = View<XSY>("XSY", parameterWindow, editor);
            window.CUR = View<CUR>("CUR", parameterWindow, editor);

            // y -60 below the window's bottom puts the strip at screen y 40 to 100; its Image
            // makes it a raycast target.
            NoteTrackWaveRender wave = editor.NoteTrackWaveRender = Make<NoteTrackWaveRender>("Wave", window.transform, 0, -60, 984, 60);
            wave.gameObject.AddComponent<Image>();
            wave.VSEditor = editor;
            wave.Edit = Make<Toggle>("EditWave", canvas, 1010, 700, 20, 20);

            // The curve toggles: one edited at a time in the Parameter group, which switches DYN's,
            // its first, on at the start; each shown or not.
            window.Parameter = Make<ToggleGroup>("Parameter", canvas, 0, 0, 0, 0);
            // The order sets each pair's column: view i's Edit sits at x 1010 + 25i, y 770, with
            // Show below it at y 740, so PIT's Edit is at x 1235.
            CurveView[] views = { window.DYN, window.STR, window.BRI, window.VOC, window.BRE, window.GEN, window.GWL, window.XSY, window.CUR, window.PIT };
            for (int i = 0; i < views.Length; i++)
            {
                // A local per pass, so each Show listener below hides its own view; capturing i
                // instead would see the loop's final value, 10, and index past the array.
                CurveView view = views[i];
                view.Edit = Make<Toggle>("Edit" + view.gameObject.name, canvas, 1010 + 25 * i, 770, 20, 20);
                view.Edit.group = window.Parameter;
                view.Edit.onValueChanged.AddListener(on => window.SetParameterText());
                view.Show = Make<Toggle>("Show" + view.gameObject.name, canvas, 1010 + 25 * i, 740, 20, 20);
                // Set on before the listener is added, so the views are not toggled during the
                // build.
                view.Show.isOn = true;
                view.Show.onValueChanged.AddListener(on => view.gameObject.SetActive(on));
            }
            Toggle pencil = Make<Toggle>("DrawMode", canvas, 1010, 670, 20, 20);
            // The pencil is on, stored in the private isPencil, and only then given its listener,
            // so the build does not call OnDrawModeChange.
            pencil.isOn = true;
            Set(window, "isPencil", pencil);
            pencil.onValueChanged.AddListener(on => window.OnDrawModeChange());
            window.DrawMode = Make<Text>("DrawModeText", canvas, 1040, 670, 100, 20);
            editor.AnchorShape = (RectTransform)Make<Image>("AnchorShape", canvas, 1150, 670, 20, 20).transform;
            editor.AnchorShape.gameObject.SetActive(false);
            // Its Image lets the raycast hit it; Player.Click("AnchorSubmit") presses and releases
            // at its middle, (1210, 680).
            Button submit = Make<Button>("AnchorSubmit", canvas, 1180, 670, 60, 20);
            submit.gameObject.AddComponent<Image>();
            submit.onClick.AddListener(window.OnAnchorSubmit);

            // The sample list at a long mark.
            window.SampleList = (RectTransform)Make<Image>("SampleList", canvas, 1010, 600, 200, 60).transform;
            window.SampleChoose = Make<Dropdown>("SampleChoose", window.SampleList, 0, 30, 200, 30);
            window.SampleChoose.onValueChanged.AddListener(value => window.OnSampleChooseChange());
            window.SymbolInput = Make<InputField>("SymbolInput", window.SampleList, 0, 0, 200, 30);
            window.SymbolInput.onEndEdit.AddListener(text => window.OnSymbolInputEnd());
            window.SymbolInput.gameObject.SetActive(false);
            window.SampleList.gameObject.SetActive(false);

            // Menus, colour panels and the lyric input.
            editor.NoteSelfMenu = Make<Image>("NoteSelfMenu", canvas, 0, 0, 80, 60).gameObject;
            editor.NoteSelfMenu.SetActive(false);
            editor.SingerColor = Make<Image>("SingerColor", canvas, 1010, 400, 200, 150).gameObject;
            editor.SingerColor.SetActive(false);
            editor.PianoColor = Make<Image>("PianoColor", canvas, 1010, 400, 200, 150).gameObject;
            editor.PianoColor.SetActive(false);
            editor.LyricInput = Make<InputField>("LyricInput", canvas, 0, 0, 60, 20);
            // Player.EndEdit sets the field's text and invokes this event, which passes the text
            // on to OnLyricInputEnd.
            editor.LyricInput.onEndEdit.AddListener(editor.OnLyricInputEnd);
            editor.LyricInput.gameObject.SetActive(false);

            // The track's panel and box.
            TrackPanel panel = editor.TrackPanel = Make<TrackPanel>("TrackPanel", canvas, 1010, 300, 200, 80);
            panel.GainSlider = Make<Slider>("Gain", panel.transform, 0, 60, 200, 20);
            panel.GainSlider.value = 10;
            panel.PanSlider = Make<Slider>("Pan", panel.transform, 0, 40, 200, 20);
            panel.Mute = Make<Toggle>("Mute", panel.transform, 0, 20, 20, 20);
            panel.Solo = Make<Toggle>("Solo", panel.transform, 30, 20, 20, 20);
            // Along the canvas bottom, y 0 to 40, under the wave strip.
            editor.TrackBox = Make<TrackBox>("TrackBox", canvas, 0, 0, 984, 40);

            // The parameter panel.
            window.ParameterName = Make<Text>("ParameterName", canvas, 1010, 250, 100, 20);
            window.ParameterInfo = Make<Text>("ParameterInfo", canvas, 1010, 230, 100, 20);
            window.DefaultValue = Make<Text>("DefaultValue", canvas, 1120, 250, 60, 20);
            Button edit = Make<Button>("Edit", canvas, 1190, 250, 60, 20);
            edit.gameObject.AddComponent<Image>();
            edit.onClick.AddListener(window.OnEidtOpen);
            window.Edit = edit.gameObject;
            window.Edit.SetActive(false);
            window.GENEditor = Make<Image>("GENEditor", canvas, 1010, 100, 200, 100).gameObject;
            window.GENEditor.SetActive(false);
            InputField valueInput = Make<InputField>("ValueInput", canvas, 1120, 200, 60, 20);
            // The dragger edits through valueInput; its value events go to the window, and the
            // change event writes straight into DefaultParameterOffset.
            DragInputValue dragger = Make<DragInputValue>("ValueDragger", canvas, 1010, 200, 100, 20);
            dragger.gameObject.AddComponent<Image>();
            dragger.InputField = valueInput;
            dragger.OnValueGet.AddListener(window.OnValueGet);
            dragger.OnValueChange.AddListener(value => window.DefaultParameterOffset = value);
            dragger.OnValueSubmit.AddListener(window.OnValueSubmit);
            window.ReferenceAnimator = Make<Animator>("Reference", canvas, 1010, 60, 200, 20);
            window.RefText = Make<Text>("RefText", canvas, 1010, 40, 100, 20);
            Button reference = Make<Button>("RefButton", canvas, 1120, 40, 60, 20);
            reference.gameObject.AddComponent<Image>();
            reference.onClick.AddListener(window.HideOrShowRef);
            window.FunctionAreaRange = Rect(Child("FunctionAreaRange", canvas), 0, 0, 0, -216);

            // The symbol tool: its menus, two symbols with their panels, a row of symbol texts
            // and a dropdown.
            scene.VSDXTool = Make<VSDXTool>("VSDXTool", canvas, 0, 0, 0, 0);
            VSDXMFTool menus = scene.VSDXMFTool = Make<VSDXMFTool>("VSDXMFTool", canvas, 0, 0, 0, 0);
            // Each menu is 80 by 60 at the canvas origin and starts hidden.
            menus.AllMenu = Menu("AllMenu", canvas);
            menus.DoubleMenu = Menu("DoubleMenu", canvas);
            menus.LastMenu = Menu("LastMenu", canvas);
            menus.NextMenu = Menu("NextMenu", canvas);
            // Two symbols at x 1010 and 1070, y 520, each with a white Image; their panels, Panel0
            // and Panel1, share one place and start hidden.
            for (int i = 0; i < 2; i++)
            {
                Symbol symbol = Make<Symbol>("Symbol" + i, canvas, 1010 + 60 * i, 520, 50, 20);
                symbol.gameObject.AddComponent<Image>().color = Color.white;
                symbol.text = Make<Text>("Text", symbol.transform, 0, 0, 50, 20);
                symbol.BackColor = Color.white;
                symbol.TextColor = Color.black;
                symbol.EditBackColor = Color.black;
                symbol.EditTextColor = Color.white;
                symbol.VSDXMF = Make<VSDXMF>("Panel" + i, canvas, 1010, 440, 200, 70);
                symbol.VSDXMF.gameObject.SetActive(false);
            }
            RectTransform row = Rect(Child("SymbolRow", canvas), 1010, 490, 200, 20);
            // Five texts 40 apart in the row, x 1010 to 1205 on screen, named from their type and
            // index: LastText0, LastText1, NowText2, NextText3, NextText4.
            SymbolType[] types = { SymbolType.Last, SymbolType.Last, SymbolType.Now, SymbolType.Next, SymbolType.Next };
            for (int i = 0; i < types.Length; i++)
            {
                SymbolText text = Make<SymbolText>(types[i] + "Text" + i, row, 40 * i, 0, 35, 20);
                text.gameObject.AddComponent<Image>();
                text.SymbolType = types[i];
            }
            Dropdown file = Make<Dropdown>("SymbolFile", canvas, 1010, 465, 100, 20);
            file.gameObject.AddComponent<Image>();
            // Two options; the listener passes each chosen index to the SymbolFile on the same
            // object.
            file.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("a"), new Dropdown.OptionData("#b") };
            SymbolFile symbolFile = file.gameObject.AddComponent<SymbolFile>();
            file.onValueChanged.AddListener(symbolFile.OnDropDownValueChange);
            Make<Text>("Label", file.transform, 0, 0, 100, 20);
            // A second dropdown with a SymbolFile but no options and no listener.
            Dropdown emptyFile = Make<Dropdown>("EmptySymbolFile", canvas, 1120, 465, 100, 20);
            emptyFile.gameObject.AddComponent<Image>();
            emptyFile.gameObject.AddComponent<SymbolFile>();
            return scene;
        }

        /// <summary>
        /// The active object with that name.
        /// </summary>
        public static GameObject Find(string name)
        {
            // An active match wins; otherwise an inactive one is returned, so hidden panels still
            // resolve, and null comes back when no object has the name. Names such as Text and
            // Label repeat, and the first match in GameObject.All is taken.
            return GameObject.All.Find(go => go.name == name && go.activeInHierarchy) ?? GameObject.All.Find(go => go.name == name);
        }

        private static GameObject Child(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            return go;
        }

        /// <summary>
        /// Places the object's rect at (x, y) in its parent, from the parent's bottom left.
        /// </summary>
        private static RectTransform Rect(GameObject go, float x, float y, float width, float height)
        {
            // Rect casts the transform, so every object built here is assumed to carry a
            // RectTransform. Anchors and pivot at zero make (x, y) the bottom left: Rect(go, 1010,
            // 700, 20, 20) covers 1010–1030 by 700–720 of its parent.
            RectTransform rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.zero;
            rect.pivot = Vector2.zero;
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        /// <summary>
        /// Spreads the rect from its parent's bottom left to anchorMax, grown by sizeDelta.
        /// </summary>
        private static RectTransform Stretch(GameObject go, Vector2 anchorMax, Vector2 sizeDelta)
        {
            // anchorMax (1, 0.3) and zero sizeDelta under a 984 by 660 parent give 984 by 198;
            // sizeDelta (-16, 0) with anchorMax one under a 1000-wide parent gives 984 wide.
            RectTransform rect = Rect(go, 0, 0, sizeDelta.x, sizeDelta.y);
            rect.anchorMax = anchorMax;
            return rect;
        }

        private static T Make<T>(string name, Transform parent, float x, float y, float width, float height) where T : Component
        {
            GameObject go = Child(name, parent);
            Rect(go, x, y, width, height);
            return go.AddComponent<T>();
        }

        private static T View<T>(string name, Transform parent, VSEditor editor) where T : CurveView
        {
            // Made at zero size, then stretched to fill its parent.
            T view = Make<T>(name, parent, 0, 0, 0, 0);
            Stretch(view.gameObject, Vector2.one, Vector2.zero);
            view.VSEditor = editor;
            return view;
        }

        private static GameObject Menu(string name, Transform parent)
        {
            GameObject menu = Make<Image>(name, parent, 0, 0, 80, 60).gameObject;
            menu.SetActive(false);
            return menu;
        }

        private static Sprite Blank()
        {
            // A 1-pixel texture as a sprite pivoted at its bottom left.
            Texture2D texture = new Texture2D(1, 1, GraphicsFormat.R8G8B8A8_UNorm, TextureCreationFlags.None);
            return Sprite.Create(texture, new UnityEngine.Rect(0, 0, 1, 1), Vector2.zero);
        }

        /// <summary>
        /// What the inspector sets in a private serialized field.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            // Finds an instance non-public field on the target's runtime type; if none is found,
            // GetField returns null and SetValue throws.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
