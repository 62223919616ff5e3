/*
 * Builds the layout, hides the navigation bar and binds the page to a new ScrollPlayerViewModel,
 * then starts loading the song without awaiting it. The page listens to the view model's
 * CurSelectedLine and scrolls that lyric line to the list's centre. It also switches settings
 * panels from toolbar taps and from a "TappedOutsideSettings" message, which hides them all. On
 * disappearing, it drops the subscription and stops playback if it is still running.
 */
using System;
using Xamarin.Forms;

namespace VKApp
{
    public partial class ScrollPlayerPage : ContentPage
    {
        private BoxView StatusBarPlaceHolder;
        private StackLayout stkInlineTimer;
        private StackLayout stkBottomTimer;
        private NoScrollListView lvLines;
        private StackLayout stkTiming;
        private Slider sldTiming;
        private StackLayout stkFontColor;
        private Slider sldHue;
        private StackLayout stkBGImage;
        private StackLayout stkFontSize;
        private Slider sldFontSize;

        private ScrollPlayerViewModel viewModel;

        public ScrollPlayerPage(Song song)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            viewModel = new ScrollPlayerViewModel(Navigation);
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            BindingContext = viewModel;
            // Subscribed per page instance and removed in OnDisappearing; any sender's message
            // closes every panel.
            MessagingCenter.Subscribe<object>(this, "TappedOutsideSettings", sender => ShowSettings(null));
            // Not awaited, so the constructor returns while the song may still be loading.
            _ = viewModel.LoadSong(song);
        }

        /// <summary>
        /// Leaving the page with back stops the song; Stop and the song's end have stopped it
        /// already.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<object>(this, "TappedOutsideSettings");
            if (!viewModel.isStopped)
            {
                viewModel.StopCommand.Execute(null);
            }
        }

        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A value of -1 means no line has started yet, so nothing scrolls.
            if (e.PropertyName == nameof(viewModel.CurSelectedLine) && viewModel.CurSelectedLine >= 0)
            {
                var line = viewModel.SongLines[viewModel.CurSelectedLine];
                // Posted to the main thread, because PropertyChanged is raised on whichever thread
                // set the property.
                Device.BeginInvokeOnMainThread(() => lvLines.ScrollTo(line, ScrollToPosition.Center, true));
            }
        }

        /// <summary>
        /// The settings panels share one cell: the panel shown hides the others, and showing it
        /// again hides it. Null hides them all.
        /// </summary>
        void ShowSettings(StackLayout panel)
        {
            foreach (var stack in new[] { stkBGImage, stkFontColor, stkFontSize, stkTiming })
            {
                // If timing is open and font colour is tapped, timing becomes false and font
                // colour true; a second tap on font colour makes it false.
                stack.IsVisible = stack == panel && !stack.IsVisible;
            }
        }

        void Background_Tapped(object sender, EventArgs e)
        {
            ShowSettings(stkBGImage);
        }

        void FontColor_Tapped(object sender, EventArgs e)
        {
            ShowSettings(stkFontColor);
        }

        void Font_Tapped(object sender, EventArgs e)
        {
            ShowSettings(stkFontSize);
        }

        void Time_Tapped(object sender, EventArgs e)
        {
            ShowSettings(stkTiming);
        }
    }
}
