/*
 * Holds the SQLite store of Song rows: the constructor resolves the database path, opens the
 * connection and creates the Song table, blocking until both finish. Reads return songs sorted by
 * title.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;

namespace VKApp
{
    public class SongDatabase
    {
        private readonly SQLiteAsyncConnection database;
        private readonly FileService _fileService;

        public SongDatabase()
        {
            _fileService = new FileService();
            string databasePath = _fileService.GetDatabasePath("VKSongs.db3").Result;
            database = new SQLiteAsyncConnection(databasePath, true);
            database.CreateTableAsync<Song>().Wait();
        }

        //Query       
        public Task<List<Song>> GetSongsAsync()
        {
            //Get all  items.
            return database.Table<Song>().OrderBy(x => x.Title).ToListAsync();
        }

        // Save
        public Task<int> SaveSongAsync(Song item)
        {
            // Only updates a row that already exists, so a song must first be added, as through
            // BulkInsertAsync, for changes to be stored.
            return database.UpdateAsync(item);
        }

        // Bulk Insert
        public Task<int> BulkInsertAsync(IEnumerable<Song> songs)
        {
            return database.InsertAllAsync(songs);
        }

        // Delete
        public Task<int> DeleteAllAsync()
        {
            // Removes every song row but keeps the table.
            return database.ExecuteAsync("DELETE FROM Song");
        }
    }
}
