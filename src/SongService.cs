/*
 * Supplies the song list and downloads song files. GetSongs reads songs from App.Database and,
 * when none are stored, seeds it from a JSON list embedded in the assembly. DownloadSong returns
 * true at once if FileService already has the file; otherwise it fetches it over HTTP, writes it
 * through FileService, marks the song downloaded in the database, and compares the stored length
 * with the downloaded one.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PCLStorage;
using Plugin.Connectivity;
using System.Reflection;
using System.IO;

namespace VKApp
{
    public class SongService
    {
        private readonly FileService fileService;
        private readonly SongDatabase _songDB;

        public SongService()
        {
            fileService = new FileService();
        }

        public SongListReponse GetPreloadedSongList()
        {
            var assembly = typeof(SongService).GetTypeInfo().Assembly;
            // The resource name must match the embedded file's namespace-qualified name.
            Stream stream = assembly.GetManifestResourceStream("VKApp.Services.PreloadedSongList.json");
            string text = "";
            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }

            return JsonConvert.DeserializeObject<SongListReponse>(text);
        }

        public List<Song> GetSongs()
        {
            // Blocks on the async query, holding the calling thread until it finishes.
            var songs = App.Database.GetSongsAsync().Result;

            if (songs == null || songs.Count < 1)
            {
                var songResults = GetPreloadedSongList();
                // The seeded list is returned directly instead of re-read, so this first result
                // keeps file order rather than title order.
                App.Database.BulkInsertAsync(songResults.Songs).Wait();
                return songResults.Songs.ToList();
            }

            return songs;
        }

        public async Task<bool> DownloadSong(Song song)
        {
            var chkFile = await fileService.ReadFile(song);
            // A file found locally counts as downloaded; the database flag is written only when it
            // was not yet set.
            if (chkFile != null)
            {
                if (!song.IsDownloaded)
                {
                    song.IsDownloaded = true;
                    await App.Database.SaveSongAsync(song);
                }
                return true;
            }

            // Without a network connection this returns false without trying the request.
            if (!CrossConnectivity.Current.IsConnected)
            {
                return false;
            }

            try
            {
                using var httpClient = new HttpClient();
                using var response = await httpClient.GetAsync(song.Link);
                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }
                Stream stream = await response.Content.ReadAsStreamAsync();
                // Length of the response stream, compared below with the length of the written
                // file.
                long fileLength = stream.Length;

                using (Stream file = await (await fileService.CreateOrOpen(song)).OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                {
                    await stream.CopyToAsync(file);
                }

                chkFile = await fileService.ReadFile(song);
                if (chkFile == null)
                {
                    return false;
                }

                // The flag is saved once the file can be read back, before the length check, so a
                // false result from that check still leaves the song marked downloaded.
                song.IsDownloaded = true;
                await App.Database.SaveSongAsync(song);

                using (Stream check = await chkFile.OpenAsync(PCLStorage.FileAccess.Read))
                {
                    if (check.Length == fileLength)
                    {
                        return true;  // all goes fine
                    }
                }
                return false;
            }
            catch (HttpRequestException ex)
            {
                // HTTP request failures reach the caller, while a non-success status returns false
                // instead.
                throw ex;
            }
        }
    }
}
