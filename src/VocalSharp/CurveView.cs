using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VocalSharp
{
    /// <summary>
    /// 曲线视图: a curve drawn over the piano's visible span, as points in piano units.
    /// </summary>
    public abstract class CurveView : MonoBehaviour
    {
        public VSEditor VSEditor;
        /// <summary>
        /// 编辑开关, in PianoWindow's Parameter group: one curve is edited at a time
        /// </summary>
        public Toggle Edit;
        /// <summary>
        /// 显示开关
        /// </summary>
        public Toggle Show;
        public List<Vector2> Line = new List<Vector2>();
        public bool isEdit
        {
            get { return Edit.isOn; }
        }
        public abstract void Draw();
        /// <summary>
        /// The piano X of each GUI unit that the viewport shows.
        /// </summary>
        protected List<float> VisiblePianoX()
        {
            Vector3[] corners = new Vector3[4];
            VSEditor.PianoWindow.viewport.GetWorldCorners(corners);
            List<float> xs = new List<float>();
            for (float x = Mathf.CeilToInt(VSEditor.Mouse2PianoX(corners[0].x)); x < VSEditor.Mouse2PianoX(corners[2].x); x++) xs.Add(x);
            return xs;
        }
    }
    /// <summary>
    /// 参数曲线视图: a byte curve of the edit track in the parameter rows, 0 at the bottom and 255
    /// at the top.
    /// </summary>
    public abstract class ParameterView : CurveView
    {
        protected abstract List<byte> Data { get; }
        public override void Draw()
        {
            Line.Clear();
            float height = GetComponent<RectTransform>().rect.height;
            foreach (float x in VisiblePianoX())
            {
                int tick = (int)VSEditor.PianoX2Pos(x);
                if (tick >= 0 && tick < Data.Count) Line.Add(new Vector2(x, Data[tick] / 255f * height));
            }
        }
    }
    public class DYN : ParameterView
    {
        protected override List<byte> Data => VSEditor.EditTrack.DYN;
    }
    public class STR : ParameterView
    {
        protected override List<byte> Data => VSEditor.EditTrack.STR;
    }
    public class BRI : ParameterView
    {
        protected override List<byte> Data => VSEditor.EditTrack.BRI;
    }
    public class VOC : ParameterView
    {
        protected override List<byte> Data => VSEditor.EditTrack.VOC;
    }
    public class BRE : ParameterView
    {
        protected override List<byte> Data => VSEditor.EditTrack.BRE;
    }
    public class GEN : ParameterView
    {
        protected override List<byte> Data => VSEditor.EditTrack.GEN;
    }
    public class GWL : ParameterView
    {
        protected override List<byte> Data => VSEditor.EditTrack.GWL;
    }
    public class XSY : ParameterView
    {
        protected override List<byte> Data => VSEditor.EditTrack.XSY;
    }
    /// <summary>
    /// 音高曲线视图: the sung pitch (the notes' pitch plus PIT) over the piano, at the keys'
    /// middles.
    /// </summary>
    public class PIT : CurveView
    {
        public override void Draw()
        {
            Line.Clear();
            NoteTrack track = VSEditor.EditTrack;
            foreach (float x in VisiblePianoX())
            {
                int tick = (int)VSEditor.PianoX2Pos(x);
                if (tick < 0 || tick >= track.PIT.Count) continue;
                float pitch = (track.pitch[track.project.Pos2Index(tick)] + track.PIT[tick]) / 100f;
                Line.Add(new Vector2(x, (pitch + 0.5f) * VSEditor.PianoKeyHeight));
            }
        }
    }
    /// <summary>
    /// 过渡曲线视图: the hovered syllable's three curves, each normalised to the view's height.
    /// </summary>
    public class CUR : CurveView
    {
        /// <summary>
        /// 标记与点的命中范围, in piano units
        /// </summary>
        public float size = 5;
        /// <summary>
        /// 滚轮一格的比例
        /// </summary>
        public float scrollSensitivity = 0.05f;
        public bool isShow
        {
            get { return Show.isOn; }
        }
        public override void Draw()
        {
            Line.Clear();
            Syllable syllable = PianoWindow.HoverSyllable;
            if (syllable == null) return;
            float height = GetComponent<RectTransform>().rect.height;
            foreach (List<Vector2> curve in new[] { syllable.headPoints, syllable.points, syllable.tailPoints })
                foreach (Vector2 point in VSMath.ToNormalized(curve, height))
                    Line.Add(new Vector2(VSEditor.Pos2PianoX(point.x), point.y));
        }
    }
}
