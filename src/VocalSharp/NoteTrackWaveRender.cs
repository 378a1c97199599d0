/*
 * Rebuilds, each frame, the marks and wave shown on the strip for the track being edited. Walking
 * the notes in order, a note that does not butt on the one before gets long marks at the start of
 * its head and the start of its body. A note that does butt gets one mark at the joint, shared by
 * both syllables. The same holds at each note's end. Interior curve points become short marks.
 * Both lists are sorted by x and published statically. The wave quads for the visible viewport
 * span are then fetched, and a label is placed at each long mark, reusing the label objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VocalSharp
{
    /// <summary>
    /// 波形条: the edit track's sound over the visible span, a long mark at each end of a
    /// syllable's curves with its Sample label, a short mark at each interior point.
    /// </summary>
    public class NoteTrackWaveRender : MonoBehaviour
    {
        /// <summary>
        /// Static, so the marks from the last call to Draw are visible to any code.
        /// </summary>
        public static List<CURMove> CURLongs = new List<CURMove>();
        public static List<CURPointMove> CURShorts = new List<CURPointMove>();
        public VSEditor VSEditor;
        /// <summary>
        /// 编辑开关
        /// </summary>
        public Toggle Edit;
        /// <summary>
        /// 波形, one quad a GUI unit
        /// </summary>
        public List<UIVertex[]> Wave = new List<UIVertex[]>();
        private readonly List<Sample> samples = new List<Sample>();
        public bool isEdit
        {
            get { return Edit.isOn; }
        }
        /// <summary>
        /// The sound changes as the track renders, so the strip is drawn each frame.
        /// </summary>
        void Update()
        {
            Draw();
        }
        public void Draw()
        {
            List<Note> notes = VSEditor.EditTrack.Notes;
            List<CURMove> longs = new List<CURMove>();
            List<CURPointMove> shorts = new List<CURPointMove>();
            for (int i = 0; i < notes.Count; i++)
            {
                Syllable syllable = notes[i].syllable;
                // Notes touch only when one's end tick equals the next one's start exactly; a gap
                // of one tick counts as apart.
                bool touchPrev = i > 0 && notes[i - 1].pos + notes[i - 1].duration == notes[i].pos;
                bool touchNext = i < notes.Count - 1 && notes[i].pos + notes[i].duration == notes[i + 1].pos;
                if (!touchPrev)
                {
                    longs.Add(Long(CURType.Head, syllable.headPoints[0].x, null, syllable));
                    longs.Add(Long(CURType.Self, syllable.points[0].x, null, syllable));
                }
                else longs.Add(Long(CURType.Self, syllable.points[0].x, notes[i - 1].syllable, syllable));
                if (!touchNext)
                {
                    longs.Add(Long(CURType.Self, syllable.points[syllable.points.Count - 1].x, syllable, null));
                    longs.Add(Long(CURType.Tail, syllable.tailPoints[syllable.tailPoints.Count - 1].x, syllable, null));
                }
                Shorts(shorts, CURType.Head, syllable, syllable.headPoints);
                Shorts(shorts, CURType.Self, syllable, syllable.points);
                Shorts(shorts, CURType.Tail, syllable, syllable.tailPoints);
            }
            CURLongs = longs.OrderBy(mark => mark.pos).ToList();
            CURShorts = shorts.OrderBy(mark => mark.pos).ToList();

            Vector3[] corners = new Vector3[4];
            VSEditor.PianoWindow.viewport.GetWorldCorners(corners);
            // World corner 0 is bottom-left and corner 2 is top-right, so the width passed is the
            // visible span in piano units.
            float left = VSEditor.Mouse2PianoX(corners[0].x);
            Wave = VSEditor.EditTrack.GetVertices(left, VSEditor.Mouse2PianoX(corners[2].x) - left);
            DrawSamples();
        }
        private CURMove Long(CURType type, float x, Syllable left, Syllable right)
        {
            // A mark with a right syllable shows that syllable's start sample; an end mark has
            // none, so it uses the left syllable's next sample.
            string sample = right != null ? right.symbolIndex.sample : left.nextSymbolIndex.sample;
            return new CURMove { pos = VSEditor.Pos2PianoX(x), CURType = type, LeftSyllable = left, RightSyllable = right, sample = sample };
        }
        private void Shorts(List<CURPointMove> shorts, CURType type, Syllable syllable, List<Vector2> curve)
        {
            // The first and last point of each curve are skipped; only interior points get short
            // marks.
            for (int i = 1; i < curve.Count - 1; i++)
                shorts.Add(new CURPointMove { pos = VSEditor.Pos2PianoX(curve[i].x), CURType = type, Syllable = syllable, index = i });
        }
        /// <summary>
        /// 样本标签 at the bottom of the strip, one at each long mark.
        /// </summary>
        private void DrawSamples()
        {
            // Loops to the larger count, so the pool grows and extra labels hide. With 3 labels
            // and 5 marks, labels 3 and 4 are made; with 5 labels and 3 marks, labels 3 and 4 are
            // hidden.
            for (int i = 0; i < System.Math.Max(CURLongs.Count, samples.Count); i++)
            {
                // Reached only while the pool is short, adding exactly one label per step.
                if (i == samples.Count)
                {
                    GameObject label = new GameObject("Sample");
                    RectTransform rect = (RectTransform)label.transform;
                    rect.SetParent(transform);
                    rect.anchorMin = Vector2.zero;
                    rect.anchorMax = Vector2.zero;
                    // A bottom-centre pivot centres the label on its mark's x.
                    rect.pivot = new Vector2(0.5f, 0);
                    rect.sizeDelta = new Vector2(16, 12);
                    label.AddComponent<Image>();
                    Sample sample = label.AddComponent<Sample>();
                    sample.VSEditor = VSEditor;
                    sample.SymbolText = label.AddComponent<Text>();
                    samples.Add(sample);
                }
                samples[i].gameObject.SetActive(i < CURLongs.Count);
                if (i >= CURLongs.Count) continue;
                CURMove mark = CURLongs[i];
                samples[i].Connect = mark;
                // Tail marks and marks with no right syllable show the left syllable's next
                // symbol; the others show the right syllable's own symbol.
                string symbol = mark.RightSyllable != null && mark.CURType != CURType.Tail ? mark.RightSyllable.symbol : mark.LeftSyllable.nextSymbol;
                // A symbol not yet set shows as "-".
                samples[i].SymbolText.text = symbol ?? "-";
                // The mark's piano x is turned into world space through the piano interface, and
                // the strip's own y is kept.
                samples[i].transform.position = new Vector3(VSEditor.PianoInterface.TransformPoint(new Vector3(mark.pos, 0)).x, transform.position.y);
            }
        }
    }
}
