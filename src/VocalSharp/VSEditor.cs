using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VocalSharp
{
    /// <summary>
    /// 编辑器: starts the program, holds the edited project and track, and turns between screen
    /// pixels, piano units and ticks.
    /// </summary>
    public class VSEditor : MonoBehaviour
    {
        public enum ScrollType
        {
            Scale,
            Horizontalmove,
            VerticalMove,
            Quantification
        }
        /// <summary>
        /// 滚轮在各修饰键下的作用
        /// </summary>
        public Dictionary<string, ScrollType> ScrollMatch = new Dictionary<string, ScrollType>
        {
            { "Alt", ScrollType.Quantification },
            { "Ctrl", ScrollType.Scale },
            { "Shift", ScrollType.Horizontalmove },
            { "None", ScrollType.VerticalMove }
        };
        /// <summary>
        /// 预置声库
        /// </summary>
        public string DefaultSingerName, DefaultSingerDescription, DefaultSingerLyric;
        public Color DefaultSingerColor, DefaultSingerSelectedColor;
        public Sprite DefaultSingerHead, DefaultSingerImage;
        /// <summary>
        /// 启动时的声库: the .srdx the first track sings with; without one, or if it can't be read, the preset
        /// </summary>
        public string SingerPath;

        public PianoWindow PianoWindow;
        public PianoWindowRender PianoWindowRender;
        public NoteTrackWaveRender NoteTrackWaveRender;
        public CanvasScaler CanvasScaler;
        /// <summary>
        /// 钢琴窗内容: notes are drawn in it; NewNotePreview and NoteSelect lie beside it
        /// </summary>
        public RectTransform PianoInterface;
        public RectTransform NoteSelect;
        public GameObject NewNotePreview;
        public GameObject NoteSelfMenu, SingerColor, PianoColor;
        public InputField LyricInput;
        /// <summary>
        /// 锚点模式的标记
        /// </summary>
        public RectTransform AnchorShape;
        /// <summary>
        /// 拉伸光标
        /// </summary>
        public Texture2D Stretch;
        public TrackPanel TrackPanel;
        public TrackBox TrackBox;

        public Project EditProject;
        public NoteTrack EditTrack;
        public TrackPanel EditTrackPanel;
        public List<Note> SelectedNotes = new List<Note>();
        public Note NewNote;
        public int DownNewNotePos;
        public Vector2 DownSelectPos;
        public int UPSelectPos;
        private Note lyricNote;

        private float pianoScaleX = 0.1f, pianoScaleY = 1;
        /// <summary>
        /// 横向缩放: piano units a tick
        /// </summary>
        public float PianoScaleX
        {
            get { return pianoScaleX; }
            set
            {
                pianoScaleX = value;
                Relayout();
            }
        }
        /// <summary>
        /// 纵向缩放: a key is 20 piano units at 1
        /// </summary>
        public float PianoScaleY
        {
            get { return pianoScaleY; }
            set
            {
                pianoScaleY = value;
                Relayout();
            }
        }
        public float PianoKeyHeight
        {
            get { return 20 * pianoScaleY; }
        }
        /// <summary>
        /// 量化: the grid is Theory.resolution / level ticks
        /// </summary>
        public int PianoQuantificationLevel = 8;
        /// <summary>
        /// 曲线覆盖的tick数
        /// </summary>
        public int Duration
        {
            get { return EditTrack.Duration; }
        }
        public bool Alt
        {
            get { return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt); }
        }
        public bool Ctrl
        {
            get { return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl); }
        }
        public bool Shift
        {
            get { return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift); }
        }

        void Awake()
        {
            Track.VSEditor = this;
            Theory.InitFrequencyTables();
            Singer.DefaultSinger = new Singer(DefaultSingerName, DefaultSingerDescription, DefaultSingerLyric, DefaultSingerColor, DefaultSingerSelectedColor, DefaultSingerHead, DefaultSingerImage);
        }

        void Start()
        {
            EditProject = new Project();
            Singer singer = string.IsNullOrEmpty(SingerPath) ? null : Singer.ReadSRDX(SingerPath);
            EditTrack = new NoteTrack("Track 1", EditProject, singer ?? Singer.DefaultSinger) { TrackPanel = TrackPanel, TrackBox = TrackBox };
            TrackBox.Track = EditTrack;
            Relayout();
            TrackBox.Draw();
        }

        void Update()
        {
            EditTrack.RenderStep();
            if (Ctrl && Input.GetKeyDown(KeyCode.Z)) Handle.Undo();
            if (Ctrl && Input.GetKeyDown(KeyCode.Y)) Handle.Redo();
        }

        /// <summary>
        /// 重新布局钢琴窗: the content's size, the notes, the curves and the marks.
        /// </summary>
        private void Relayout()
        {
            if (EditTrack == null) return;
            PianoWindowRender.DrawNotes();
            PianoWindow.PIT.Draw();
            foreach (ParameterView view in new ParameterView[] { PianoWindow.DYN, PianoWindow.STR, PianoWindow.BRI, PianoWindow.VOC, PianoWindow.BRE, PianoWindow.GEN, PianoWindow.GWL, PianoWindow.XSY })
                view.Draw();
            PianoWindow.CUR.Draw();
            NoteTrackWaveRender.Draw();
        }
        public float Mouse2PianoX(float x)
        {
            return (x - PianoInterface.position.x) / CanvasScaler.scaleFactor;
        }
        public float Mouse2PianoY(float y)
        {
            return (y - PianoInterface.position.y) / CanvasScaler.scaleFactor;
        }
        public float Pos2PianoX(float pos)
        {
            return pos * pianoScaleX;
        }
        public float PianoX2Pos(float x)
        {
            return x / pianoScaleX;
        }
        private int QuantificationStep
        {
            get { return Theory.resolution / PianoQuantificationLevel; }
        }
        /// <summary>
        /// 钢琴窗X到网格上的tick: the start of the grid step it falls in.
        /// </summary>
        public int PianoX2QuantificationPos(float x)
        {
            return (int)Math.Floor(PianoX2Pos(x) / QuantificationStep) * QuantificationStep;
        }
        /// <summary>
        /// A distance in ticks to the nearest whole number of grid steps.
        /// </summary>
        public int Pos2PianoQuantificationPos(float ticks)
        {
            return (int)Math.Round(ticks / QuantificationStep) * QuantificationStep;
        }
        public void IncreasePianoQuantificationLevel()
        {
            PianoQuantificationLevel = Math.Min(64, PianoQuantificationLevel * 2);
        }
        public void DecreasePianoQuantificationLevel()
        {
            PianoQuantificationLevel = Math.Max(1, PianoQuantificationLevel / 2);
        }
        /// <summary>
        /// 鼠标在参数区的高度, from 0 at its bottom to 1 at its top.
        /// </summary>
        public float Mouse2ParameterR(float y)
        {
            Vector3[] corners = new Vector3[4];
            PianoWindow.ParameterWindow.GetWorldCorners(corners);
            return VSMath.LimitRange((y - corners[0].y) / (corners[1].y - corners[0].y), 0f, 1f);
        }
        /// <summary>
        /// 鼠标处的音高, fractional: a key's middle is its whole pitch.
        /// </summary>
        public float Mouse2Pitch(float y)
        {
            return Mouse2PianoY(y) / PianoKeyHeight - 0.5f;
        }
        public void DeselectAllNote()
        {
            foreach (Note note in SelectedNotes) note.isSelected = false;
            SelectedNotes.Clear();
            PianoWindowRender.DrawNotes();
        }
        public void ShowNoteSelfMenu(Note note)
        {
            NoteSelfMenu.GetComponent<RectTransform>().position = Input.mousePosition;
            NoteSelfMenu.SetActive(true);
        }
        /// <summary>
        /// 输入歌词: opens the lyric input over the note, holding its lyric.
        /// </summary>
        public void InputLyric(Note note)
        {
            lyricNote = note;
            LyricInput.GetComponent<RectTransform>().position = PianoInterface.TransformPoint(new Vector3(Pos2PianoX(note.pos), (int)note.pitch * PianoKeyHeight));
            LyricInput.text = note.lyric;
            LyricInput.gameObject.SetActive(true);
        }
        /// <summary>
        /// The lyric input's end of edit: the note takes the lyric, its syllable is made again,
        /// drawn and rendered.
        /// </summary>
        public void OnLyricInputEnd(string lyric)
        {
            LyricInput.gameObject.SetActive(false);
            if (lyricNote == null) return;
            lyricNote.lyric = lyric;
            EditTrack.RemoveNote(lyricNote);
            EditTrack.InsertNote(lyricNote);
            lyricNote = null;
            PianoWindowRender.DrawNotes();
            NoteTrackWaveRender.Draw();
        }
    }
}
