/*
 * Wraps a Song for binding. The read-only properties pass through to the entity, and the two
 * setters change the entity and raise the matching property-change notice.
 */
namespace VKApp.ViewModels
{
    public class SongViewModel : ViewModelBase
    {
        public Song Entity { get; set; }

        public SongViewModel(Song song)
        {
            Entity = song;
        }

        /// <summary>
        /// Changing Entity flags directly would leave bound views stale, since only these setters
        /// raise notifications.
        /// </summary>
        public void SetIsDownload(bool isDownloaded)
        {
            Entity.IsDownloaded = isDownloaded;
            OnPropertyChanged(nameof(IsDownloaded));
        }

        public void SetIsFavorite(bool isFavorite)
        {
            Entity.IsFavorite = isFavorite;
            OnPropertyChanged(nameof(IsFavorite));
        }

        public string Title { get { return Entity.Title; } }

        public string Artist { get { return Entity.Artist; } }

        public bool IsDownloaded { get { return Entity.IsDownloaded; } }
        
        public bool IsFavorite { get { return Entity.IsFavorite; } }
    }
}
