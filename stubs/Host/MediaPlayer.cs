// A stand-in for the phone's media player: it plays no sound, only keeps the song's clock, and
// works out the song's length from the MIDI file.
extern alias NAudioMidi;

using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using NAudioMidi::NAudio.Midi;

namespace VKApp.Host
{
    public class MediaPlayer : IMediaPlayer
    {
        readonly object locker = new object();
        readonly Stopwatch clock = new Stopwatch();
        int start;
        int duration;
        bool completed;
        Timer timer;

        public event EventHandler Completion;

        public void StartPlayer(string FilePath)
        {
            lock (locker)
            {
                duration = Length(FilePath);
                start = 0;
                completed = false;
                clock.Restart();
                timer = new Timer(state => { if (GetCursorLocation() >= duration) StopPlayer(); }, null, 50, 50);
            }
        }

        /// <summary>
        /// Ends playback, as the song's end does: Completion is raised once.
        /// </summary>
        public void StopPlayer()
        {
            lock (locker)
            {
                if (completed)
                {
                    return;
                }
                completed = true;
                clock.Stop();
                timer?.Dispose();
            }
            Completion?.Invoke(this, EventArgs.Empty);
        }

        public int GetDuration()
        {
            return duration;
        }

        public int GetCursorLocation()
        {
            return Math.Min(duration, start + (int)clock.ElapsedMilliseconds);
        }

        public void SeekTo(int position)
        {
            start = position - (int)clock.ElapsedMilliseconds;
        }

        /// <summary>
        /// The time of the file's last event in milliseconds, through its tempo changes.
        /// </summary>
        static int Length(string path)
        {
            var file = new MidiFile(path, false);
            var events = Enumerable.Range(0, file.Tracks).SelectMany(track => file.Events[track]).ToList();
            long end = events.Max(e => e.AbsoluteTime);
            double micros = 0;
            long tick = 0;
            int tempo = 500000;
            foreach (var change in events.OfType<TempoEvent>().Where(e => e.AbsoluteTime < end).OrderBy(e => e.AbsoluteTime))
            {
                micros += (double)(change.AbsoluteTime - tick) * tempo / file.DeltaTicksPerQuarterNote;
                tick = change.AbsoluteTime;
                tempo = change.MicrosecondsPerQuarterNote;
            }
            micros += (double)(end - tick) * tempo / file.DeltaTicksPerQuarterNote;
            return (int)(micros / 1000);
        }
    }
}
