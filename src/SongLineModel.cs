using System.Collections.Generic;
using NAudio.Midi;
using Xamarin.Forms;

namespace VKApp
{
    /// <summary>
    /// One lyric line of the player: its text, when it starts (InTime, in microseconds), its words
    /// and the part of it already sung (Words).
    /// </summary>
    public class SongLineModel : ViewModelBase
    {
        string _line;
        long _inTime;
        Color _highlightColor;
        double _fontSize;
        List<TextEvent> _wordList;
        string _words;

        public string Line
        {
            get { return _line; }
            set { Set(ref _line, value); }
        }

        public long InTime
        {
            get { return _inTime; }
            set { Set(ref _inTime, value); }
        }

        public Color HighlightColor
        {
            get { return _highlightColor; }
            set { Set(ref _highlightColor, value); }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set { Set(ref _fontSize, value); }
        }

        public List<TextEvent> WordList
        {
            get { return _wordList; }
            set { Set(ref _wordList, value); }
        }

        public string Words
        {
            get { return _words; }
            set { Set(ref _words, value); }
        }
    }
}
