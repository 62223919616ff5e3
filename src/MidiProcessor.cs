/*
 * Turns a parsed MIDI file into timed lyric syllables and display lines. The constructor collects
 * lyric events and tempo events, then converts each lyric's tick position into an
 * elapsed-microsecond InTime by walking the tempo changes and carrying the running time across
 * segments. GetLines then groups those timed syllables into lines, using a slash or backslash as
 * the line-start mark and a carriage return or newline as the line-end mark. Each line keeps the
 * InTime of its first syllable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NAudio.Midi;

namespace VKApp
{
    public class MidiProcessor
    {
        /// <summary>
        /// Lyric events from GetLyrics; the constructor fills in their InTime, which GetLines and
        /// the player rely on.
        /// </summary>
        public List<TextEvent> Words { get; set; }
        /// <summary>
        /// Tempo events in the order GetTempos found them; with more than one, each gets InTime set
        /// to the microsecond time of its change.
        /// </summary>
        public List<TempoEvent> Tempos { get; set; }

        public MidiProcessor(MidiFile midiFile)
        {
            // Ticks per quarter note from the file header; every tick-to-time conversion divides
            // by it.
            int ticksPerQuarter = midiFile.DeltaTicksPerQuarterNote;
            Words = GetLyrics(midiFile);
            Tempos = GetTempos(midiFile);

            // With several tempos the song is split into segments at each change, and each segment
            // converts ticks with the tempo in force before that change.
            if (Tempos.Count > 1)
            {
                long prevTimeInTempoChange = 0;
                long prevTimeInMicroseconds = 0;
                // 500000 microseconds per quarter note is the MIDI default (120 beats per minute),
                // used for ticks before the first tempo event.
                long prevTempoValue = 500000;   // default in NAudio

                // Runs one extra pass (i == Count) with tempo left null so that words after the
                // last tempo change are still timed; the segment arithmetic takes the list in
                // ascending tick order.
                for (int i = 0; i <= Tempos.Count; i++)
                {
                    TempoEvent tempo = null;
                    long timeInMicroSeconds = 0;

                    if (i < Tempos.Count)
                    {
                        tempo = Tempos[i];
                        // Example with 480 ticks per quarter: a change at tick 960 under the
                        // default tempo lands at 960 * 500000 / 480 = 1,000,000 microseconds.
                        timeInMicroSeconds = prevTimeInMicroseconds + ((tempo.AbsoluteTime - prevTimeInTempoChange) * prevTempoValue / ticksPerQuarter);
                        tempo.InTime = timeInMicroSeconds;
                    }
                    
                    foreach (TextEvent word in Words)
                    {
                        // A word belongs to the current segment when its tick is at or after the
                        // segment start and, except in the final pass, before the next change;
                        // continuing the example, a word at tick 1200 after a change to 600000
                        // gets 1,000,000 + 240 * 600000 / 480 = 1,300,000.
                        if (word.AbsoluteTime >= prevTimeInTempoChange)
                        {
                            if (tempo == null || word.AbsoluteTime < tempo.AbsoluteTime)
                            {
                                word.InTime = prevTimeInMicroseconds + 
                                    ((word.AbsoluteTime - prevTimeInTempoChange) * prevTempoValue / ticksPerQuarter);
                            }
                        }
                    }

                    // The change just handled becomes the next segment's start; updating after the
                    // word loop keeps earlier words on the old tempo.
                    if (tempo != null)
                    {
                        prevTimeInMicroseconds = timeInMicroSeconds;
                        prevTimeInTempoChange = tempo.AbsoluteTime;
                        prevTempoValue = tempo.MicrosecondsPerQuarterNote;
                    }
                    
                }

            }
            else
            {
                // With one tempo or none, a single rate applies from tick 0; a lone tempo event is
                // applied to every word even if it comes after some of them, and its own InTime is
                // not set.
                int tempoValue = 500000;   // default in NAudio

                if (Tempos.Count == 1)
                {
                    tempoValue = Tempos[0].MicrosecondsPerQuarterNote;
                }

                foreach (TextEvent word in Words)
                {
                    // Integer division truncates to whole microseconds.
                    word.InTime = word.AbsoluteTime * tempoValue / ticksPerQuarter;
                }
            }
        }
        

        /// <summary>
        /// Builds new TextEvents instead of changing the input; for example "/Hel", "lo", "
        /// world\r" becomes one line "Hello world" with the InTime of "/Hel".
        /// </summary>
        public static List<TextEvent> GetLines(List<TextEvent> textEvents)
        {
            List<TextEvent> ret = new List<TextEvent>();
            TextEvent line = null;
            Boolean isLineEnd = false;

            foreach(TextEvent te in textEvents)
            {
                Boolean isLineStart= StringIsLineStart(te.Text);
                isLineEnd = StringIsLineEnd(te.Text);

                // A line opens at a start mark or whenever none is open, so text after a line end
                // starts a fresh line even without a slash.
                if (isLineStart || line == null)
                {
                    // An event that is only an end mark, such as a bare "\r", is dropped instead
                    // of making an empty line; an event that both starts and ends a line becomes a
                    // complete one-event line.
                    if (!isLineEnd || CleanLyricsString(te.Text).Length > 0)
                    {
                        line = new TextEvent();
                        line.Text = CleanLyricsString(te.Text);
                        line.InTime = te.InTime;
                        ret.Add(line);
                        if (isLineEnd)
                        {
                            line = null;
                        }
                    }
                }
                else
                {
                    // No separator is added, so spacing comes only from the event text.
                    line.Text += CleanLyricsString(te.Text);

                    if(isLineEnd)
                    {
                        line = null;
                    }
                }
            }

            return ret;
        }

        public static Boolean StringIsLineStart(String text)
        {
            return ((text.Contains("/") || text.Contains("\\")));
        }

        public static Boolean StringIsLineEnd(String text)
        {
            return ((text.Contains("\r")) || (text.Contains("\n")));
        }

        /// <summary>
        /// Removes all four mark characters; spaces and other text stay.
        /// </summary>
        public static String CleanLyricsString(String text)
        {
            return text.Replace("/", "").Replace("\\", "").Replace("\r", "").Replace("\n", "");
        }

        /// <summary>
        /// Gathers marker and plain text meta events from all tracks into separate lists, returning
        /// the markers if there are any and the text events otherwise.
        /// </summary>
        public static List<TextEvent> GetLyrics(MidiFile midiFile)
        {
            List<TextEvent> result = new List<TextEvent>();
            List<TextEvent> markers = new List<TextEvent>();

            foreach (var track in midiFile.Events) // Track collection
            {
                foreach (var midiEvent in track) // MidiEvent collection
                {
                    if (midiEvent is TextEvent te)
                    {
                        if (te.MetaEventType == MetaEventType.Marker ||
                            te.MetaEventType == MetaEventType.TextEvent)
                        {
                            if (te.MetaEventType == MetaEventType.Marker)
                            {
                                // An event is kept only if its tick is not before the last kept
                                // one and no kept event has the same tick and text, so the list
                                // stays in tick order, repeats across tracks are dropped, and an
                                // earlier-ticked event from a later track is discarded.
                                if ((markers.Count == 0 || te.AbsoluteTime >= markers.LastOrDefault().AbsoluteTime) &&
                                    (markers.Find(x => x.AbsoluteTime == te.AbsoluteTime && x.Text == te.Text)) == null)
                                {
                                    markers.Add(te);
                                }
                            }
                            else
                            {
                                // Text events starting with "@" are skipped entirely.
                                if (!te.Text.StartsWith("@"))
                                {
                                    if (result.Count == 0 || te.AbsoluteTime >= result.LastOrDefault().AbsoluteTime)
                                    {
                                        if ((result.Find(x => x.AbsoluteTime == te.AbsoluteTime && x.Text == te.Text)) == null)
                                        {
                                            result.Add(te);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return (markers.Count <= 0) ? (result) : markers;
        }

        /// <summary>
        /// Collects every tempo event from all tracks in track order, without sorting or removing
        /// repeats.
        /// </summary>
        public static List<TempoEvent> GetTempos(MidiFile midiFile)
        {
            List<TempoEvent> result = new List<TempoEvent>();

            foreach (var track in midiFile.Events) // Track collection
            {
                foreach (var midiEvent in track) // MidiEvent collection
                {
                    if (midiEvent is TempoEvent te)
                    {
                        result.Add(te);
                    }
                }
            }

            return result;
        }
    }
}
