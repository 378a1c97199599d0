/*
 * Converts between pitch indices, cent indices, frequencies and note names. Frequencies come from
 * equal-temperament tables built by InitFrequencyTables, with A4 at 440 Hz. Names come from the
 * Pitch enum's member names, and a '#' is inserted to form the alternate spelling of a pitch.
 */
using UnityEngine;

namespace VocalSharp
{
    public static class Theory
    {
        public const int resolution = 1920;

        /// <summary>
        /// The pitch index that maps to 440 Hz; A4Percent is the same point measured in cents (57 *
        /// 100).
        /// </summary>
        private const int A4 = 57;

        private const int A4Percent = 5700;

        public static float[] pitch2f;

        public static float[] pitchCent2f;
        /// <summary>
        /// 建立频率表: one frequency a pitch and one a cent, in equal temperament from A4 (440 Hz at
        /// pitch 57 and at cent 5700). Built once, at the program's start.
        /// </summary>
        public static void InitFrequencyTables()
        {
            // Later calls return immediately, so the tables are built only once.
            if (pitch2f != null) return;
            pitch2f = new float[128];
            for (int i = 0; i < pitch2f.Length; i++)
                pitch2f[i] = 440 * Mathf.Pow(2, (i - A4) / 12f);
            // 128 * 100 = 12800 cent-resolution entries; index 6900 gives 880 Hz, the same as
            // pitch 69.
            pitchCent2f = new float[128 * 100];
            for (int i = 0; i < pitchCent2f.Length; i++)
                pitchCent2f[i] = 440 * Mathf.Pow(2, (i - A4Percent) / 1200f);
        }
        /// <summary>
        /// 根据音名获取音高枚举,同时处理同音的情况
        /// </summary>
        public static Pitch GetPitch(string pitch)
        {
            // The scan covers indices 0 to 127. At indices 1, 3, 6, 8 and 10 within an octave, the
            // alternate name from Flat2Sharp is also accepted.
            for (int i = 0; i < 128; i++)
            {
                switch (i % 12)
                {
                    case 1:
                    case 6:
                    case 8:
                    case 3:
                    case 10:
                        if (pitch == ((Pitch)i).ToString() || pitch == Flat2Sharp(i)) return (Pitch)i;
                        else continue;
                    default:
                        if (pitch == ((Pitch)i).ToString()) return (Pitch)i;
                        else continue;
                }
            }
            // With no match the result is 128, which lies outside 0 to 127 and so is not a valid
            // index into pitch2f or a Samples array.
            return (Pitch)128;
        }
        /// <summary>
        /// 根据音名获取音高index,同时处理同音的情况
        /// </summary>
        public static int GetPitchIndex(string pitch)
        {
            for (int i = 0; i < 128; i++)
            {
                switch (i % 12)
                {
                    case 1:
                    case 6:
                    case 8:
                    case 3:
                    case 10:
                        if (pitch == ((Pitch)i).ToString() || pitch == Flat2Sharp(i)) return i;
                        else continue;
                    default:
                        if (pitch == ((Pitch)i).ToString()) return i;
                        else continue;
                }
            }
            // Works like GetPitch but returns the int index, with 128 meaning no match.
            return 128;
        }
        /// <summary>
        /// 返回音高的音名
        /// </summary>
        /// <param name="pitch">音高</param>
        /// <returns>音名</returns>
        public static string PitchString(int pitch)
        {
            // For residues 1, 6 and 8, the name is the lower neighbour's enum name with '#'
            // inserted after its first character. All other residues use the enum name itself.
            switch (pitch % 12)
            {
                case 1:
                case 6:
                case 8:
                    return ((Pitch)(pitch - 1)).ToString().Insert(1, "#");
                default:
                    return ((Pitch)pitch).ToString();
            }
        }
        /// <summary>
        /// 返回音高的音名
        /// </summary>
        /// <param name="pitch">音高</param>
        /// <returns>音名</returns>
        public static string PitchString(Pitch pitch)
        {
            // This overload applies the '#' spelling only to residues 3 and 10; other residues
            // return the enum name.
            switch ((int)pitch % 12)
            {
                case 3:
                case 10:
                    return ((Pitch)((int)pitch - 1)).ToString().Insert(1, "#");
                default:
                    return pitch.ToString();
            }
        }
        /// <summary>
        /// 将音名转为另一个名称等价的音名,用来处理同音的不同名称
        /// </summary>
        /// <param name="pitch">音高</param>
        /// <returns>另一音名</returns>
        public static string Flat2Sharp(int pitch)
        {
            // For all five residues 1, 3, 6, 8 and 10, this gives the lower neighbour's name with
            // '#' inserted after its first character. GetPitch accepts this as a second name for
            // the pitch.
            switch (pitch % 12)
            {
                case 1:
                case 6:
                case 8:
                case 3:
                case 10:
                    return ((Pitch)(pitch - 1)).ToString().Insert(1, "#");
                default:
                    return ((Pitch)pitch).ToString();
            }
        }
        /// <summary>
        /// 将音名转为另一个名称等价的音名,用来处理同音的不同名称
        /// </summary>
        /// <param name="pitch">音高</param>
        /// <returns>另一音名</returns>
        public static string Flat2Sharp(Pitch pitch)
        {
            switch ((int)pitch % 12)
            {
                case 1:
                case 6:
                case 8:
                case 3:
                case 10:
                    return ((Pitch)((int)pitch - 1)).ToString().Insert(1, "#");
                default:
                    return pitch.ToString();
            }
        }
        /// <summary>
        /// 根据音高获取对应的频率
        /// </summary>
        /// <param name="pitch">音高</param>
        /// <returns>频率</returns>
        public static float GetFrequency(Pitch pitch)
        {
            // Needs InitFrequencyTables to have run and the pitch to be in 0 to 127.
            return pitch2f[(int)pitch];
        }
        /// <summary>
        /// 根据音高获取对应的频率
        /// </summary>
        /// <param name="index">音高</param>
        /// <returns>频率</returns>
        public static float GetFrequency(short index)
        {
            try
            {
                // A negative index, an index of 12800 or more, or tables not yet built all fall to
                // the catch and give 440.
                return pitchCent2f[index];
            }
            catch { }
            return 440;
        }
        /// <summary>
        /// 获取频率对应的音高
        /// </summary>
        /// <param name="frequency">频率</param>
        /// <returns>音高</returns>
        public static float GetPitchIndex(float frequency)
        {
            // The inverse of the pitch2f formula, giving a fractional pitch: 880 Hz gives 12 * 1 +
            // 57 = 69.
            return 12 * Mathf.Log(frequency / 440, 2) + A4;
        }
        /// <summary>
        /// 获取频率对应的音高(以100分音为单位）
        /// </summary>
        /// <param name="frequency">频率</param>
        /// <returns>音高</returns>
        public static int GetPitchPercent(float frequency)
        {
            // The cast truncates toward zero. For example, 450 Hz gives 38.9 cents, which becomes
            // 5738, and 430 Hz gives -39.8, which becomes 5661.
            return (int)(1200 * Mathf.Log(frequency / 440, 2)) + A4Percent;
        }
    }
}
