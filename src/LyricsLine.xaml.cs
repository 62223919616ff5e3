/*
 * Grid-based control with two one-way bindable strings, Text and SelectedText, both null by
 * default, which its XAML layout can bind to; the constructor loads that layout through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VKApp
{
    public partial class LyricsLine : Grid
    {
        /// <summary>
        /// Registered under the name "Text", so the CLR property below and bindings both use that
        /// key; changes flow only from source to control.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(LyricsLine),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Same pattern as Text, kept as a separate value so the layout can show a highlighted part
        /// apart from the full line.
        /// </summary>
        public static readonly BindableProperty SelectedTextProperty = BindableProperty.Create(
            propertyName: "SelectedText",
            returnType: typeof(string),
            declaringType: typeof(LyricsLine),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public string SelectedText
        {
            get { return (string)GetValue(SelectedTextProperty); }
            set { SetValue(SelectedTextProperty, value); }
        }

        public LyricsLine()
        {
            InitializeComponent();
        }
    }
}
