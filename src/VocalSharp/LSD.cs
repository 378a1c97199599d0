using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VocalSharp
{
    /// <summary>
    /// 歌词到音符的映射表: a UTF-8 text file of "lyric=symbols" lines.
    /// </summary>
    public class LSD
    {
        private readonly Dictionary<string, string> symbols = new Dictionary<string, string>();
        public static LSD OpenLSD(string path)
        {
            LSD lsd = new LSD();
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int split = line.IndexOf('=');
                if (split > 0) lsd.symbols[line.Substring(0, split)] = line.Substring(split + 1);
            }
            return lsd;
        }
        /// <summary>
        /// A lyric the table lacks gives the lyric itself.
        /// </summary>
        public string GetSymbol(string lyric)
        {
            return symbols.TryGetValue(lyric, out string symbol) ? symbol : lyric;
        }
    }
}
