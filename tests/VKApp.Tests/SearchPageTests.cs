/*
 * Exercises the song search page end to end through a simulated phone: each test starts the app,
 * drives it with typed text and taps, then waits on the rendered screen text. Results are checked
 * against the screen, the shared database, downloaded files and console output. The tests cover
 * seeding on first start, the user agreement, search order, clearing, tab filters, downloads and
 * their failure, and landscape layout. Several tests change stored songs through App.Database and
 * then call Start("") again so that the page reads the changed rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xunit;

namespace VKApp.Tests
{
    public class SearchPageTests : PhoneTest
    {
        /// <summary>
        /// Keeps the trimmed text after "row: " on each screen line, so "  row: Midnight Kite |
        /// Tessa Lark" gives "Midnight Kite | Tessa Lark". Lines without the marker are dropped, so
        /// a screen with no rows gives an empty array.
        /// </summary>
        static string[] Rows(string screen)
        {
            return screen.Split('\n').Where(line => line.Contains("row: ")).Select(line => line.Substring(line.IndexOf("row: ") + 5).Trim()).ToArray();
        }

        [Fact]
        public void FirstStartSeedsTheDatabaseAndLaterStartsReadIt()
        {
            Start();

            Assert.Contains("entry: Artist or Title", phone.Settle());
            Assert.True(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VKApp", "Database", "VKSongs.db3")));
            // The banner checked is the last GoogleBannerAd among the children of the layout that
            // holds SearchStack.
            var banner = ((StackLayout)phone.Top.FindByName<StackLayout>("SearchStack").Parent).Children.OfType<GoogleBannerAd>().Last();
            Assert.Equal(AdConstants.ListBannerDroid, banner.AdUnitId);
            // Seeding can finish after the first screen settles, so the test polls until the
            // database holds five songs before reading them.
            WaitFor(screen => App.Database.GetSongsAsync().Result.Count == 5);
            var songs = App.Database.GetSongsAsync().Result;

            var song = songs.First(s => s.Title == "Midnight Kite");
            song.IsFavorite = true;
            App.Database.SaveSongAsync(song).Wait();
            // Starting again after the save makes the page load the favorite flag from the
            // database.
            Start("");
            Do("tap", "favorite_gray");

            Assert.Equal(new[] { "Midnight Kite | Tessa Lark" }, Rows(WaitFor("row: ")));
        }

        [Fact]
        public void AgreementIsAskedUntilAccepted()
        {
            // Answering "n" declines the agreement, so the accepted setting stays false.
            Start("n\n");
            Assert.Contains("USER AGREEMENT", output.ToString());
            Assert.False(Settings.ContractAcceptedBool);

            Do("type", "entry:", "kite");
            Answer("n\n");
            Do("tap", "Midnight Kite");
            // A declined agreement gives no stop icon to wait for, so a fixed pause lets the tap
            // finish before the counts are checked.
            Thread.Sleep(500);
            // Splitting on the heading gives one more piece than there are occurrences: two
            // prompts give three pieces.
            Assert.Equal(2, output.ToString().Split("USER AGREEMENT").Length - 1);
            // Passes when the folder is missing or empty, because a declined agreement must not
            // download anything.
            Assert.False(Directory.Exists(SongsFolder) && Directory.GetFiles(SongsFolder).Any());
            Assert.Contains("row: Midnight Kite", phone.Screen());

            Answer("y\n");
            Do("tap", "Midnight Kite");
            WaitFor("ic_action_stop.png");
            Assert.True(Settings.ContractAcceptedBool);
            Start("");
            Assert.DoesNotContain("USER AGREEMENT", output.ToString());
        }

        [Fact]
        public void SearchListsTitlesStartingWithTheTextFirst()
        {
            Start();
            var threads = new List<int>();
            ((INotifyPropertyChanged)phone.Top.BindingContext).PropertyChanged += (sender, e) => threads.Add(Environment.CurrentManagedThreadId);

            Do("type", "entry:", "SUN");
            // "Sunny Side Road" starts with the text and is listed first; the other two match
            // elsewhere in the artist or title. The upper-case query still finds mixed-case names.
            Assert.Equal(new[] { "Sunny Side Road | Marla Quill", "Harbor Lights | Sunday Lanterns", "Under a Paper Sun | Delia Voss" }, Rows(WaitFor("row: ")));
            Assert.All(threads, thread => Assert.Equal(Environment.CurrentManagedThreadId, thread));

            Do("type", "entry:", "zzz");
            var screen = WaitFor("No song title or artist");
            Assert.Empty(Rows(screen));

            // An empty query shows neither rows nor the no-results message.
            Do("type", "entry:", "");
            screen = WaitFor(s => !s.Contains("No song title"));
            Assert.Empty(Rows(screen));
        }

        [Fact]
        public void ClearEmptiesTheTextAndSearchesAgain()
        {
            Start();
            Do("type", "entry:", "river");
            WaitFor("row: Quiet River Song");

            // The backspace icon clears the entry, so the list empties and the placeholder text
            // shows again.
            Do("tap", "ic_action_backspace.png");

            var screen = WaitFor(s => !s.Contains("row: "));
            Assert.Contains("entry: Artist or Title", screen);
        }

        [Fact]
        public void TabsFilterTheListAndLightTheirIcon()
        {
            Start();
            WaitFor(screen => App.Database.GetSongsAsync().Result.Count == 5);
            foreach (var song in App.Database.GetSongsAsync().Result)
            {
                // Exactly one song becomes a favorite and one becomes downloaded, so each tab
                // should show a single row.
                song.IsFavorite = song.Title == "Harbor Lights";
                song.IsDownloaded = song.Title == "Quiet River Song";
                App.Database.SaveSongAsync(song).Wait();
            }
            Start("");

            Do("tap", "ic_action_cloud_download_gray.png");
            var screen = WaitFor("row: ");
            Assert.Equal(new[] { "Quiet River Song | Owen Marsh | image: ic_action_cloud_download.png" }, Rows(screen));
            // The screen pairs a tab's name with its current image; the selected tab swaps its
            // gray icon for the colored one.
            Assert.Contains("ic_action_cloud_download_gray.png | image: ic_action_cloud_download.png", screen);

            Do("tap", "ic_action_favorite_gray.png");
            screen = WaitFor("row: Harbor Lights");
            Assert.Single(Rows(screen));
            Assert.Contains("ic_action_favorite_gray.png | image: ic_action_favorite.png", screen);
            Assert.DoesNotContain("ic_action_cloud_download_gray.png | image: ic_action_cloud_download.png", screen);
            var indicator = phone.Top.FindByName<BoxView>("TabIndicator");
            var tab = phone.Top.FindByName<Grid>("TabGrid").Children[1];
            // The indicator may move over time, so the test polls until it lines up with the
            // second tab's bounds.
            WaitFor(s => indicator.Bounds.X == tab.Bounds.X && indicator.Bounds.Width == tab.Bounds.Width);
        }

        [Fact]
        public void ChoosingASongDownloadsItOnceAndOpensThePlayer()
        {
            Start();
            Do("type", "entry:", "river");
            // Taken before the first download so that the total can be compared after the replay.
            var requests = Requests;

            Do("tap", "Quiet River Song");

            WaitFor("ic_action_stop.png");
            Assert.Equal(File.ReadAllBytes(Served("quiet_river_song.kar")), File.ReadAllBytes(Path.Combine(SongsFolder, "quiet_river_song.kar")));
            Assert.True(App.Database.GetSongsAsync().Result.Single(s => s.Title == "Quiet River Song").IsDownloaded);
            Do("tap", "ic_action_stop.png");
            Assert.Contains("row: Quiet River Song | Owen Marsh | image: ic_action_cloud_download.png", WaitFor("row: "));

            // With serving off, the second tap must play the saved file; the count grows by one in
            // total, for the first download only.
            Serve(false);
            Do("tap", "Quiet River Song");
            WaitFor("ic_action_stop.png");
            Assert.Equal(requests + 1, Requests);
        }

        [Fact]
        public void AFailedDownloadTellsTheUserAndTheListStays()
        {
            Start();
            Serve(false);
            Do("type", "entry:", "kite");

            Do("tap", "Midnight Kite");

            WaitFor(s => output.ToString().Contains("Download Failed!"));
            Assert.Contains("row: Midnight Kite | Tessa Lark", phone.Settle());
            Assert.False(App.Database.GetSongsAsync().Result.Single(s => s.Title == "Midnight Kite").IsDownloaded);

            Serve(true);
            var song = App.Database.GetSongsAsync().Result.Single(s => s.Title == "Midnight Kite");
            // Pointing the link at a file the test server lacks checks that a failed response
            // leaves no file and no downloaded flag.
            song.Link = "http://127.0.0.1:8765/missing.kar";
            App.Database.SaveSongAsync(song).Wait();
            Start("");
            Do("type", "entry:", "kite");
            Do("tap", "Midnight Kite");
            WaitFor(s => output.ToString().Contains("Download Failed!"));
            Assert.False(File.Exists(Path.Combine(SongsFolder, "midnight_kite.kar")));
            Assert.False(App.Database.GetSongsAsync().Result.Single(s => s.Title == "Midnight Kite").IsDownloaded);
        }

        [Fact]
        public void InLandscapeTheSearchBarAndTabsStandSideBySide()
        {
            Start();

            Run("rotate");

            var search = phone.Top.FindByName<StackLayout>("SearchStack");
            var bar = phone.Top.FindByName<StackLayout>("SearchStack2");
            var tabs = phone.Top.FindByName<StackLayout>("TabStack");
            // Landscape holds when the search stack is horizontal and the tabs start right of the
            // bar while beginning above its bottom, which puts them on the same row.
            WaitFor(s => search.Orientation == StackOrientation.Horizontal && tabs.Bounds.X >= bar.Bounds.Right && tabs.Bounds.Y < bar.Bounds.Bottom);
            Assert.Contains("image: ic_light_logo.png", phone.Screen());
        }
    }
}
