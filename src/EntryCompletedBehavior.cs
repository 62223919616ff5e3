/*
 * Lets XAML bind a command to an Entry's Completed event, which the entry raises when the user
 * finishes input, for example by pressing Return. The behavior keeps the entry it is attached to
 * and mirrors that entry's BindingContext into itself, so a Command binding declared on the
 * behavior resolves against the same object as the entry's own bindings. Detaching removes both
 * handlers and clears the stored entry.
 */
using Xamarin.Forms;
using System.Windows.Input;
using System;

namespace VKApp
{
    public class EntryCompletedBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create ("CommandProperty", typeof(ICommand), typeof(EntryCompletedBehavior), null, BindingMode.OneWay);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public Entry AssociatedObject { get; private set;}

        protected override void OnAttachedTo (Entry bindable)
        {
            base.OnAttachedTo (bindable);
            AssociatedObject = bindable;
            bindable.BindingContextChanged += Bindable_BindingContextChanged;
            bindable.Completed += Bindable_Completed;
        }

        void Bindable_BindingContextChanged (object sender, System.EventArgs e)
        {
            OnBindingContextChanged ();
        }

        void Bindable_Completed (object sender, System.EventArgs e)
        {
            // Execute receives null as its parameter, and CanExecute is never consulted before it
            // runs.
            if (Command != null) {
                Command.Execute(null);
            }
        }

        protected override void OnDetachingFrom (Entry bindable)
        {
            base.OnDetachingFrom (bindable);
            bindable.BindingContextChanged -= Bindable_BindingContextChanged;
            bindable.Completed -= Bindable_Completed;
            AssociatedObject = null;
        }

        protected override void OnBindingContextChanged ()
        {
            base.OnBindingContextChanged ();
            // Relies on AssociatedObject, which is set only between attach and detach.
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
