using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VocalSharp
{
    /// <summary>
    /// A sample's table of symbols: &lt;sample&gt;.vsdx opens with an Int32 count, then for each
    /// symbol a BinaryWriter string and the Int64 offset where its data begins.
    /// </summary>
    public class VSDXIndex
    {
        private readonly Dictionary<string, SymbolIndex> symbolIndexs = new Dictionary<string, SymbolIndex>();
        /// <summary>
        /// 读取样本的索引表; a missing .vsdx gives an empty table.
        /// </summary>
        public static VSDXIndex ReadVSDXIndex(string singerPath, string sample)
        {
            VSDXIndex index = new VSDXIndex();
            string path = Path.Combine(singerPath, sample + ".vsdx");
            if (!File.Exists(path)) return index;
            using (BinaryReader binaryReader = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read), Encoding.UTF8))
            {
                int count = binaryReader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string symbol = binaryReader.ReadString();
                    index.symbolIndexs[symbol] = new SymbolIndex(sample, binaryReader.ReadInt64());
                }
            }
            return index;
        }
        public SymbolIndex GetSymbolIndex(string symbol)
        {
            return symbolIndexs.TryGetValue(symbol, out SymbolIndex symbolIndex) ? symbolIndex : SymbolIndex.BlankSymbolIndex;
        }
    }
}
