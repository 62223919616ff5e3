/*
 * Contract for file playback with seeking, duration and position queries, and a completion event.
 */
using System;

namespace VKApp
{
    public interface IMediaPlayer
    {
        event EventHandler Completion;

        void StartPlayer(string FilePath);

        void StopPlayer();

        int GetDuration();

        int GetCursorLocation();

        void SeekTo(int position);
    }
}
