namespace VocalSharp
{
    /// <summary>
    /// 音符索引: which sample's .vsdx holds a symbol, and where its data begins. == and != compare
    /// by value; the two sentinels are told apart from real indexes by identity.
    /// </summary>
    public class SymbolIndex
    {
        /// <summary>
        /// The preset singer's index: it has no voice data of its own.
        /// </summary>
        public static readonly SymbolIndex DefaultSymbolIndex = new SymbolIndex("", 0);
        /// <summary>
        /// A symbol that the sample lacks.
        /// </summary>
        public static readonly SymbolIndex BlankSymbolIndex = new SymbolIndex("", -1);
        /// <summary>
        /// 样本
        /// </summary>
        public string sample;
        /// <summary>
        /// 数据在.vsdx文件中的位置
        /// </summary>
        public long dataIndex;
        public SymbolIndex(string sample, long dataIndex)
        {
            this.sample = sample;
            this.dataIndex = dataIndex;
        }
        public static bool operator ==(SymbolIndex a, SymbolIndex b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return ReferenceEquals(a, b);
            return a.sample == b.sample && a.dataIndex == b.dataIndex;
        }
        public static bool operator !=(SymbolIndex a, SymbolIndex b)
        {
            return !(a == b);
        }
        public override bool Equals(object obj)
        {
            return obj is SymbolIndex other && this == other;
        }
        public override int GetHashCode()
        {
            return (sample, dataIndex).GetHashCode();
        }
    }
}
