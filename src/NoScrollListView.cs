/*
 * List view that never keeps a selection: each selection sends a TappedOutsideSettings message,
 * then clears SelectedItem.
 */
using Xamarin.Forms;

namespace VKApp
{
    public class NoScrollListView : ListView
    {
        public NoScrollListView()
        {
            ItemSelected += NoScrollListView_ItemSelected;            
        }

        void NoScrollListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            MessagingCenter.Send<object>(this, "TappedOutsideSettings");
            // Clearing raises ItemSelected again with a null item, which skips the reset.
            if (e.SelectedItem != null)
                SelectedItem = null;
        }
    }
}
