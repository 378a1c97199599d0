/*
 * Loads a voicebank from an .srdx file and serves its per-pitch sound data. ReadSRDX checks the
 * "SRDX" header and opens the first .lsd file listed in the same directory. It then reads the
 * name, description and default lyric, 128 per-pitch sample names, optional gains from singer.ini,
 * the two track colours and a thumbnail, and it records where the description picture starts so
 * that ReadImage can load it later. When the newer layout does not validate, OldLoad parses the
 * file again as raw pixels and sets isOld. During synthesis, GetSymbols turns a lyric into
 * symbols, GetSymbolIndex locates a symbol for a pitch or sample, and GetVSDX reads that symbol's
 * envelope data. On DefaultSinger, each of these returns a fixed default instead.
 */
using NAudio.Midi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace VocalSharp
{
    /// <summary>
    /// 声库
    /// </summary>
    public class Singer
    {
        /// <summary>
        /// .srdx文件路径
        /// </summary>
        public string Path;
        /// <summary>
        /// Full path of the .srdx file itself, used again when the description picture is read
        /// later; the public Path field is given the file's containing directory instead.
        /// </summary>
        private string srdxPath;
        /// <summary>
        /// 声库名
        /// </summary>
        public string Name;
        /// <summary>
        /// 声库描述
        /// </summary>
        public string Description;
        /// <summary>
        /// Gui控制器显示的缩略图
        /// </summary>
        public Sprite Head;
        /// <summary>
        /// Gui说明窗口显示的图片
        /// </summary>
        public Sprite Image;
        /// <summary>
        /// 说明图片读取的位置
        /// </summary>
        private long offset;
        /// <summary>
        /// 说明图片是否是旧格式
        /// </summary>
        private bool isOld;
        /// <summary>
        /// 该声库中所有轨道的颜色
        /// </summary>
        public Color Color;
        /// <summary>
        /// 该声库中选择轨道颜色值
        /// </summary>
        public Color SelectedColor;
        /// <summary>
        /// 默认歌词
        /// </summary>
        public string DefaultLyric;
        /// <summary>
        /// 各音高对应的样本路径
        /// </summary>
        public string[] Samples;
        /// <summary>
        /// 不同音样本的列表
        /// </summary>
        public List<string> samples;
        /// <summary>
        /// 对应样本的归一化增益
        /// </summary>
        public Dictionary<string, float> pfs;
        /// <summary>
        /// 读取声音映射的LSD
        /// </summary>
        private LSD LSD;
        /// <summary>
        /// 样本和其vsdx读取器
        /// </summary>
        private Dictionary<string, VSDXIndex> VSDXIndexs;
        /// <summary>
        /// 默认声库
        /// </summary>
        public static Singer DefaultSinger;
        /// <summary>
        /// 预置声库
        /// </summary>
        /// <param name="name">声库名</param>
        /// <param name="description">声库描述</param>
        /// <param name="defaultLyric">声库默认歌词</param>
        /// <param name="color">声库轨道颜色</param>
        /// <param name="selectedColor">声库选中轨道颜色</param>
        /// <param name="head">Gui轨道与说明窗口使用的缩略图</param>
        /// <param name="image">Gui说明窗口使用的说明图片</param>
        public Singer(string name, string description, string defaultLyric, Color color, Color selectedColor, Sprite head, Sprite image)
        {
            // Constructor for built-in voicebanks. Only the display fields are set here; pfs, LSD,
            // VSDXIndexs and srdxPath stay null, so the lookup methods return defaults only if
            // this instance is DefaultSinger.
            Name = name;
            Description = description;
            DefaultLyric = defaultLyric;
            Color = color;
            SelectedColor = selectedColor;
            Head = head;
            Image = image;
            // One slot per pitch index 0 to 127, all null until assigned.
            Samples = new string[128];
            samples = new List<string>();
        }
        private Singer(string path, string name, string description, string defaultLyric, Color color, Color selectedColor, Sprite head, long imageOffset, string[] pitchSamples, List<string> samples, Dictionary<string, float> pfs, LSD lsd, Dictionary<string, VSDXIndex> vsdxIndexs)
        {
            // Loader constructor, called only from ReadSRDX and OldLoad. Image stays null until
            // ReadImage runs, and isOld stays false unless OldLoad sets it through an object
            // initializer.
            srdxPath = path;
            FileInfo fileInfo = new FileInfo(path);
            // GetVSDX builds the .vsdx file paths from this directory.
            Path = fileInfo.Directory.FullName;
            Name = name;
            Description = description;
            DefaultLyric = defaultLyric;
            Color = color;
            SelectedColor = selectedColor;
            Head = head;
            // Byte position in the .srdx file where the description picture's data begins.
            offset = imageOffset;
            Samples = pitchSamples;
            this.samples = samples;
            this.pfs = pfs;
            LSD = lsd;
            // Holds one index for each distinct name in Samples, keyed by that name.
            this.VSDXIndexs = vsdxIndexs;
        }
        /// <summary>
        /// 读取图片
        /// </summary>
        public void ReadImage()
        {
            // The description picture is loaded lazily. Any failure falls back to
            // DefaultSinger.Image, so DefaultSinger must already be assigned or the catch itself
            // throws.
            try
            {
                if (isOld) ReadOldImage();
                else
                {

                    using (FileStream fileStream = new FileStream(srdxPath, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader binaryReader = new BinaryReader(fileStream, Encoding.UTF8))
                        {
                            // In the new layout, the Int32 at offset is the picture's byte length.
                            // ReadSRDX has already checked that it equals the number of bytes left
                            // after it.
                            binaryReader.BaseStream.Seek(offset, SeekOrigin.Begin);
                            int length = binaryReader.ReadInt32();

                            // A 1x1 placeholder; ImageConversion.LoadImage resizes it to the
                            // decoded image's size.
                            var texture = new Texture2D(1, 1, UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm, UnityEngine.Experimental.Rendering.TextureCreationFlags.None);
                            ImageConversion.LoadImage(texture, binaryReader.ReadBytes(length));
                            // The rect covers the whole texture, and a pivot of Vector2.zero
                            // anchors the sprite at its bottom-left corner.
                            Image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                        }
                    }
                }
            }
            catch
            {
                Image = DefaultSinger.Image;
            }
        }
        /// <summary>
        /// Old layout: at offset come width and height as two Int32 values read with BitConverter
        /// in host byte order, followed by width*height pixels of four bytes each in R, G, B, A
        /// order. A 2x3 picture therefore takes 8 + 24 bytes.
        /// </summary>
        private void ReadOldImage()
        {
            try
            {
                using (FileStream fileStream = new FileStream(srdxPath, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader binaryReader = new BinaryReader(fileStream, Encoding.UTF8))
                    {
                        binaryReader.BaseStream.Seek(this.offset, SeekOrigin.Begin);

                        int width = BitConverter.ToInt32(binaryReader.ReadBytes(4), 0);
                        int height = BitConverter.ToInt32(binaryReader.ReadBytes(4), 0);
                        int Length = width * height;

                        Texture2D texture = new Texture2D(width, height, UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm, UnityEngine.Experimental.Rendering.TextureCreationFlags.None);
                        Color32[] colors = new Color32[Length];
                        for (int i = 0; i < Length; i++)
                            colors[i] = new Color32(binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte());
                        // SetPixels32 fills the texture row by row starting at the bottom, and
                        // Apply uploads the result to the GPU.
                        texture.SetPixels32(colors);
                        texture.Apply();

                        Image = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                    }
                }
            }
            catch
            {
                Image = DefaultSinger.Image;
            }
        }
        /// <summary>
        /// 读取srdx文件
        /// </summary>
        /// <param name="path">srdx文件路径</param>
        /// <returns>歌姬</returns>
        public static Singer ReadSRDX(string path)
        {
            // The two early exits (a wrong header, or no .lsd file) return null directly. Any
            // exception, and a failed layout check, hand the file to OldLoad instead.
            try
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader binaryReader = new BinaryReader(fileStream, Encoding.UTF8))
                    {
                        // The first four bytes, decoded as UTF-8, must equal "SRDX".
                        if (Encoding.UTF8.GetString(binaryReader.ReadBytes(4)) != "SRDX")
                        {
                            //如果读取到的header不是"SRDX";
                            return null;
                        }

                        FileInfo fileInfo = new FileInfo(path);
                        string singerPath = fileInfo.Directory.FullName;

                        LSD lsd = null;
                        DirectoryInfo directoryInfo = new DirectoryInfo(singerPath);
                        // Only the first match is used, in the order GetFiles returns entries. The
                        // extension test is a case-sensitive string comparison.
                        foreach (FileInfo fi in directoryInfo.GetFiles())
                        {
                            if (fi.Extension == ".lsd")
                            {
                                lsd = LSD.OpenLSD(fi.FullName);
                                break;
                            }
                        }
                        if (lsd == null) return null;

                        // BinaryReader.ReadString reads a 7-bit encoded length prefix followed by
                        // that many UTF-8 bytes.
                        string name = binaryReader.ReadString();
                        string description = binaryReader.ReadString();
                        string defaultLyric = binaryReader.ReadString();

                        string[] pitchSamples = new string[128];
                        List<string> samples = new List<string>();
                        Dictionary<string, VSDXIndex> vsdxIndexs = new Dictionary<string, VSDXIndex>();
                        // Exactly 128 names, one per pitch index. Repeated names share a single
                        // VSDXIndex, and samples keeps them in first-seen order. For example, 64
                        // entries of "a" followed by 64 of "b" give samples = ["a", "b"] and only
                        // two index reads.
                        for (int i = 0; i < 128; i++)
                        {
                            string sample = binaryReader.ReadString();
                            pitchSamples[i] = sample;
                            if (!vsdxIndexs.ContainsKey(sample))
                            {
                                samples.Add(sample);
                                vsdxIndexs.Add(sample, VSDXIndex.ReadVSDXIndex(singerPath, sample));
                            }
                        }

                        Dictionary<string, float> pfs = new Dictionary<string, float>();
                        // singer.ini holds "sample=gain" lines, the gain written with a '.', and
                        // only names present in samples are kept; a repeated name keeps its last
                        // gain.
                        try
                        {
                            if (File.Exists(System.IO.Path.Combine(singerPath, "singer.ini")))
                            {
                                string[] lines = File.ReadAllLines(System.IO.Path.Combine(singerPath, "singer.ini"));
                                foreach (string line in lines)
                                {
                                    string[] array = line.Split('=');
                                    if (array.Length >= 2)
                                    {
                                        for (int si = 0; si < samples.Count; si++)
                                        {
                                            if (samples[si] == array[0])
                                            {
                                                // A line such as "a=0.8" stores 0.8f under "a" only
                                                // when "a" is one of the samples. In "a=0.8=x" only
                                                // the second field is parsed. If parsing throws, the
                                                // empty catch skips every line after it, while gains
                                                // already stored remain.
                                                pfs[array[0]] = Convert.ToSingle(array[1], System.Globalization.CultureInfo.InvariantCulture);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch { }

                        // Each colour is four bytes in R, G, B, A order. Color32 converts
                        // implicitly to the Color parameters of the constructor.
                        Color32 color = new Color32(binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte());
                        Color32 selectedColor = new Color32(binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte());

                        // The thumbnail is stored as an Int32 byte length followed by encoded
                        // image bytes, which LoadImage decodes.
                        int length = binaryReader.ReadInt32();
                        Texture2D texture = new Texture2D(1, 1, UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm, UnityEngine.Experimental.Rendering.TextureCreationFlags.None);
                        ImageConversion.LoadImage(texture, binaryReader.ReadBytes(length));

                        // Position just after the thumbnail. This is where the description
                        // picture's length prefix should be.
                        long imageOffset = binaryReader.BaseStream.Position;

                        int check = binaryReader.ReadInt32();
                        // The new layout requires the picture to run to the end of the file. With
                        // a file length of 10000 and an imageOffset of 6000, check must be 3996;
                        // any other value sends the whole file through OldLoad.
                        if (binaryReader.BaseStream.Length - imageOffset - 4 != check)
                            return OldLoad(path);

                        // The head sprite is created only after the layout has passed the check.
                        Sprite head = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                        return new Singer(path, name, description, defaultLyric, color, selectedColor, head, imageOffset, pitchSamples, samples, pfs, lsd, vsdxIndexs);
                    }
                }
            }
            catch { return OldLoad(path); }
        }
        /// <summary>
        /// Parses the older layout. The steps match ReadSRDX through the colours, but a missing
        /// .lsd file does not stop loading and leaves lsd null. The thumbnail is raw width, height
        /// and RGBA pixels, laid out as ReadOldImage expects. Any exception returns null.
        /// </summary>
        private static Singer OldLoad(string path)
        {
            try
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader binaryReader = new BinaryReader(fileStream, Encoding.UTF8))
                    {
                        if (Encoding.UTF8.GetString(binaryReader.ReadBytes(4)) != "SRDX")
                        {
                            //如果读取到的header不是"SRDX";
                            return null;
                        }

                        FileInfo fileInfo = new FileInfo(path);
                        string singerPath = fileInfo.Directory.FullName;

                        LSD lsd = null;
                        DirectoryInfo directoryInfo = new DirectoryInfo(singerPath);
                        foreach (FileInfo fi in directoryInfo.GetFiles())
                        {
                            if (fi.Extension == ".lsd")
                            {
                                lsd = LSD.OpenLSD(fi.FullName);
                                break;
                            }
                        }

                        string name = binaryReader.ReadString();
                        string description = binaryReader.ReadString();
                        string defaultLyric = binaryReader.ReadString();

                        string[] pitchSamples = new string[128];
                        List<string> samples = new List<string>();
                        Dictionary<string, VSDXIndex> vsdxIndexs = new Dictionary<string, VSDXIndex>();
                        for (int i = 0; i < 128; i++)
                        {
                            string sample = binaryReader.ReadString();
                            pitchSamples[i] = sample;
                            if (!vsdxIndexs.ContainsKey(sample))
                            {
                                samples.Add(sample);
                                vsdxIndexs.Add(sample, VSDXIndex.ReadVSDXIndex(singerPath, sample));
                            }
                        }

                        Dictionary<string, float> pfs = new Dictionary<string, float>();
                        try
                        {
                            if (File.Exists(System.IO.Path.Combine(singerPath, "singer.ini")))
                            {
                                string[] lines = File.ReadAllLines(System.IO.Path.Combine(singerPath, "singer.ini"));
                                foreach (string line in lines)
                                {
                                    string[] array = line.Split('=');
                                    if (array.Length >= 2)
                                    {
                                        for (int si = 0; si < samples.Count; si++)
                                        {
                                            if (samples[si] == array[0])
                                            {
                                                pfs[array[0]] = Convert.ToSingle(array[1], System.Globalization.CultureInfo.InvariantCulture);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch { }

                        Color32 color = new Color32(binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte());
                        Color32 selectedColor = new Color32(binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte());

                        int width = BitConverter.ToInt32(binaryReader.ReadBytes(4), 0);
                        int height = BitConverter.ToInt32(binaryReader.ReadBytes(4), 0);
                        int Length = width * height;

                        Texture2D texture = new Texture2D(width, height, UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm, UnityEngine.Experimental.Rendering.TextureCreationFlags.None);
                        Color32[] colors = new Color32[Length];
                        for (int i = 0; i < Length; i++)
                            colors[i] = new Color32(binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte());
                        texture.SetPixels32(colors);
                        texture.Apply();
                        Sprite head = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

                        // After the raw thumbnail pixels, the stream sits at the start of the
                        // description picture, which uses the same raw layout.
                        long imageOffset = binaryReader.BaseStream.Position;

                        // Setting isOld makes ReadImage call ReadOldImage for this instance.
                        return new Singer(path, name, description, defaultLyric, color, selectedColor, head, imageOffset, pitchSamples, samples, pfs, lsd, vsdxIndexs) { isOld = true };
                    }
                }
            }
            catch { return null; }
        }
        /// <summary>
        /// 根据音高和音符获取SymbolIndex
        /// </summary>
        /// <param name="pitch">音高</param>
        /// <param name="symbol">音符</param>
        /// <returns>SymbolIndex</returns>
        public SymbolIndex GetSymbolIndex(Pitch pitch, string symbol)
        {
            // Singer does not overload ==, so this is a reference comparison with the shared
            // DefaultSinger.
            if (this == DefaultSinger) return SymbolIndex.DefaultSymbolIndex;
            // The pitch must be 0 to 127 to index Samples. Every loaded sample name has an entry
            // in VSDXIndexs, so the dictionary lookup finds it.
            string sample = Samples[(int)pitch];
            return VSDXIndexs[sample].GetSymbolIndex(symbol);
        }
        /// <summary>
        /// 根据样本和音符获取SymbolIndex
        /// </summary>
        /// <param name="sample">样本</param>
        /// <param name="symbol">符号</param>
        /// <returns>SymbolIndex</returns>
        public SymbolIndex GetSymbolIndex(string sample, string symbol)
        {
            if (this == DefaultSinger) return SymbolIndex.DefaultSymbolIndex;
            // A linear scan over the 128 pitch entries. A sample name used by no pitch returns
            // BlankSymbolIndex instead of throwing.
            if (Array.Exists(Samples, item => item == sample))
                return VSDXIndexs[sample].GetSymbolIndex(symbol);
            else return SymbolIndex.BlankSymbolIndex;
        }
        /// <summary>
        /// 获取VSDX
        /// </summary>
        /// <param name="symbolIndex">SymbolIndex</param>
        /// <returns>VSDX</returns>
        public VSDX GetVSDX(SymbolIndex symbolIndex)
        {
            // The casts to object force reference comparison, so only these exact shared instances
            // count as matches.
            if ((object)symbolIndex == (object)SymbolIndex.DefaultSymbolIndex)
                return VSDX.DefaultVSDX;
            if ((object)symbolIndex == (object)SymbolIndex.BlankSymbolIndex)
                return VSDX.BlankVSDX;

            string path = System.IO.Path.Combine(Path, symbolIndex.sample + ".vsdx");
            // A missing sample file yields DefaultVSDX rather than an error.
            if (!File.Exists(path)) return VSDX.DefaultVSDX;
            List<float[]> glottalEnvelope = new List<float[]>();
            List<float[]> lastGlottalEnvelope = null;
            List<float> glottalGains = new List<float>();
            List<float> tones = new List<float>();
            float[] harmonicEnvelope;
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader binaryReader = new BinaryReader(fileStream, Encoding.UTF8))
                {
                    // The record at dataIndex is an Int32 frame count, then for each frame a gain
                    // float, a tone float and 513 envelope floats. Two frames therefore occupy 2 *
                    // 515 * 4 = 4120 bytes after the count.
                    binaryReader.BaseStream.Seek(symbolIndex.dataIndex, SeekOrigin.Begin);

                    int glottalCount = 513;
                    int count = binaryReader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        glottalGains.Add(binaryReader.ReadSingle());
                        tones.Add(binaryReader.ReadSingle());
                        float[] tar = new float[glottalCount];
                        for (int j = 0; j < glottalCount; j++)
                            tar[j] = binaryReader.ReadSingle();
                        glottalEnvelope.Add(tar);
                    }
                    // The harmonic envelope's length is stored as a float and truncated to int,
                    // and that many floats follow.
                    count = (int)binaryReader.ReadSingle();
                    harmonicEnvelope = new float[count];
                    for (int i = 0; i < count; i++)
                        harmonicEnvelope[i] = binaryReader.ReadSingle();
                }
            }
            // An optional companion file with the same name plus "+" is read at the same dataIndex
            // using the same layout. Only its envelopes are kept, and the gains, tones and
            // harmonic values are skipped. Its frame count comes from its own data, and
            // lastGlottalEnvelope stays null when the file is absent.
            path = System.IO.Path.Combine(Path, symbolIndex.sample + ".vsdx+");
            if (File.Exists(path))
            {
                lastGlottalEnvelope = new List<float[]>();
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader binaryReader = new BinaryReader(fileStream, Encoding.UTF8))
                    {
                        binaryReader.BaseStream.Seek(symbolIndex.dataIndex, SeekOrigin.Begin);

                        int glottalCount = 513;
                        int count = binaryReader.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            binaryReader.ReadSingle();
                            binaryReader.ReadSingle();
                            float[] tar = new float[glottalCount];
                            for (int j = 0; j < glottalCount; j++)
                                tar[j] = binaryReader.ReadSingle();
                            lastGlottalEnvelope.Add(tar);
                        }
                        count = (int)binaryReader.ReadSingle();
                        for (int i = 0; i < count; i++)
                            binaryReader.ReadSingle();
                    }
                }
            }
            // The gain from singer.ini is used if present; a sample with no entry gets 0.
            return new VSDX(glottalEnvelope, glottalGains, tones, harmonicEnvelope, pfs.ContainsKey(symbolIndex.sample) ? pfs[symbolIndex.sample] : 0, lastGlottalEnvelope);
        }
        /// <summary>
        /// 获取歌词对应的音符
        /// </summary>
        /// <param name="lyric">歌词</param>
        public string GetSymbols(string lyric)
        {
            // DefaultSinger gives the fixed string "#~" for every lyric, while other voicebanks
            // look the lyric up through their LSD.
            if (this == DefaultSinger) return "#~";
            return LSD.GetSymbol(lyric);
        }
    }
}
