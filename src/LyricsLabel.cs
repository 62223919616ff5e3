/*
 * A Label that draws a lyrics line as two coloured spans: the leading part given in Words in
 * HighlightColor, and the rest of Lyrics in the label's TextColor. Setting Lyrics, Words or
 * HighlightColor rebuilds FormattedText through UpdateLyrics; a change of TextColor alone does
 * not, so the new colour appears only on the next rebuild.
 */
using Xamarin.Forms;

namespace VKApp
{
    public class LyricsLabel : Label
    {
        public static readonly BindableProperty LyricsProperty = BindableProperty.Create("LyricsProperty", typeof(string), typeof(LyricsLabel), null, BindingMode.OneWay);
        public string Lyrics
        {
            get { return (string)GetValue(LyricsProperty); }
            set { SetValue(LyricsProperty, value); }
        }
        public static readonly BindableProperty WordsProperty = BindableProperty.Create("WordsProperty", typeof(string), typeof(LyricsLabel), null, BindingMode.OneWay);
        public string Words
        {
            get { return (string)GetValue(WordsProperty); }
            set { SetValue(WordsProperty, value); }
        }
        public static readonly BindableProperty HighlightColorProperty = BindableProperty.Create("HighlightColorProperty",typeof(Color), typeof(LyricsLabel), default(Color), BindingMode.OneWay);
        public Color HighlightColor
        {
            get { return (Color)GetValue(HighlightColorProperty); }
            set { SetValue(HighlightColorProperty, value); }
        }

        void UpdateLyrics()
        {
            // Cleared first so a null or empty Lyrics leaves the label blank instead of keeping
            // the previous line.
            FormattedText = null;
            if (string.IsNullOrEmpty(Lyrics))
            {
                return;
            }
            FormattedString fs = new FormattedString();
            if (!string.IsNullOrEmpty(Words))
            {
                fs.Spans.Add(new Span{ Text = Words, ForegroundColor = HighlightColor});
                // Only lengths are compared; the characters of Words are not matched against
                // Lyrics. E.g. Lyrics "hello world" with Words "hello" gives the spans "hello" and
                // " world", and when Words is longer than Lyrics only the Words span is shown.
                if (Words.Length <= Lyrics.Length)
                {
                    var restSong = Lyrics.Substring(Words.Length, Lyrics.Length - Words.Length);
                    fs.Spans.Add(new Span { Text = restSong, ForegroundColor = TextColor });
                }
            }
            else
            {
                // With no sung part yet, the whole line is shown in the plain text colour.
                fs.Spans.Add(new Span { Text = Lyrics, ForegroundColor = TextColor });
            }
            FormattedText = fs;
        }

        public LyricsLabel()
        {
            // The label listens to its own property changes, so values arriving through bindings
            // such as those set in LyricsCell trigger the rebuild.
            PropertyChanged += LyricsLabel_PropertyChanged;
        }

        void LyricsLabel_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Compared against the registered names, which are what PropertyChanged reports for
            // these properties.
            if (e.PropertyName == LyricsProperty.PropertyName)
            {
                UpdateLyrics();
            }
            if (e.PropertyName == HighlightColorProperty.PropertyName)
            {
                UpdateLyrics ();
            }
            if (e.PropertyName == WordsProperty.PropertyName)
            {
                UpdateLyrics ();
            }
        }
    }
}
