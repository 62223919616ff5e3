using Xamarin.Forms;

namespace VKApp
{
    public class LyricsCell : ViewCell
    {
        public LyricsCell()
        {
            // Re-measures the row whenever any sender publishes "FontChanged", so resized lyrics
            // fit.
            MessagingCenter.Subscribe<object>(this, "FontChanged", FontChanged);
        }

        void FontChanged (object obj)
        {
            ForceUpdateSize ();
        }
    }
}
