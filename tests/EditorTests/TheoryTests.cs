/*
 * Checks Theory's pitch helpers: name and index lookups, the frequency tables and the mapping from
 * a frequency back to a pitch. xUnit builds a new instance for each test, so the constructor
 * rebuilds the tables every time.
 */
using VocalSharp;
using Xunit;

// The program keeps its state in statics (the engine's input and clock, the edited track), so
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EditorTests
{
    public class TheoryTests
    {
        public TheoryTests()
        {
            Theory.InitFrequencyTables();
        }

        [Fact]
        public void NamesAndIndicesOfNaturalAndBlackKeys()
        {
            Assert.Equal(Pitch.A4, Theory.GetPitch("A4"));
            Assert.Equal(57, Theory.GetPitchIndex("A4"));
            Assert.Equal(Pitch.Db4, Theory.GetPitch("C#4"));
            Assert.Equal(Pitch.Db4, Theory.GetPitch("Db4"));
            Assert.Equal("C#4", Theory.Flat2Sharp(Pitch.Db4));
            Assert.Equal("A4", Theory.PitchString(Pitch.A4));
            // A name outside the note letters, such as H, gives 128.
            Assert.Equal(128, Theory.GetPitchIndex("H4"));
        }

        [Fact]
        public void FrequencyTables()
        {
            Assert.Equal(440f, Theory.GetFrequency(Pitch.A4), 2);
            Assert.Equal(880f, Theory.GetFrequency(Pitch.A5), 2);
            // The short overload takes hundredths of a semitone, so 5700 is index 57, A4, and 4500
            // is twelve semitones lower at 220.
            Assert.Equal(440f, Theory.GetFrequency((short)5700), 2);
            Assert.Equal(220f, Theory.GetFrequency((short)4500), 2);
            Assert.Equal(440f, Theory.GetFrequency((short)12800));
        }

        [Fact]
        public void PitchOfAFrequency()
        {
            // 880 Hz is A5, one octave above index 57, so it maps to 69, or 6900 in hundredths.
            Assert.Equal(69f, Theory.GetPitchIndex(880), 3);
            Assert.Equal(6900, Theory.GetPitchPercent(880));
        }
    }
}
