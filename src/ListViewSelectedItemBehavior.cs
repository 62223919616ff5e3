/*
 * Turns taps on a ListView's items into a bound command. Attaching hooks the list's ItemTapped and
 * BindingContextChanged events, and detaching unhooks them and clears AssociatedObject. Each tap
 * passes either the ItemTappedEventArgs or what Converter makes of them to Command. The behavior
 * copies the list's BindingContext onto itself, so bindings on Command and Converter resolve
 * against the list's context.
 */
using Xamarin.Forms;
using System.Windows.Input;
using System;

namespace VKApp
{
    public class ListViewSelectedItemBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create ("CommandProperty", typeof(ICommand), typeof(ListViewSelectedItemBehavior), null, BindingMode.OneWay);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty ConverterProperty = BindableProperty.Create ("ConverterProperty", typeof(IValueConverter), typeof(ListViewSelectedItemBehavior), null, BindingMode.OneWay);
        public IValueConverter Converter
        {
            get { return (IValueConverter)GetValue(ConverterProperty); }
            set { SetValue(ConverterProperty, value); }
        }

        public ListView AssociatedObject { get; private set;}

        protected override void OnAttachedTo (ListView bindable)
        {
            base.OnAttachedTo (bindable);
            // Kept so OnBindingContextChanged can read the list's context; it is null again after
            // detaching.
            AssociatedObject = bindable;
            bindable.BindingContextChanged += Bindable_BindingContextChanged;
            bindable.ItemTapped += Bindable_ItemTapped;
        }

        void Bindable_BindingContextChanged (object sender, System.EventArgs e)
        {
            OnBindingContextChanged ();
        }

        void Bindable_ItemTapped (object sender, ItemTappedEventArgs e)
        {
            // A tap with no command bound does nothing, and the converter is not called.
            if (Command != null) {
                // The converter gets target type object, no parameter and no culture; without one,
                // the command receives the raw event args.
                var parameter = Converter == null ? e : Converter.Convert (e, typeof(object), null, null);
                Command.Execute (parameter);
            }
        }

        protected override void OnDetachingFrom (ListView bindable)
        {
            base.OnDetachingFrom (bindable);
            bindable.BindingContextChanged -= Bindable_BindingContextChanged;
            bindable.ItemTapped -= Bindable_ItemTapped;
            AssociatedObject = null;
        }

        protected override void OnBindingContextChanged ()
        {
            base.OnBindingContextChanged ();
            // Behaviors do not take the attached element's context on their own, so this copy is
            // what makes Command and Converter bindings work.
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
