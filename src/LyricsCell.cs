/*
 * List cell showing one lyrics line through a LyricsLabel bound to the row's Line, Words,
 * HighlightColor and FontSize; each "FontChanged" message makes the cell call ForceUpdateSize to
 * recompute its size.
 */
using Xamarin.Forms;

namespace VKApp
{
    public class LyricsCell : ViewCell
    {
        public LyricsCell()
        {
            // Using object as the sender type accepts the message from any sender.
            MessagingCenter.Subscribe<object>(this, "FontChanged", FontChanged);

            // Shows a SongLineModel: its sung part (Words) in its highlight colour.
            var label = new LyricsLabel();
            label.SetBinding(LyricsLabel.LyricsProperty, "Line");
            label.SetBinding(LyricsLabel.WordsProperty, "Words");
            label.SetBinding(LyricsLabel.HighlightColorProperty, "HighlightColor");
            label.SetBinding(Label.FontSizeProperty, "FontSize");
            View = label;
        }

        void FontChanged (object obj)
        {
            ForceUpdateSize ();
        }
    }
}
