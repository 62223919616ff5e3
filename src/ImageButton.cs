/*
 * Makes an Image respond to taps: the constructor adds a single-tap gesture recognizer, and each
 * tap runs the bound Command with CommandParameter when CanExecute allows it, then raises the
 * Tapped event for code-behind listeners. Both paths run on the same tap, and Tapped still fires
 * when no command is set or the command refuses.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace VKApp
{
    public class ImageButton : Image
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create ("CommandProperty", typeof(ICommand), typeof(ImageButton), null, BindingMode.OneWay);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create ("CommandParameterProperty", typeof(object), typeof(ImageButton), null, BindingMode.OneWay);
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public event EventHandler Tapped;
        TapGestureRecognizer _tap;
        public ImageButton() : base()
        {
            _tap = new TapGestureRecognizer ();
            _tap.NumberOfTapsRequired = 1;
            _tap.Tapped += _tap_Tapped;
            GestureRecognizers.Add (_tap);
        }

        void _tap_Tapped (object sender, EventArgs e)
        {
            // CanExecute is checked with the same parameter that Execute then receives.
            if (Command != null && Command.CanExecute (CommandParameter)) {
                Command.Execute (CommandParameter);
            }
            if (Tapped != null) {
                Tapped (this, e);
            }
        }
    }
}
