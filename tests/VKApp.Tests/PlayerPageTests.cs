/*
 * End-to-end tests of the song player page. Each test boots the app, opens a song by searching for
 * it and tapping its row, then drives the player through its toolbar icons and sliders. They check
 * the screen text, the player's view model, the media player's position, and what carries over to
 * the next song opened. On screen, the words lit so far are shown between « and ».
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace VKApp.Tests
{
    public class PlayerPageTests : PhoneTest
    {
        /// <summary>
        /// Types the title's first word, such as Sunny for Sunny Side Road, and waits for the
        /// player page's stop icon. It then waits for SongLines unless lyrics is false, which is
        /// for files whose lyrics never load.
        /// </summary>
        ScrollPlayerViewModel Open(string title, bool lyrics = true)
        {
            Do("type", "entry:", title.Split(' ')[0]);
            Do("tap", "row: " + title);
            WaitFor("ic_action_stop.png");
            var player = (ScrollPlayerViewModel)phone.Top.BindingContext;
            WaitFor(screen => !lyrics || player.SongLines != null);
            return player;
        }

        static IMediaPlayer MediaPlayer => DependencyService.Get<IMediaPlayer>();

        /// <summary>
        /// Waits for the text while the song is about the given time: a slow machine that misses it
        /// goes back there.
        /// </summary>
        string At(int milliseconds, string text)
        {
            return WaitFor(screen =>
            {
                // Allows 400 ms of slack: At(1050, ...) with the player already at 1500 seeks back
                // to 1050 and polls again, so the text is looked for near that moment.
                if (MediaPlayer.GetCursorLocation() > milliseconds + 400)
                {
                    MediaPlayer.SeekTo(milliseconds);
                }
                return screen.Contains(text);
            });
        }

        [Fact]
        public void PlayingLightsTheWordsInTimeFollowsTheLineAndGoesBackAtTheEnd()
        {
            Start();
            var player = Open("Sunny Side Road");

            // At 1.05 s only "Walk" of the first line is lit.
            var screen = At(1050, "«Walk»");
            Assert.Contains("row: «Walk»ing down the sunny road", screen);
            Assert.Contains("row: Pockets full of yesterday", screen);
            Assert.Contains("00:01", screen);
            Assert.Contains("00:12", screen);
            Assert.Equal(0, player.CurSelectedLine);

            // At 6.1 s the second line is current and the first is lit to its end.
            MediaPlayer.SeekTo(6100);
            screen = At(6100, "«Pockets full ");
            Assert.Contains("00:06", screen);
            Assert.Contains("row: «Walking down the sunny road»", screen);
            Assert.Contains("row: Every step a little song", screen);
            Assert.Equal(1, player.CurSelectedLine);

            // A seek to 12.4 s is expected to end the song: the list's search entry returns, the
            // view model reports stopped, and no load error is printed.
            MediaPlayer.SeekTo(12400);
            WaitFor("entry: Sunny");
            Assert.True(player.isStopped);
            Assert.DoesNotContain("Error loading", output.ToString());
        }

        [Fact]
        public void StopAndBackEndTheSong()
        {
            Start();
            var player = Open("Harbor Lights");

            Do("tap", "ic_action_stop.png");

            WaitFor("row: Harbor Lights");
            Assert.True(player.isStopped);
            player = Open("Harbor Lights");
            Run("back");
            WaitFor("row: Harbor Lights");
            Assert.True(player.isStopped);
        }

        [Fact]
        public void FontSizeAndColourChangeEveryLineAndLast()
        {
            Start();
            var player = Open("Midnight Kite");

            Do("tap", "ic_action_text_fields.png");
            // Text size goes from 20 to 30 and the colour slider from 10 to 50, which is expected
            // to give hue 0.5 at full saturation and half lightness.
            Do("slide", "slider: 20", "30");
            Do("tap", "ic_action_format_color_text.png");
            Do("slide", "slider: 10", "50");

            // Tapping a lyrics row closes the sliders.
            Do("tap", "row: ");
            WaitFor(screen => !screen.Contains("slider: "));
            var color = Color.FromHsla(0.5, 1, 0.5, 1);
            Assert.All(Labels(), label => Assert.Equal(30, label.FontSize));
            Assert.All(Labels(), label => Assert.Equal(color, label.HighlightColor));
            Do("tap", "ic_action_stop.png");
            Open("Harbor Lights");
            Assert.All(Labels(), label => Assert.Equal(30, label.FontSize));
            Assert.All(Labels(), label => Assert.Equal(color, label.HighlightColor));
        }

        LyricsLabel[] Labels()
        {
            var page = (ContentPage)phone.Top;
            // Walks a fixed layout: the page's Grid, its second child StackLayout, that
            // StackLayout's fourth child Grid, and the single ListView in it. Any change to this
            // layout breaks a cast or an index here.
            var list = ((Grid)((StackLayout)((Grid)page.Content).Children[1]).Children[3]).Children.OfType<ListView>().Single();
            var labels = ((ITemplatedItemsView<Cell>)list).TemplatedItems.Select(cell => (LyricsLabel)((ViewCell)cell).View).ToArray();
            // Both songs read here, Midnight Kite and Harbor Lights, have three lines.
            Assert.Equal(3, labels.Length);
            return labels;
        }

        [Fact]
        public void BackgroundImageOrColourChangesThePageAndLasts()
        {
            Start();
            Open("Midnight Kite");

            Do("tap", "ic_action_image.png");
            Do("tap", "image: BGImage2.jpg");
            Assert.StartsWith("image: BGImage2.jpg", WaitFor("image: BGImage2.jpg"));
            Do("tap", "ic_action_stop.png");
            Open("Harbor Lights");
            Assert.StartsWith("image: BGImage2.jpg", phone.Screen());

            Do("tap", "ic_action_image.png");
            var screen = WaitFor("image: BGImage3.jpg");
            // The picker line with nothing after "tap: " removes the image and leaves the page
            // content Gray.
            Run("tap " + Regex.Match(screen, @"^\[(\d+)\] tap: $", RegexOptions.Multiline).Groups[1].Value);
            Assert.DoesNotContain("BGImage2.jpg", phone.Screen().Split('\n')[0]);
            Assert.Equal(Color.Gray, ((ContentPage)phone.Top).Content.BackgroundColor);
            Do("tap", "ic_action_stop.png");
            Open("Midnight Kite");
            Assert.DoesNotContain("image: BG", phone.Screen().Split('\n')[0]);
        }

        [Fact]
        public void LyricsTimingShiftsTheLitWords()
        {
            Start();
            var player = Open("Sunny Side Road");

            Do("tap", "ic_action_timer.png");
            Do("slide", "slider: 0", "10");

            // With the timing slider at 10, the third line's first words are lit by 0.3 s of
            // playing.
            At(300, "row: «Every step »a little song");
            Assert.True(player.CurrentPosition < 2000);
            Assert.Equal(2, player.CurSelectedLine);
        }

        [Fact]
        public void TheHeartMarksTheSongAFavourite()
        {
            Start();
            Open("Under a Paper Sun");

            Do("tap", "ic_action_favorite_gray.png");

            WaitFor("ic_action_favorite.png");
            // Polls the database until the song is saved as a favourite; back on the list, the
            // gray heart is then expected to leave only that row.
            WaitFor(screen => App.Database.GetSongsAsync().Result.Single(s => s.Title == "Under a Paper Sun").IsFavorite);
            Do("tap", "ic_action_stop.png");
            Do("tap", "ic_action_favorite_gray.png");
            Assert.Single(WaitFor("row: Under a Paper Sun").Split('\n'), line => line.Contains("row: "));
        }

        [Fact]
        public void AFileWithNoLyricsOrNoMidiShowsItsMessage()
        {
            Start();
            Directory.CreateDirectory(SongsFolder);
            // Three bytes that make no MIDI file, and a MIDI file whose only text is a header at
            // tick 4800, are put in the folder where the app keeps its songs.
            File.WriteAllBytes(Path.Combine(SongsFolder, "midnight_kite.kar"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(SongsFolder, "harbor_lights.kar"), MidiProcessorTests.Write(new[] { new[] { 0, 500000 } }, new[] { (4800L, "@TNo words", false) }).ToArray());

            Open("Midnight Kite", false);
            WaitFor(screen => output.ToString().Contains("Error loading the song file."));
            Do("tap", "ic_action_stop.png");

            Open("Harbor Lights");
            WaitFor(screen => output.ToString().Contains("No lyrics found in this song."));
            // Only the file that is not MIDI prints a load error; the file without words prints
            // its own message instead.
            Assert.Equal(1, Regex.Matches(output.ToString(), "Error loading").Count);
        }

        [Fact]
        public void ALyricsLineShowsItsTextAndSelectedTextAsTheyChange()
        {
            Start();
            var line = new LyricsLine();

            line.Text = "Paper sun";
            line.SelectedText = "Paper";

            // Start runs first so the phone's platform is set up before a view is made; the line's
            // Labels show Text and then SelectedText.
            Assert.Equal(new[] { "Paper sun", "Paper" }, line.Children.OfType<Label>().Select(label => label.Text));
        }
    }
}
