/*
 * Backs a song search page. The constructor loads every song once into AllSongs, and Search
 * filters that list by the selected tab and the search text into SongList, which the page binds
 * to. Both tab changes and the search command rerun Search with the current SearchText. Picking a
 * song first requires the user agreement to be accepted. It then downloads the song under a
 * loading dialog, records the result on the song, and opens the player page or shows an error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using VKApp.Helpers;
using Xamarin.Forms;

namespace VKApp.ViewModels
{
    public class SearchViewModel : PageModel
    {
        private readonly SongService _service;
        private readonly FileService _fileService;

        private ObservableCollection<SongViewModel> _songList;
        private string _searchText;
        private bool _isLimitedResult;
        private bool _showList;
        private int _selectedTab;

        private Command<SongViewModel> _songSelectedCommand;
        private Command<int> _selectTabCommand;
        private Command _searchCommand;

        #region Property Bindings
        public string ListBanner
        {
            get { return AdConstants.ListBanner; }
        }

        /// <summary>
        /// Every song is wrapped once at construction. All tab filters and text searches read from
        /// this list, so flag changes on its items show up in later searches.
        /// </summary>
        public List<SongViewModel> AllSongs { get; set; }

        public ObservableCollection<SongViewModel> SongList
        {
            get { return _songList; }
            set { this.Set(ref _songList, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { this.Set(ref _searchText, value); }
        }

        public bool IsLimitedResult
        {
            get { return _isLimitedResult; }
            set { this.Set(ref _isLimitedResult, value); }
        }

        public bool ShowList
        {
            get { return _showList; }
            set { this.Set(ref _showList, value); }
        }

        public int SelectedTab
        {
            get { return _selectedTab; }
            set { this.Set(ref _selectedTab, value); }
        }
        #endregion

        #region Command Bindings
        public ICommand SongSelectedCommand
        {
            get { return _songSelectedCommand; }
        }

        public void ExecuteSongSelectedCommand(SongViewModel song)
        {
            SongSelected(song);
        }

        public bool CanExecuteSongSelectedCommand(SongViewModel song)
        {
            return true;
        }

        public ICommand SelectTabCommand
        {
            get { return _selectTabCommand; }

        }

        public void ExecuteSelectTabCommand(int tabIndex)
        {
            SelectedTab = tabIndex;
            Search();
        }

        public bool CanExecuteSelectTabCommand(int tabIndex)
        {
            return true;
        }

        public ICommand SearchCommand
        {
            get { return _searchCommand; }
        }

        /// <summary>
        /// On Android the search is queued to run on the main thread instead of running inline;
        /// other platforms run it at once.
        /// </summary>
        public void ExecuteSearchCommand()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Search();
                });
            }
            else
            {
                Search();
            }
        }

        public bool CanExecuteSearchCommand()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// SongList starts empty so the page has a collection to bind before the first search.
        /// LoadSongs must run before any Search, because Search reads AllSongs.
        /// </summary>
        public SearchViewModel(INavigation navigation) : base(navigation)
        {
            SongList = new ObservableCollection<SongViewModel>();
            _service = new SongService();
            _fileService = new FileService();

            _songSelectedCommand = new Command<SongViewModel>(ExecuteSongSelectedCommand, CanExecuteSongSelectedCommand);
            _selectTabCommand = new Command<int>(ExecuteSelectTabCommand, CanExecuteSelectTabCommand);
            _searchCommand = new Command(ExecuteSearchCommand, CanExecuteSearchCommand);

            LoadSongs();
        }
        /// <summary>
        /// The answer is saved either way, so a declined agreement is asked again on the next song
        /// selection.
        /// </summary>
        public async Task<bool> ShowContract()
        {
            var contract = await UserDialogs.Instance.ConfirmAsync("Videoke King does not come with songs on the app. A valid internet connection is needed for the app get songs. Songs are hosted from various websites over the internet and videoke king are merely connecting to them. These songs are intended for EDUCATIONAL purposes and should not be used for commercial applications. If you are a midi arranger and found your copyrighted material in our list. Please contact us on support@mail.example and we will promptly remove if from our list. \n\n By pressing OK you are accepting the agreement above.", "USER AGREEMENT");
            Settings.ContractAcceptedBool = contract;
            return contract;
        }
        /// <summary>
        /// Runs fire-and-forget from the command. Any exception from the agreement, download or
        /// flag update is caught and leaves success false, so the user sees an error.
        /// </summary>
        private async void SongSelected(SongViewModel song)
        {
            bool success = false;
            try
            {
                var accepted = Settings.ContractAcceptedBool;
                if (!accepted)
                {

                    var contract = await ShowContract();
                    if (!contract)
                        return;
                }
                using (UserDialogs.Instance.Loading("Loading Song...", null, null, true))
                {
                    success = await _service.DownloadSong(song.Entity);
                    // Records the outcome on the song and raises a change notice; the Downloaded
                    // tab uses this flag on its next search.
                    song.SetIsDownload(success);
                }
            }
            catch (Exception)
            {

            }
            if (success)
            {
                await Navigation.PushAsync(new ScrollPlayerPage(song.Entity));
            }
            else
            {
                // Connectivity picks the message: offline shows the connection error, otherwise a
                // generic failure; each shows for 2000 ms.
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    UserDialogs.Instance.ShowError("Not connected to the Internet! Please make sure you are connected to the internet.", 2000);
                }
                else
                {
                    UserDialogs.Instance.ShowError("Download Failed! Please try again..", 2000);
                }
            }
        }

        private void Search()
        {
            using (UserDialogs.Instance.Loading("Searching...", null, null, true))
            {
                IEnumerable<SongViewModel> allSongs;
                // Tab 1 keeps favourites, tab 2 keeps downloaded songs, and any other index keeps
                // all songs; only that last case requires search text.
                switch (SelectedTab)
                {
                    case 1:
                        allSongs = AllSongs.Where(songs => songs.IsFavorite);
                        break;
                    case 2:
                        allSongs = AllSongs.Where(songs => songs.IsDownloaded);
                        break;
                    default:
                        allSongs = AllSongs;
                        // On the all-songs tab an empty search hides the list instead of showing
                        // every song.
                        if (string.IsNullOrEmpty(SearchText))
                        {
                            SongList.Clear();
                            IsLimitedResult = false;
                            ShowList = false;
                            return;
                        }
                        break;
                }

                // An empty favourite or downloaded set hides the list whatever the search text.
                if (allSongs == null || allSongs.Count() == 0)
                {
                    SongList.Clear();
                    IsLimitedResult = false;
                    ShowList = false;
                    return;
                }

                // Empty text passes StartsWith for every title, so tabs 1 and 2 list their whole
                // filtered set when nothing is typed.
                if (SearchText == null)
                    SearchText = string.Empty;

                #region ---Sort Results---

                // Matching is case-insensitive. For text lo, a title Love Song sorts ahead of
                // Hello, and both sort ahead of a song matched only by its artist.
                var startsWithSearchResult = allSongs.Where(songs =>
                    songs.Title.ToUpperInvariant().StartsWith(SearchText.ToUpperInvariant())
                );
                var containsSearchResult = allSongs.Where(songs =>
                    songs.Title.ToUpperInvariant().Contains(SearchText.ToUpperInvariant()) ||
                    songs.Artist.ToUpperInvariant().Contains(SearchText.ToUpperInvariant())
                );
                // Union skips a song already yielded by the starts-with query, so each match
                // appears once, in its earliest position.
                var results = startsWithSearchResult.Union(containsSearchResult);

                #endregion

                // Zero results with non-empty text flags a limited result; the list is still shown
                // but holds no songs.
                if (!string.IsNullOrEmpty(SearchText) &&
                    results.Count() == 0)
                {
                    IsLimitedResult = true;
                }
                else
                {
                    IsLimitedResult = false;
                }

                ShowList = results.Count() > 0;
                SongList = new ObservableCollection<SongViewModel>(results);
                ShowList = true;
            }
        }

        /// <summary>
        /// Wraps each song from the service; an empty source leaves AllSongs empty, so later
        /// searches hide the list.
        /// </summary>
        private void LoadSongs()
        {
            var songs = _service.GetSongs();
            AllSongs = new List<SongViewModel>();
            foreach (var song in songs)
            {
                AllSongs.Add(new SongViewModel(song));
            }
        }
    }
}
