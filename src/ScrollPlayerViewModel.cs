/*
 * Adds to PlayerViewModel what the scroll player binds to: a background colour and image saved to
 * Settings, a favourite toggle saved to the database, the play clock and a lyrics offset. Once a
 * song loads, it plays and polls the media player every 100 ms through UpdateLyrics. Each tick
 * refreshes the clock, each line's sung words and the current line. Polling continues until
 * PlayFinished or anything else clears isTimerEnabled.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace VKApp
{
    public class ScrollPlayerViewModel : PlayerViewModel
    {
        /// <summary>
        /// Read from Settings, so a new player opens with the last background chosen.
        /// </summary>
        private Color _bgColor = Settings.BGColor;
        private string _bgImage = Settings.BGImage;
        private int _currentPosition;
        private int _duration;
        private double _lyricsOffset;

        private Command<string> _changeBGCommand;
        private Command _setFavCommand;

        #region Property Bindings
        public Color BGColor
        {
            get { return _bgColor; }
            set
            {
                // Set raises the change even for an equal value, and Settings is written on every
                // set.
                Set(ref _bgColor, value);
                Settings.BGColor = value;
            }
        }

        public string BGImage
        {
            get { return _bgImage; }
            set
            {
                Set(ref _bgImage, value);
                Settings.BGImage = value;
            }
        }

        public string FavSource
        {
            // Computed from Song, so anything that flips IsFavorite must raise FavSource itself,
            // as ExecuteSetFavCommand and OnSongLoaded do.
            get { return Song != null && Song.IsFavorite ? "ic_action_favorite.png" : "ic_action_favorite_gray.png"; }
        }

        /// <summary>
        /// Milliseconds played.
        /// </summary>
        public int CurrentPosition
        {
            get { return _currentPosition; }
            set { Set(ref _currentPosition, value); }
        }

        /// <summary>
        /// The song's length in milliseconds.
        /// </summary>
        public int Duration
        {
            get { return _duration; }
            set { Set(ref _duration, value); }
        }

        /// <summary>
        /// Seconds by which the lyrics run ahead of the song (behind it when negative).
        /// </summary>
        public double LyricsOffset
        {
            get { return _lyricsOffset; }
            set { Set(ref _lyricsOffset, value); }
        }

        public string SongPlayerBanner
        {
            get { return AdConstants.SongPlayerBanner; }
        }
        #endregion

        #region Command Bindings
        public ICommand ChangeBGCommand
        {
            get { return _changeBGCommand; }
        }

        /// <summary>
        /// "Color" shows the plain background colour and no image; anything else is an image name.
        /// </summary>
        public void ExecuteChangeBGCommand(string image)
        {
            // An empty image leaves the root grid's BGColor visible behind the layout.
            BGImage = image == "Color" ? string.Empty : image;
        }

        public ICommand SetFavCommand
        {
            get { return _setFavCommand; }
        }

        public async void ExecuteSetFavCommand()
        {
            if (Song == null)
            {
                return;
            }
            // The icon flips and notifies at once; the database save follows asynchronously.
            Song.IsFavorite = !Song.IsFavorite;
            OnPropertyChanged(nameof(FavSource));
            await App.Database.SaveSongAsync(Song);
        }
        #endregion

        public ScrollPlayerViewModel(INavigation navigation) : base(navigation)
        {
            _changeBGCommand = new Command<string>(ExecuteChangeBGCommand);
            _setFavCommand = new Command(ExecuteSetFavCommand);
        }

        protected override void OnSongLoaded()
        {
            OnPropertyChanged(nameof(FavSource));
            PlaySong();
        }

        public override void PlaySong()
        {
            base.PlaySong();
            // The flag is set before the timer starts, because a tick that finds it false ends the
            // timer.
            isTimerEnabled = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(100), UpdateLyrics);
        }

        protected override void PlayFinished()
        {
            isTimerEnabled = false;
            // Lets the page's OnDisappearing skip a second stop after the song has ended.
            isStopped = true;
        }

        /// <summary>
        /// Lights each line's words sung by now, the lyrics offset added, and follows the current
        /// line: the last that has started.
        /// </summary>
        bool UpdateLyrics()
        {
            if (!isTimerEnabled)
            {
                return false;
            }
            CurrentPosition = MediaPlayer.GetCursorLocation();
            Duration = MediaPlayer.GetDuration();
            // Milliseconds plus the offset are turned into microseconds to match InTime. For
            // example, 12000 ms with an offset of 1.5 gives 13,500,000, and an offset of -2 gives
            // 10,000,000. The long cast keeps the product from overflowing int on long songs.
            long time = (CurrentPosition + (long)(1000 * LyricsOffset)) * 1000;
            // Stays -1 when no line has started, for example before the first lyric.
            int currentLine = -1;
            for (int i = 0; i < SongLines.Count; i++)
            {
                var songLine = SongLines[i];
                // Rebuilt from scratch on every tick, so moving the offset backwards un-lights
                // words again.
                songLine.Words = string.Concat(songLine.WordList.Where(word => word.InTime <= time).Select(word => MidiProcessor.CleanLyricsString(word.Text)));
                // Every line is checked, so the highest index whose InTime has passed wins.
                if (songLine.InTime <= time)
                {
                    currentLine = i;
                }
            }
            // Raised only when the line changes, so the page scrolls once per new line rather than
            // every 100 ms.
            if (currentLine != CurSelectedLine)
            {
                CurSelectedLine = currentLine;
                OnPropertyChanged(nameof(CurSelectedLine));
            }
            // Returning false makes Device.StartTimer stop repeating.
            return isTimerEnabled;
        }
    }
}
