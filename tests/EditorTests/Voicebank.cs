/*
 * Builds a test voicebank in a new temporary folder on each call. Write emits the binary singer
 * description with two images, then the text files, then two sample data files that WriteVSDX
 * fills from the Frames table. Png and Chunk assemble minimal PNG images for the description, and
 * Raw writes the uncompressed form used when old is set.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace EditorTests
{
    /// <summary>
    /// Writes a small voicebank folder: voice.srdx (pitches below 60 sing sample "low", the rest
    /// "high"), voice.lsd, singer.ini and low.vsdx with its .vsdx+ companion.
    /// </summary>
    public static class Voicebank
    {
        /// <summary>
        /// The symbols of low.vsdx and their frame counts.
        /// </summary>
        public static readonly Dictionary<string, int> Frames = new Dictionary<string, int>
        {
            { " la", 3 }, { "la ", 2 }, { "la ka", 4 }, { " ka", 5 }, { "ka ", 1 }, { "ka la", 6 }, { "la la", 2 }, { "ka ka", 2 }, { "x", 1 }
        };

        /// <summary>
        /// When old is set, the images go out as raw width, height and pixels instead of
        /// length-prefixed PNG bytes. When lsd is false, voice.lsd is left out.
        /// </summary>
        public static string Write(bool old = false, bool lsd = true)
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(folder, "voice.srdx")), Encoding.UTF8))
            {
                // The four tag bytes are written raw, while every string after them carries
                // BinaryWriter's length prefix.
                w.Write(Encoding.UTF8.GetBytes("SRDX"));
                w.Write("Test");
                w.Write("A test voice");
                w.Write("la");
                // There is one entry per pitch index, and indices 0 to 59 map to "low".
                for (int i = 0; i < 128; i++) w.Write(i < 60 ? "low" : "high");
                w.Write(new byte[] { 10, 20, 30, 255, 40, 50, 60, 255 });
                if (old)
                {
                    Raw(w, 3, 2);
                    Raw(w, 5, 4);
                }
                else
                {
                    byte[] head = Png(3, 2), picture = Png(5, 4);
                    w.Write(head.Length);
                    w.Write(head);
                    w.Write(picture.Length);
                    w.Write(picture);
                }
            }
            if (lsd) File.WriteAllText(Path.Combine(folder, "voice.lsd"), "la=la\nka=ka\n", Encoding.UTF8);
            File.WriteAllText(Path.Combine(folder, "singer.ini"), "low=0.5\nhigh=0.8\nother=1\n");
            WriteVSDX(Path.Combine(folder, "low.vsdx"), 1);
            WriteVSDX(Path.Combine(folder, "low.vsdx+"), 2);
            return folder;
        }

        /// <summary>
        /// The table, then each symbol's frames: gain = frame, tone = 100 + frame, the envelope
        /// all equal to value; then two harmonic values.
        /// </summary>
        private static void WriteVSDX(string path, float value)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path), Encoding.UTF8))
            {
                // The table is written first with zero offsets to reserve its space, then
                // rewritten once each block's position is known.
                w.Write(Frames.Count);
                long table = w.BaseStream.Position;
                foreach (string symbol in Frames.Keys)
                {
                    w.Write(symbol);
                    w.Write(0L);
                }
                List<long> offsets = new List<long>();
                foreach (int count in Frames.Values)
                {
                    offsets.Add(w.BaseStream.Position);
                    w.Write(count);
                    for (int i = 0; i < count; i++)
                    {
                        w.Write((float)i);
                        w.Write(100f + i);
                        for (int j = 0; j < 513; j++) w.Write(value);
                    }
                    w.Write(2f);
                    w.Write(0.25f);
                    w.Write(0.75f);
                }
                // The rewrite lands on the same bytes because each symbol and each 8-byte offset
                // keeps its length. Keys and Values of one Dictionary enumerate in matching order,
                // so offsets[k] belongs to the k-th key.
                w.BaseStream.Position = table;
                int k = 0;
                foreach (string symbol in Frames.Keys)
                {
                    w.Write(symbol);
                    w.Write(offsets[k++]);
                }
            }
        }

        private static void Raw(BinaryWriter w, int width, int height)
        {
            w.Write(width);
            w.Write(height);
            for (int i = 0; i < width * height; i++) w.Write(new byte[] { 1, 2, 3, 255 });
        }

        /// <summary>
        /// A width by height RGBA PNG.
        /// </summary>
        public static byte[] Png(int width, int height)
        {
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
                for (int y = 0; y < height; y++)
                {
                    // Each scanline begins with PNG filter type 0, meaning no filtering.
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++) z.Write(new byte[] { 200, 100, 50, 255 });
                }
            // The zlib stream has been disposed by this point, so its compressed data is flushed
            // into pixels, and leaveOpen keeps pixels usable.
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            // Width and height fill only the low byte of each big-endian field, so both must stay
            // under 256. The remaining fields give bit depth 8, colour type 6 (RGBA) and zero
            // compression, filter and interlace.
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, (byte)width, 0, 0, 0, (byte)height, 8, 6, 0, 0, 0 });
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            // The CRC covers the type and data but not the length, so type and data share one
            // buffer.
            byte[] body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            BigEndian(png, (uint)data.Length);
            png.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                // This is a bitwise CRC-32 with the reflected polynomial. The mask is all ones
                // when the low bit is set and zero otherwise.
                for (int i = 0; i < 8; i++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            BigEndian(png, ~crc);
        }

        private static void BigEndian(Stream s, uint value)
        {
            s.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }
    }
}
