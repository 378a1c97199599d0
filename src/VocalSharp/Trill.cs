/*
 * Trill is a value type holding vibrato parameters, with a shared default and field-by-field
 * equality operators.
 */
namespace VocalSharp
{
    /// <summary>
    /// 颤音
    /// </summary>
    public struct Trill
    {
        /// <summary>
        /// A static mutable field, so any assignment to it changes the default for every later
        /// reader.
        /// </summary>
        public static Trill DefaultTrill = new Trill(0.25f, 0.5f, 5.5f, 0);
        /// <summary>
        /// 相对音符开头位置
        /// </summary>
        public float pos;
        /// <summary>
        /// 振幅
        /// </summary>
        public float amplitude;
        /// <summary>
        /// 频率
        /// </summary>
        public float frequency;
        /// <summary>
        /// 相位
        /// </summary>
        public float phase;
        public Trill(float pos, float amplitude, float frequency, float phase) 
        {
            this.pos = pos;
            this.amplitude = amplitude;
            this.frequency = frequency;
            this.phase = phase;
        }
        public static bool operator ==(Trill t1, Trill t2)
        {
            // Every field is compared as an exact float, so values differing by rounding count as
            // unequal.
            return t1.pos == t2.pos && t1.amplitude == t2.amplitude && t1.frequency == t2.frequency && t1.phase == t2.phase;
        }
        public static bool operator !=(Trill t1, Trill t2)
        {
            // The exact negation of ==: true as soon as any single field differs.
            return t1.pos != t2.pos || t1.amplitude != t2.amplitude || t1.frequency != t2.frequency || t1.phase != t2.phase;
        }
    }
}
