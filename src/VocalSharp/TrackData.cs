/*
 * Beat and Tempo are plain data holders for time-signature and tempo entries. Each constructor
 * sets only the values it is passed, and the remaining fields are filled in elsewhere.
 */
using System;

namespace VocalSharp
{
    /// <summary>
    /// 拍号
    /// </summary>
    public class Beat
    {
        /// <summary>
        /// 生效位置
        /// </summary>
        public int barIndex;
        /// <summary>
        /// 每小节拍数
        /// </summary>
        public int beatPerBar;
        public int barDivide;
        /// <summary>
        /// 独立时的生效位置
        /// </summary>
        public int Pos;
        public Beat(int barIndex, int beatPerBar, int barDivide)
        {
            this.barIndex = barIndex;
            this.beatPerBar = beatPerBar;
            this.barDivide = barDivide;
            // Pos starts at 0 whatever the barIndex is.
            this.Pos = 0;
        }
    }
    /// <summary>
    /// 速度
    /// </summary>
    public class Tempo
    {
        public int pos;
        public double bpm;
        public int Index;
        public double BPMConst;
        /// <summary>
        /// Index and BPMConst keep their default value of 0 after construction.
        /// </summary>
        public Tempo(int pos, double bpm)
        {
            this.pos = pos;
            this.bpm = bpm;
        }
    }
}
