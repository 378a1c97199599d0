using System.Collections.Generic;

namespace VocalSharp
{
    /// <summary>
    /// 一个音符的声音数据: per frame a glottal envelope, gain and tone, then the harmonic envelope,
    /// as Singer.GetVSDX reads them.
    /// </summary>
    public class VSDX
    {
        /// <summary>
        /// The preset singer's voice: one flat frame.
        /// </summary>
        public static readonly VSDX DefaultVSDX = new VSDX(new List<float[]> { Flat(513) }, new List<float> { 1 }, new List<float> { 0 }, Flat(1), 1, null);
        /// <summary>
        /// A symbol that the sample lacks: no frames.
        /// </summary>
        public static readonly VSDX BlankVSDX = new VSDX(new List<float[]>(), new List<float>(), new List<float>(), new float[0], 0, null);
        public List<float[]> glottalEnvelopes;
        public List<float> glottalGains;
        public List<float> tones;
        public float[] harmonicEnvelope;
        /// <summary>
        /// 样本的归一化增益
        /// </summary>
        public float gain;
        /// <summary>
        /// 来自.vsdx+的包络, null when there is none
        /// </summary>
        public List<float[]> lastGlottalEnvelopes;
        public VSDX(List<float[]> glottalEnvelopes, List<float> glottalGains, List<float> tones, float[] harmonicEnvelope, float gain, List<float[]> lastGlottalEnvelopes)
        {
            this.glottalEnvelopes = glottalEnvelopes;
            this.glottalGains = glottalGains;
            this.tones = tones;
            this.harmonicEnvelope = harmonicEnvelope;
            this.gain = gain;
            this.lastGlottalEnvelopes = lastGlottalEnvelopes;
        }
        private static float[] Flat(int count)
        {
            float[] values = new float[count];
            for (int i = 0; i < count; i++) values[i] = 1;
            return values;
        }
    }
}
