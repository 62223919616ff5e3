/*
 * Data types for a song list: a response holding a count and a sequence of songs, and a Song
 * record that SQLite-net stores as a table keyed by Id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace VKApp
{
    public class SongListReponse
    {
        public int SongCount { get; set; }
        public IEnumerable<Song> Songs { get; set; }
    }

    public class Song
    {
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Separate from Id, so a song's position in a list can change without changing its key.
        /// </summary>
        public int RowNumber { get; set; }

        public string Title { get; set; }
        public string Artist { get; set; }
        public string Link { get; set; }

        public string FileName { get; set; }
        public string FullName { get; set; }

        public bool IsDownloaded { get; set; }
        public bool IsFavorite { get; set; }
    }
}
