/*
 * Code-behind for a search screen with a row of tab views and an animated indicator that slides
 * under the selected tab. Tapping a tab sends its index in TabGrid to the view model's
 * SelectTabCommand, then moves the indicator to it. The first layout pass only moves the indicator
 * to the first tab. The selectedTab field is shared by layout, resize and left/right moves. A size
 * change switches the page between portrait and landscape arrangements and then repositions the
 * indicator after a delay.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using VKApp.ViewModels;
using Xamarin.Forms;


namespace VKApp
{
    public partial class SearchPage : ContentPage
    {
        private SearchViewModel viewModel;
        /// <summary>
        /// Last size handled by OnSizeAllocated; starting at 0 means the first allocation with a
        /// nonzero size applies the orientation setup.
        /// </summary>
        private double width = 0;
        private double height = 0;
        /// <summary>
        /// Null until the first layout pass picks the first tab.
        /// </summary>
        private View selectedTab;

        public SearchPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            viewModel = new SearchViewModel(Navigation);
            BindingContext = viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The contract is offered on each appearance until the setting records acceptance.
            if (!Settings.ContractAcceptedBool)
            {
                await viewModel.ShowContract();
            }
        }

        protected void Clear_Tapped(object sender, EventArgs e)
        {
            SearchEntry.Text = string.Empty;
            // Runs the search again after the entry has been emptied.
            viewModel.SearchCommand.Execute(null);
        }

        private void TabLabe_Tapped(object sender, System.EventArgs e)
        {
            // IndexOf gives -1 when the sender is not a direct child of TabGrid, and that -1 still
            // reaches the command.
            var index = TabGrid.Children.IndexOf(sender as View);
            viewModel.SelectTabCommand.Execute(index);
            MoveIndicator(sender as View);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);

            // Runs only before any tab is chosen, so later layout passes keep the current
            // selection.
            if (selectedTab == null)
            {
                MoveIndicator(TabGrid.Children[0]);
            }
        }

        private async void MoveIndicator(View view)
        {
            try
            {
                selectedTab = view;

                // A tab with no width yet is not laid out, so the slide is skipped; Relayout
                // retries after a resize.
                if (selectedTab.Bounds.Width > 0)
                {
                    // Keeps the indicator's Y and height and takes the tab's X and width; a tab at
                    // X 120, width 80 moves it there over 200 ms.
                    var newBounds = new Rectangle(selectedTab.Bounds.X, TabIndicator.Y, selectedTab.Bounds.Width, TabIndicator.Height);
                    await TabIndicator.LayoutTo(newBounds, 200, Easing.CubicInOut);
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // IsYes is true only for the child equal to selectedTab, switching every other
                    // tab's image off.
                    foreach (StackLayout tabStack in TabGrid.Children)
                    {
                        (tabStack.Children[0] as ToggleImage).IsYes = tabStack.Equals(selectedTab);
                    }
                });

                TabStack.ForceLayout();
            }
            catch { }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (this.width != width || this.height != height)
            {
                this.width = width;
                this.height = height;

                // A square size counts as landscape.
                var isPortrait = width < height;
                var isIOS = Device.OS == TargetPlatform.iOS;

                StatusBarPlaceHolder.IsVisible = (isPortrait && isIOS);
                TabStack.HorizontalOptions = isPortrait ? LayoutOptions.FillAndExpand : LayoutOptions.End;
                TabStack.VerticalOptions = isPortrait ? LayoutOptions.Start : LayoutOptions.End;
                TabGrid.VerticalOptions = isPortrait ? LayoutOptions.Start : LayoutOptions.CenterAndExpand;
                SearchStack.Orientation = isPortrait ? StackOrientation.Vertical : StackOrientation.Horizontal;
                SearchStack2.Padding = isPortrait ? new Thickness(15, 10, 15, 10) : new Thickness(10, 2, 0, 2);
                SearchStack3.Padding = isPortrait ? new Thickness(10, 5, 10, 5) : new Thickness(2, 2, 7, 2);
                SearchStack3.BackgroundColor = isPortrait ? Color.White : Color.Black;
                ImageIcon.Source = ImageSource.FromFile(isPortrait ? "ic_dark_logo.png" : "ic_light_logo.png");

                Relayout();
            }
        }

        private async void Relayout()
        {
            // Waits for the new layout so the tab bounds used by MoveIndicator are current.
            await Task.Delay(500);

            MoveIndicator(selectedTab);
        }

        private void MoveIndicatorToTheLeft()
        {
            var index = TabGrid.Children.IndexOf(selectedTab);

            // At the first tab, index 0, there is nothing further left, so nothing happens.
            if (index > 0)
            {
                TabLabe_Tapped(TabGrid.Children[index - 1], EventArgs.Empty);
            }
        }

        private void MoveIndicatorToTheRight()
        {
            var index = TabGrid.Children.IndexOf(selectedTab);

            // If selectedTab is not found, index is -1 and this moves to tab 0.
            if (index < TabGrid.Children.Count - 1)
            {
                TabLabe_Tapped(TabGrid.Children[index + 1], EventArgs.Empty);
            }
        }
    }
}
