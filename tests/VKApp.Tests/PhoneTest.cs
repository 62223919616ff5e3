/*
 * Base for the end-to-end tests. Each test boots the app on the terminal phone with scripted
 * standard input and captured standard output, and a local HTTP server hands out the files in
 * stubs/songs. A module initializer moves the app's data into a temporary folder for this process,
 * and the constructor wipes the settings, the songs and the database. Helpers then act on screen
 * lines by their text and poll until the screen shows what is expected.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using VKApp.Host;
using Xunit;

namespace VKApp.Tests
{
    /// <summary>
    /// Runs the app from the start on the stand-in phone, as a user does: commands on the screen,
    /// dialog answers on standard input. The songs' sites are stubs/songs on 127.0.0.1:8765.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        /// <summary>
        /// One folder for each test process, so processes running at the same time do not share
        /// settings or songs.
        /// </summary>
        static readonly string Data = Path.Combine(Path.GetTempPath(), "vkapp-tests-" + Environment.ProcessId);
        static readonly string Songs = FindSongs(AppContext.BaseDirectory);
        static HttpListener server;
        public static int Requests;

        protected Phone phone;
        protected StringWriter output = new StringWriter();

        /// <summary>
        /// Runs when the test assembly loads, before anything reads LocalApplicationData. On Linux,
        /// .NET takes that folder from XDG_DATA_HOME, so the settings file and the song storage
        /// land in Data.
        /// </summary>
        [ModuleInitializer]
        internal static void UseOwnData()
        {
            Directory.CreateDirectory(Data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Data);
        }

        /// <summary>
        /// Walks up from the folder of the test binaries; if no ancestor holds stubs/songs, the
        /// walk reaches the root, GetDirectoryName gives null and Path.Combine throws.
        /// </summary>
        static string FindSongs(string folder)
        {
            var songs = Path.Combine(folder, "stubs", "songs");
            return Directory.Exists(songs) ? songs : FindSongs(Path.GetDirectoryName(folder));
        }

        protected static string SongsFolder => Path.Combine(Data, "VKApp", "songs");

        protected static string Served(string file) => Path.Combine(Songs, file);

        /// <summary>
        /// Each test starts as on a phone where the app was never used, or with the agreement
        /// accepted.
        /// </summary>
        protected PhoneTest()
        {
            File.Delete(Path.Combine(Data, "VKApp.settings"));
            if (Directory.Exists(SongsFolder))
            {
                Directory.Delete(SongsFolder, true);
            }
            // Wait blocks until every row is deleted, so nothing an earlier test saved is left.
            App.Database.DeleteAllAsync().Wait();
            // The server is static and stays up across tests once started; a test that stopped it
            // gets it back here.
            Serve(true);
        }

        public void Dispose()
        {
            // After a test, any read of standard input meets its end, which the dialogs take as
            // Cancel, and console writes no longer reach this test's output.
            Console.SetIn(new StringReader(""));
            Console.SetOut(new StringWriter());
        }

        protected static void Serve(bool on)
        {
            if (on && server == null)
            {
                server = new HttpListener();
                server.Prefixes.Add("http://127.0.0.1:8765/");
                server.Start();
                new Thread(() => Answer(server)) { IsBackground = true }.Start();
            }
            else if (!on && server != null)
            {
                server.Close();
                server = null;
            }
        }

        static void Answer(HttpListener listener)
        {
            // Serve(false) closes the listener, which makes GetContext throw
            // HttpListenerException; the empty catch ends the loop and this thread with it.
            try
            {
                while (true)
                {
                    var context = listener.GetContext();
                    Interlocked.Increment(ref Requests);
                    // Only the last segment of the URL path counts, so /any/dir/song.kar serves
                    // Songs/song.kar; a missing file gets 404 and an empty body.
                    var path = Path.Combine(Songs, Path.GetFileName(context.Request.Url.AbsolutePath));
                    context.Response.StatusCode = File.Exists(path) ? 200 : 404;
                    if (File.Exists(path))
                    {
                        var bytes = File.ReadAllBytes(path);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
        }

        /// <summary>
        /// Starts the app with these lines on standard input; "y" accepts the user agreement.
        /// </summary>
        protected void Start(string input = "y\n")
        {
            // The input is set before Boot so the app's first reads, such as the agreement dialog,
            // find these lines; a fresh writer makes output hold only this run.
            Console.SetIn(new StringReader(input));
            output = new StringWriter();
            Console.SetOut(output);
            phone = Phone.Boot();
        }

        protected void Answer(string input)
        {
            Console.SetIn(new StringReader(input));
        }

        protected void Run(string command)
        {
            // Run returns false once the phone stops running, and no command given here may do
            // that.
            Assert.True(phone.Run(command));
        }

        /// <summary>
        /// Acts on the numbered element whose screen line holds the text: "tap Sunny" taps that row.
        /// </summary>
        protected void Do(string verb, string text, string value = null)
        {
            // Takes the first screen line that holds the text and the number in its leading [N]:
            // with "[3] row: Sunny Side Road", Do("tap", "row: Sunny") runs "tap 3".
            var line = WaitFor(screen => screen.Contains(text)).Split('\n').First(l => l.Contains(text));
            Run(verb + " " + Regex.Match(line, @"^\[(\d+)\]").Groups[1].Value + (value == null ? "" : " " + value));
        }

        protected string WaitFor(Func<string, bool> condition, int seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                var screen = phone.Screen();
                if (condition(screen))
                {
                    return screen;
                }
                // The condition is checked before the clock, so a screen that is already right
                // returns at once; on timeout, the message carries the screen and all console
                // output.
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "Timed out on the screen:\n" + screen + "\n" + output);
                Thread.Sleep(50);
            }
        }

        protected string WaitFor(string text, int seconds = 10)
        {
            return WaitFor(screen => screen.Contains(text), seconds);
        }
    }
}
