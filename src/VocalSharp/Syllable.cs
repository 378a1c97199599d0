using System;
using System.Collections.Generic;
using UnityEngine;

namespace VocalSharp
{
    /// <summary>
    /// 音节: a note's symbols, its transitions in and out, and three curves from tick position (x)
    /// to frame in the voice data (y): headPoints from the head's start to the body's start,
    /// points over the body, tailPoints from the body's end to the tail's end.
    /// </summary>
    public class Syllable
    {
        /// <summary>
        /// The ticks a new head starts before its note and a new tail runs past it.
        /// </summary>
        public const int HeadLength = 60, TailLength = 60;
        public Note note;
        private readonly NoteTrack track;
        /// <summary>
        /// 音符, from Singer.GetSymbols(lyric)
        /// </summary>
        public string syllable;
        /// <summary>
        /// 进入与离开的过渡
        /// </summary>
        public SymbolIndex symbolIndex, nextSymbolIndex;
        /// <summary>
        /// 手动输入的音符, null when none is typed
        /// </summary>
        public string symbol, nextSymbol;
        public bool isRendered;
        public bool IsRendered
        {
            get { return isRendered; }
            set { isRendered = value; }
        }
        public List<Vector2> headPoints, points, tailPoints;
        /// <summary>
        /// What the links were made from; a change makes them again.
        /// </summary>
        internal string shape;
        /// <summary>
        /// The rendered tone, added into the track's sound from sample waveStart.
        /// </summary>
        internal float[] wave;
        internal int waveStart;
        public Syllable(Note note, NoteTrack track)
        {
            this.note = note;
            this.track = track;
            note.syllable = this;
        }
        /// <summary>
        /// 重建曲线 at the note, y from 0 to each transition's frame count (the body from 0 to 1).
        /// </summary>
        public void ReCUR()
        {
            int start = note.pos, end = note.pos + note.duration;
            headPoints = Line(Math.Max(0, start - HeadLength), start, track.Singer.GetVSDX(symbolIndex).glottalGains.Count);
            points = Line(start, end, 1);
            tailPoints = Line(end, end + TailLength, track.Singer.GetVSDX(nextSymbolIndex).glottalGains.Count);
            isRendered = false;
        }
        public void ReCURHead(float x)
        {
            Rescale(headPoints, x, headPoints[headPoints.Count - 1].x);
        }
        /// <summary>
        /// Moves the body's start; the head moves with it whole.
        /// </summary>
        public void ReCURStart(float x)
        {
            Shift(headPoints, x - points[0].x);
            Rescale(points, x, points[points.Count - 1].x);
        }
        /// <summary>
        /// Moves the body's end; the tail moves with it whole.
        /// </summary>
        public void ReCUREnd(float x)
        {
            Shift(tailPoints, x - points[points.Count - 1].x);
            Rescale(points, points[0].x, x);
        }
        public void ReCURTail(float x)
        {
            Rescale(tailPoints, tailPoints[0].x, x);
        }
        private static List<Vector2> Line(float x1, float x2, float y2)
        {
            return new List<Vector2> { new Vector2(x1, 0), new Vector2(x2, y2) };
        }
        private static void Shift(List<Vector2> curve, float dx)
        {
            for (int i = 0; i < curve.Count; i++)
                curve[i] = new Vector2(curve[i].x + dx, curve[i].y);
        }
        /// <summary>
        /// Puts the ends at x1 and x2, the interior points in proportion between them.
        /// </summary>
        private static void Rescale(List<Vector2> curve, float x1, float x2)
        {
            float a = curve[0].x, b = curve[curve.Count - 1].x;
            for (int i = 0; i < curve.Count; i++)
            {
                float t = b == a ? (float)i / (curve.Count - 1) : (curve[i].x - a) / (b - a);
                curve[i] = new Vector2(x1 + t * (x2 - x1), curve[i].y);
            }
        }
    }
    public enum CURType
    {
        Self,
        Head,
        Tail
    }
    /// <summary>
    /// 长标记: a curve's end on the wave strip. Head: the start of Right's head; Self: a joint
    /// (Left null for Right's head and body, Right null for Left's body and tail, both where two
    /// syllables touch); Tail: the end of Left's tail.
    /// </summary>
    public class CURMove
    {
        /// <summary>
        /// 钢琴窗X
        /// </summary>
        public float pos;
        public CURType CURType;
        public Syllable LeftSyllable, RightSyllable;
        /// <summary>
        /// 该过渡使用的样本
        /// </summary>
        public string sample;
    }
    /// <summary>
    /// 短标记: an interior point of one of a syllable's curves.
    /// </summary>
    public class CURPointMove
    {
        public float pos;
        public CURType CURType;
        public Syllable Syllable;
        public int index;
    }
}
