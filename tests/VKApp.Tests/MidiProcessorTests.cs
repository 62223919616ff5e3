/*
 * Checks how MidiProcessor turns a karaoke MIDI file into timed words, tempos and lines. Each fact
 * builds a file in memory with the NAudio.Midi package, named Real through the NAudioMidi alias
 * because the app's own NAudio.Midi types share that namespace. Process then reads the file
 * through the app's MidiFile into a MidiProcessor. Times are in microseconds: 480 ticks make a
 * quarter note, and each quarter lasts as long as the tempo in force says.
 */
extern alias NAudioMidi;

using System.IO;
using System.Linq;
using Real = NAudioMidi::NAudio.Midi;
using Xunit;

namespace VKApp.Tests
{
    public class MidiProcessorTests
    {
        /// <summary>
        /// Writes a type 1 file of 480 ticks a quarter note: its tempo changes (tick, microseconds a
        /// quarter note) in the first track, each further track's texts (tick, text, marker or
        /// not) after it, and reads it back as the app does.
        /// </summary>
        internal static MemoryStream Write(int[][] tempos, params (long Tick, string Text, bool Marker)[][] tracks)
        {
            var events = new Real.MidiEventCollection(1, 480);
            // TempoEvent takes the tempo first and the tick second, so { 960, 1000000 } means one
            // second a quarter from tick 960; an empty tempos array leaves this track empty.
            events.AddTrack(tempos.Select(t => (Real.MidiEvent)new Real.TempoEvent(t[1], t[0])).ToList());
            foreach (var texts in tracks)
            {
                events.AddTrack(texts.Select(t => (Real.MidiEvent)new Real.TextEvent(t.Text, t.Marker ? Real.MetaEventType.Marker : Real.MetaEventType.TextEvent, t.Tick)).ToList());
            }
            foreach (var track in Enumerable.Range(0, events.Tracks))
            {
                // A MIDI track ends with an end-of-track event, placed here at the track's last
                // tick, or at 0 for a track with no events.
                long end = events[track].Select(e => e.AbsoluteTime).DefaultIfEmpty(0).Max();
                events[track].Add(new Real.MetaEvent(Real.MetaEventType.EndTrack, 0, end));
            }
            // Export writes only to a path, so the bytes go through a temporary file that is read
            // into a stream at position 0 and then deleted.
            var path = Path.GetTempFileName();
            Real.MidiFile.Export(path, events);
            var stream = new MemoryStream(File.ReadAllBytes(path));
            File.Delete(path);
            return stream;
        }

        static MidiProcessor Process(int[][] tempos, params (long, string, bool)[][] tracks)
        {
            return new MidiProcessor(new NAudio.Midi.MidiFile(Write(tempos, tracks), false));
        }

        [Fact]
        public void WordTimesWithOneTempo()
        {
            var midi = Process(new[] { new[] { 0, 600000 } }, new[] { (0L, "/One ", false), (480L, "two ", false), (1200L, "three", false) });

            // 480 ticks is one quarter at 0.6 s, giving 600000, and 1200 ticks is 2.5 quarters,
            // giving 1500000.
            Assert.Equal(new long[] { 0, 600000, 1500000 }, midi.Words.Select(w => w.InTime));
        }

        [Fact]
        public void WordTimesWithNoTempoTakeHalfASecondAQuarter()
        {
            var midi = Process(new int[0][], new[] { (960L, "/One", false) });

            Assert.Equal(1000000, midi.Words.Single().InTime);
        }

        [Fact]
        public void WordTimesAcrossTempoChanges()
        {
            var midi = Process(new[] { new[] { 0, 500000 }, new[] { 960, 1000000 }, new[] { 1920, 250000 } },
                new[] { (480L, "/a", false), (960L, "b", false), (1440L, "c", false), (2400L, "d", false) });

            // Up to tick 960 a quarter lasts 0.5 s, so tick 480 is 500000 and tick 960 is 1000000;
            // tick 1440 adds a 1 s quarter for 2000000, tick 1920 reaches 3000000, and tick 2400
            // adds a 0.25 s quarter for 3250000.
            Assert.Equal(new long[] { 500000, 1000000, 2000000, 3250000 }, midi.Words.Select(w => w.InTime));
            Assert.Equal(new long[] { 0, 1000000, 3000000 }, midi.Tempos.Select(t => t.InTime));

            // With no tempo at tick 0, the half-second default holds until the first change, so
            // the change at 960 still falls at 1000000.
            midi = Process(new[] { new[] { 960, 1000000 }, new[] { 1920, 250000 } }, new[] { (480L, "/a", false), (1440L, "c", false) });
            Assert.Equal(new long[] { 500000, 2000000 }, midi.Words.Select(w => w.InTime));
            Assert.Equal(new long[] { 1000000, 3000000 }, midi.Tempos.Select(t => t.InTime));
        }

        [Fact]
        public void LyricsTakeMarkersOverTextEvents()
        {
            var midi = Process(new int[0][], new[] { (0L, "/text", false), (480L, "/marker", true), (960L, "words", true) });

            Assert.Equal(new[] { "/marker", "words" }, midi.Words.Select(w => w.Text));
        }

        [Fact]
        public void LyricsDropHeaderTextsAndRepeats()
        {
            var midi = Process(new int[0][],
                new[] { (0L, "@KMIDI KARAOKE FILE", false), (0L, "@TTitle", false), (480L, "/Hel", false), (720L, "lo", false) },
                new[] { (480L, "/Hel", false), (600L, "late", false), (960L, "world", false) });

            Assert.Equal(new[] { "/Hel", "lo", "world" }, midi.Words.Select(w => w.Text));
        }

        [Fact]
        public void LinesStartAtSlashesAndEndAtLineBreaks()
        {
            var midi = Process(new int[0][], new[] {
                (0L, "\\First ", false), (480L, "line", false), (960L, "/Second ", false), (1440L, "line\r", false),
                (1920L, "loose ", false), (2400L, "words", false), (2880L, "/\n", false), (3360L, "/Last", false) });

            var lines = MidiProcessor.GetLines(midi.Words);

            Assert.Equal(new[] { "First line", "Second line", "loose words", "Last" }, lines.Select(l => l.Text));
            // The last line starts at 3360 ticks, seven quarters at 500000, so 3500000; the lone
            // slash and line break at 2880 make no line.
            Assert.Equal(new long[] { 0, 1000000, 2000000, 3500000 }, lines.Select(l => l.InTime));
        }
    }
}
