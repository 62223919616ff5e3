using System;
using System.IO;
using PCLStorage;
using System.Threading.Tasks;

namespace VKApp
{
    public class FileService
    {
        public async Task<string> GetDatabasePath(string fileName)
        {
            var dbFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync("Database", CreationCollisionOption.OpenIfExists).ConfigureAwait(false);
            return Path.Combine(dbFolder.Path, fileName);
        }

        public async Task<IFile> CreateOrOpen(Song song)
        {
            // get folder
            var songFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync("songs", CreationCollisionOption.OpenIfExists);

            var filename = song.FileName;

            var file = await songFolder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);

            return file;
        }

        /// <summary>
        /// Returns null if folder or file not found
        /// </summary>
        /// <param name="song"></param>
        /// <returns></returns>
        public async Task<IFile> ReadFile(Song song)
        {
            var rootFolder = FileSystem.Current.LocalStorage;

            if ((await rootFolder.CheckExistsAsync("songs")) == ExistenceCheckResult.NotFound)
                return null;

            //get folder
            var songFolder = await rootFolder.GetFolderAsync("songs");
            var folder = songFolder;

            //check if file exists
            if ((await folder.CheckExistsAsync(song.FileName)) == ExistenceCheckResult.NotFound)
                return null;

            //get file
            var file = await folder.GetFileAsync(song.FileName);

            return file;
        }

        public async Task<bool> FileExists(Song song)
        {
            var rootFolder = FileSystem.Current.LocalStorage;

            if ((await rootFolder.CheckExistsAsync("songs")) == ExistenceCheckResult.NotFound)
                return false;

            // get folder
            var songFolder = await rootFolder.GetFolderAsync("songs");

            //check if file exists
            if ((await songFolder.CheckExistsAsync(song.FileName)) == ExistenceCheckResult.NotFound)
                return false;

            return true;
        }
    }
}
