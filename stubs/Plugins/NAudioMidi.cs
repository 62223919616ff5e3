// Stand-in for NAudio.Midi's MidiFile, TextEvent and TempoEvent with the InTime that src/ sets and
// reads, which the served NAudio.Midi 2.2.1 lacks. The reading of the file is handed on to it.
extern alias NAudioMidi;

using System.Collections.Generic;
using System.IO;
using Real = NAudioMidi::NAudio.Midi;

namespace NAudio.Midi
{
    public enum MetaEventType
    {
        TextEvent = Real.MetaEventType.TextEvent,
        Marker = Real.MetaEventType.Marker
    }

    public class TextEvent
    {
        public string Text { get; set; }
        public MetaEventType MetaEventType { get; set; }
        public long AbsoluteTime { get; set; }
        public long InTime { get; set; }
    }

    public class TempoEvent
    {
        public long AbsoluteTime { get; set; }
        public int MicrosecondsPerQuarterNote { get; set; }
        public long InTime { get; set; }
    }

    /// <summary>
    /// The file's tracks, each a list of its text and marker events (TextEvent) and its tempo
    /// changes (TempoEvent), in the order of the file.
    /// </summary>
    public class MidiFile
    {
        public int DeltaTicksPerQuarterNote { get; }
        public List<List<object>> Events { get; } = new List<List<object>>();

        public MidiFile(Stream inputStream, bool strictChecking)
        {
            var file = new Real.MidiFile(inputStream, strictChecking);
            DeltaTicksPerQuarterNote = file.DeltaTicksPerQuarterNote;
            for (int track = 0; track < file.Tracks; track++)
            {
                var events = new List<object>();
                foreach (var midiEvent in file.Events[track])
                {
                    var text = midiEvent as Real.TextEvent;
                    var tempo = midiEvent as Real.TempoEvent;
                    if (text != null && (text.MetaEventType == Real.MetaEventType.TextEvent || text.MetaEventType == Real.MetaEventType.Marker))
                    {
                        events.Add(new TextEvent { Text = text.Text, MetaEventType = (MetaEventType)text.MetaEventType, AbsoluteTime = text.AbsoluteTime });
                    }
                    else if (tempo != null)
                    {
                        events.Add(new TempoEvent { AbsoluteTime = tempo.AbsoluteTime, MicrosecondsPerQuarterNote = tempo.MicrosecondsPerQuarterNote });
                    }
                }
                Events.Add(events);
            }
        }
    }
}
