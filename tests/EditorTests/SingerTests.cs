/*
 * Reads voicebanks written by the Voicebank helper and checks the Singer header, the image loaded
 * later, the null results for bad files, and the symbol and voice-data lookups. ReadSRDX gives the
 * singer or null, and ReadImage reads the large image from the file afterwards.
 */
using System.IO;
using UnityEngine;
using VocalSharp;
using Xunit;

namespace EditorTests
{
    public class SingerTests : SceneTest
    {
        /// <summary>
        /// Fields that both layouts must give. Pitch 59 uses the sample low and pitch 60 uses high.
        /// The head image is already decoded as 3 by 2.
        /// </summary>
        private static void AssertHeader(Singer singer)
        {
            Assert.Equal("Test", singer.Name);
            Assert.Equal("A test voice", singer.Description);
            Assert.Equal("la", singer.DefaultLyric);
            Assert.Equal("low", singer.Samples[59]);
            Assert.Equal("high", singer.Samples[60]);
            Assert.Equal(new[] { "low", "high" }, singer.samples);
            Assert.Equal((Color)new Color32(10, 20, 30, 255), singer.Color);
            Assert.Equal((Color)new Color32(40, 50, 60, 255), singer.SelectedColor);
            Assert.Equal(0.5f, singer.pfs["low"]);
            Assert.Equal(0.8f, singer.pfs["high"]);
            Assert.False(singer.pfs.ContainsKey("other"));
            Assert.Equal(3, singer.Head.texture.width);
            Assert.Equal(2, singer.Head.texture.height);
        }

        [Fact]
        public void ReadsANewFormatVoicebank()
        {
            Singer singer = Singer.ReadSRDX(Path.Combine(Voicebank.Write(), "voice.srdx"));
            AssertHeader(singer);
            // The head's first pixel carries the colour written into the voicebank.
            Assert.Equal(new Color32(200, 100, 50, 255).g, singer.Head.texture.pixels[0].g);
            // The image is read only by ReadImage, as a 5 by 4 texture.
            singer.ReadImage();
            Assert.Equal(5, singer.Image.texture.width);
            Assert.Equal(4, singer.Image.texture.height);
        }

        [Fact]
        public void ReadsTheOldLayout()
        {
            Singer singer = Singer.ReadSRDX(Path.Combine(Voicebank.Write(old: true), "voice.srdx"));
            AssertHeader(singer);
            singer.ReadImage();
            Assert.Equal(5, singer.Image.texture.width);
            Assert.Equal(3, singer.Image.texture.pixels[0].b);
        }

        [Fact]
        public void ErrorPaths()
        {
            string folder = Voicebank.Write();
            string path = Path.Combine(folder, "voice.srdx");
            byte[] data = File.ReadAllBytes(path);
            // A changed first byte makes ReadSRDX return null.
            data[0] = (byte)'X';
            File.WriteAllBytes(Path.Combine(folder, "wrong.srdx"), data);
            Assert.Null(Singer.ReadSRDX(Path.Combine(folder, "wrong.srdx")));

            // A voicebank written with lsd set to false also reads as null.
            Assert.Null(Singer.ReadSRDX(Path.Combine(Voicebank.Write(lsd: false), "voice.srdx")));

            Singer singer = Singer.ReadSRDX(path);
            // When the file is deleted after ReadSRDX, ReadImage falls back to the default
            // singer's image.
            File.Delete(path);
            singer.ReadImage();
            Assert.Same(Singer.DefaultSinger.Image, singer.Image);
        }

        [Fact]
        public void LooksUpSymbolsAndVoiceData()
        {
            Singer singer = Singer.ReadSRDX(Path.Combine(Voicebank.Write(), "voice.srdx"));
            Assert.Equal("ka", singer.GetSymbols("ka"));
            Assert.Equal("zu", singer.GetSymbols("zu"));

            // A4 resolves to the low sample, and asking by sample name gives an equal index. An
            // unknown sample or symbol gives the blank index.
            SymbolIndex index = singer.GetSymbolIndex(Pitch.A4, " la");
            Assert.Equal("low", index.sample);
            Assert.True(index == singer.GetSymbolIndex("low", " la"));
            Assert.Same(SymbolIndex.BlankSymbolIndex, singer.GetSymbolIndex("none", " la"));
            Assert.Same(SymbolIndex.BlankSymbolIndex, singer.GetSymbolIndex(Pitch.A4, "missing"));
            // On C5, the voice data for la has no glottal gains.
            Assert.Empty(singer.GetVSDX(singer.GetSymbolIndex(Pitch.C5, " la")).glottalGains);

            VSDX vsdx = singer.GetVSDX(singer.GetSymbolIndex("low", "la ka"));
            Assert.Equal(new float[] { 0, 1, 2, 3 }, vsdx.glottalGains);
            Assert.Equal(103f, vsdx.tones[3]);
            Assert.Equal(1f, vsdx.glottalEnvelopes[3][512]);
            Assert.Equal(2f, vsdx.lastGlottalEnvelopes[3][0]);
            Assert.Equal(new[] { 0.25f, 0.75f }, vsdx.harmonicEnvelope);
            Assert.Equal(0.5f, vsdx.gain);

            // The default and blank indexes map to the shared default and blank voice data. The
            // preset singer turns la into #~ and answers lookups with the default index.
            Assert.Same(VSDX.DefaultVSDX, singer.GetVSDX(SymbolIndex.DefaultSymbolIndex));
            Assert.Same(VSDX.BlankVSDX, singer.GetVSDX(SymbolIndex.BlankSymbolIndex));
            Assert.Equal("#~", Singer.DefaultSinger.GetSymbols("la"));
            Assert.Same(SymbolIndex.DefaultSymbolIndex, Singer.DefaultSinger.GetSymbolIndex("low", " la"));
        }
    }
}
