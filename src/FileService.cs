/*
 * Resolves storage locations under the app's PCLStorage local storage: a path inside a "Database"
 * folder, and song files in a "songs" folder named by Song.FileName. CreateOrOpen creates the
 * songs folder when needed, while ReadFile and FileExists only probe it, checking folder before
 * file so a missing item yields null or false. The methods share no state.
 */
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
            // OpenIfExists lets repeated calls reuse the folder, and ConfigureAwait(false) lets
            // the path be built off the caller's context.
            var dbFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync("Database", CreationCollisionOption.OpenIfExists).ConfigureAwait(false);
            return Path.Combine(dbFolder.Path, fileName);
        }

        public async Task<IFile> CreateOrOpen(Song song)
        {
            // get folder
            var songFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync("songs", CreationCollisionOption.OpenIfExists);

            // ReplaceExisting means an existing file with this name is replaced, so its old
            // contents are not kept.
            return await songFolder.CreateFileAsync(song.FileName, CreationCollisionOption.ReplaceExisting);
        }

        /// <summary>
        /// Returns null if folder or file not found
        /// </summary>
        /// <param name="song"></param>
        /// <returns></returns>
        public async Task<IFile> ReadFile(Song song)
        {
            var rootFolder = FileSystem.Current.LocalStorage;

            // Checking the folder first ends in null before any folder lookup is tried.
            if ((await rootFolder.CheckExistsAsync("songs")) == ExistenceCheckResult.NotFound)
                return null;

            //get folder
            var songFolder = await rootFolder.GetFolderAsync("songs");

            //check if file exists
            if ((await songFolder.CheckExistsAsync(song.FileName)) == ExistenceCheckResult.NotFound)
                return null;

            //get file
            return await songFolder.GetFileAsync(song.FileName);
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

            // Same checks as ReadFile, without retrieving the file.
            return true;
        }
    }
}
