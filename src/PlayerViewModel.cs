/*
 * View models for the song player page. PageModel holds the navigation object and two flags,
 * calling the OnShowDebugChanged hook whenever ShowDebug is assigned. PlayerViewModel reads a song
 * file through FileService, parses it with MidiProcessor, and builds one SongLineModel per lyric
 * line carrying that line's timed words, font size and highlight color. Play and stop commands
 * forward to the platform IMediaPlayer, and when playback completes the PlayFinished hook runs and
 * the page is popped. Font size and hue start from Settings, are written back on change, and are
 * pushed into every loaded line.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using NAudio.Midi;
using PCLStorage;
using System.Windows.Input;
using Xamarin.Forms;

namespace VKApp
{
    public class PageModel : ViewModelBase
    {
        readonly INavigation _navigation;

        public INavigation Navigation => _navigation;

        bool _isBusy;

        public bool IsBusy
        { 
            get
            {
                return _isBusy;
            }

            set
            {
                Set(ref _isBusy, value);
            }
        }

        bool _showDebug;

        public bool ShowDebug
        {
            get
            {
                return _showDebug;
            }

            set
            {
                Set(ref _showDebug, value);
                // Runs after the stored value is set, on every assignment, so overrides see the
                // new value.
                OnShowDebugChanged();
            }
        }

        public PageModel(INavigation navigation)
        {
            _navigation = navigation;   
        }

        public virtual void OnShowDebugChanged()
        {
        }
    }

    public class PlayerViewModel : PageModel
    {
        #region Fields and commands

        readonly FileService _fileService;
        readonly IMediaPlayer _mediaPlayer;

        // Commands
        private Command _playCommand;
        public Command _stopCommand;

        // Entities
        List<TempoEvent> _tempos;
        List<TextEvent> _words;
        List<TextEvent> _lines;
        string _lyrics;
        public string[] _lyricsLine;
        ObservableCollection<SongLineModel> _songLines;

        public bool isTimerEnabled = false;
        public bool isStopped = false;
        public int CurLyricsSection = 0;
        public int CurSelectedLine = -1;

        Song mySong;

        string mySongPath;

        // Font properties
        double _fontSize = Settings.FontSize;
        double _fontHue = Settings.Hue;
        /// <summary>
        /// Hue is kept on a 0 to 100 scale and divided by 100 for FromHsla, which takes 0 to 1; the
        /// Settings default of 10 gives 0.1, with full saturation, half lightness and full opacity.
        /// </summary>
        public Color FontColor => Color.FromHsla(_fontHue / 100, 1, 0.5, 1);
        #endregion

        #region Entities Properties

        public IMediaPlayer MediaPlayer => _mediaPlayer;

        public ICommand PlayCommand => _playCommand;
        public void ExecutePlayCommand() => PlaySong();
        /// <summary>
        /// Always true, so the play command is never disabled; the same holds for stop.
        /// </summary>
        public bool CanExecutePlayCommand() => true;

        public ICommand StopCommand => _stopCommand;
        public void ExecuteStopCommand() => StopSong();
        public bool CanExecuteStopCommand() => true;

        public List<TempoEvent> Tempos 
        {
            get
            {
                return _tempos;
            }
            set
            {
                Set(ref _tempos, value);
            }
        }
        public List<TextEvent> Words
        {
            get
            {
                return _words;
            }
            set
            {
                Set(ref _words, value);
            }
        }

        public List<TextEvent> Lines
        {
            get
            {
                return _lines;
            }
            set
            {
                Set(ref _lines, value);
            }
        }

        public string Lyrics
        {
            get
            {
                return _lyrics;
            }
            set
            {
                Set(ref _lyrics, value);
            }
        }

        public string[] LyricsLines
        {
            get
            {
                return _lyricsLine;
            }
            set
            {
                Set(ref _lyricsLine, value);
            }
        }

        public ObservableCollection<SongLineModel> SongLines
        {
            get
            {
                return _songLines;
            }

            set
            {
                Set(ref _songLines, value);
            }
        }

        public Song Song => mySong;

        public double FontSize
        {
            get
            {
                return _fontSize;
            }

            set
            {
                Set(ref _fontSize, value);
                // Writes through to persisted settings and broadcasts "FontChanged" before
                // updating each loaded line, so lines already shown take the new size.
                Settings.FontSize = value;
                MessagingCenter.Send<Object>(this, "FontChanged");
                if (SongLines != null && SongLines.Count > 0)
                {
                    foreach (SongLineModel sl in SongLines)
                    {
                        sl.FontSize = _fontSize;
                    }
                }
            }
        }

        public double FontHue
        {
            get
            {
                return _fontHue;
            }

            set
            {
                Set(ref _fontHue, value);
                Settings.Hue = value;
                // FontColor is computed from the hue, so its change is announced by hand before
                // the lines take the new color.
                OnPropertyChanged("FontColor");
                if (SongLines != null && SongLines.Count > 0)
                {
                    foreach (SongLineModel sl in SongLines)
                    {
                        sl.HighlightColor = FontColor;
                    }
                }
            }
        }
        #endregion

        public PlayerViewModel(INavigation navigation) : base(navigation)
        {
            _fileService = new FileService();
            // The player comes from DependencyService, so a platform IMediaPlayer must be
            // registered; Completion is subscribed only here.
            _mediaPlayer = DependencyService.Get<IMediaPlayer>();
            _mediaPlayer.Completion += _mediaPlayer_Completion;

            _playCommand = new Command(ExecutePlayCommand, CanExecutePlayCommand);
            _stopCommand = new Command(ExecuteStopCommand, CanExecuteStopCommand);
        }

        private async void _mediaPlayer_Completion(object sender, EventArgs e)
        {
            // Unsubscribes first, so the handler runs at most once per view model; later
            // completions are not followed by navigation.
            _mediaPlayer.Completion -= _mediaPlayer_Completion;
            try
            {
                // Runs the subclass hook before leaving the page; any exception from it or from
                // PopAsync is discarded.
                PlayFinished();

                await Navigation.PopAsync();
            }
            catch(Exception)
            {
            }
        }

        #region Methods
        public virtual void PlaySong()
        {
            // Plays the path stored by LoadSong, which is set as soon as the file is read, even if
            // parsing later fails.
            MediaPlayer.StartPlayer(mySongPath);
        }

        protected virtual void PlayFinished()
        {
        }

        private void StopSong()
        {
            MediaPlayer.StopPlayer();
        }

        /// <summary>
        /// Reads and parses the song, then replaces Words, Tempos, Lines and SongLines; any failure
        /// shows one generic error and leaves properties assigned before it as they were.
        /// </summary>
        public async Task LoadSong(Song song)
        {
            try
            {
                var file = await _fileService.ReadFile(song);
                mySongPath = file.Path;
                mySong = song;
                var input = await file.OpenAsync(PCLStorage.FileAccess.Read);
                // Lyric timing is computed inside the MidiProcessor constructor, so Words already
                // carry InTime when copied below.
                var mf = new MidiProcessor(new MidiFile(input, false));
                input.Dispose();

                Words = mf.Words;
                Tempos = mf.Tempos;
                // Lines are built from Words, so each line's InTime equals the InTime of its first
                // word.
                Lines = MidiProcessor.GetLines(Words);
                SongLines = new ObservableCollection<SongLineModel>();

                for (int i = 0; i < Lines.Count; i++)
                {
                    TextEvent te = Lines[i];
                    var songLine = new SongLineModel();
                    songLine.Line = te.Text;
                    songLine.InTime = te.InTime;
                    songLine.HighlightColor = FontColor;
                    songLine.FontSize = FontSize;
                    songLine.WordList = new List<TextEvent>();
                    // Each line takes words timed from its own start up to, not including, the
                    // next line's start, and the last line takes every word from its start on;
                    // with lines at 0 and 2,000,000 microseconds, a word at 1,999,999 goes to the
                    // first and one at 2,000,000 to the second.
                    foreach (TextEvent word in Words)
                    {
                        if (word.InTime >= songLine.InTime)
                        {
                            if (i == Lines.Count - 1 || word.InTime < Lines[i + 1].InTime)
                            {
                                // A word with the same time and text as one already in this line
                                // is added once.
                                if ((songLine.WordList.Find(x => x.InTime == word.InTime && x.Text == word.Text)) == null)
                                {
                                    songLine.WordList.Add(word);
                                }
                            }
                        }
                    }
                    SongLines.Add(songLine);
                }

                // An empty lyric list still counts as loaded: the message is shown and
                // OnSongLoaded runs anyway.
                if (Words.Count == 0)
                {
                    LyricsNotFound();
                }
                OnSongLoaded();

            }
            catch (Exception ex)
            {
                ErrorLoadingFile();
            }
        }

        protected virtual void OnSongLoaded()
        {
        }

        private void LyricsNotFound()
        {
            // Both messages stay on screen for 2000 milliseconds.
            UserDialogs.Instance.ShowError("No lyrics found in this song.", 2000);
        }

        private void ErrorLoadingFile()
        {
            UserDialogs.Instance.ShowError("Error loading the song file.", 2000);
        }
        #endregion
    }
}
