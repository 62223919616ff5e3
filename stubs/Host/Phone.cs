// A stand-in for the phone: it starts the real App as a phone's launcher does, does what a
// renderer does for each element it shows, prints the top page and acts on a user's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VKApp.Host
{
    public class Phone
    {
        /// <summary>
        /// The screen size is fixed at 360 by 640 here, and "rotate" only swaps the two; a real
        /// device reports its own size and raises size changes itself.
        /// </summary>
        public static double Width = 360;
        public static double Height = 640;

        readonly List<Action<string>> actions = new List<Action<string>>();
        Page top;

        public App App { get; private set; }

        public Page Top => top;

        /// <summary>
        /// Registers the platform's services and devices, creates the App, starts it, lays out its
        /// MainPage and sends Appearing to the top page.
        /// </summary>
        public static Phone Boot()
        {
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IMediaPlayer, MediaPlayer>();
            Width = 360;
            Height = 640;

            var phone = new Phone();
            phone.App = new App();
            phone.App.DescendantAdded += (sender, e) => Enable(e.Element);
            Enable(phone.App.MainPage);
            var navigation = (NavigationPage)phone.App.MainPage;
            navigation.Pushed += (sender, e) => phone.TopChanged();
            navigation.Popped += (sender, e) => phone.TopChanged();
            phone.App.SendStart();
            phone.TopChanged();
            return phone;
        }

        /// <summary>
        /// On a device, renderers set IsPlatformEnabled as they attach to each element. Here, every
        /// element in the tree, and each one added later, gets it at once.
        /// </summary>
        static void Enable(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Enable(child);
            }
        }

        void TopChanged()
        {
            var page = ((NavigationPage)App.MainPage).CurrentPage;
            if (page == top)
            {
                return;
            }
            top?.SendDisappearing();
            top = page;
            Layout();
            page.SendAppearing();
        }

        void Layout()
        {
            // The page is laid out only when the top page changes or on "rotate", not after every
            // change to the tree as a device would do.
            App.MainPage.Layout(new Rectangle(0, 0, Width, Height));
        }

        /// <summary>
        /// Acts on one command line; false ends the program.
        /// </summary>
        public bool Run(string command)
        {
            var words = (command ?? "quit").Trim().Split(new[] { ' ' }, 3);
            int number;
            switch (words[0])
            {
                case "quit":
                    return false;
                case "back":
                    App.MainPage.Navigation.PopAsync();
                    break;
                case "rotate":
                    var width = Width;
                    Width = Height;
                    Height = width;
                    Layout();
                    break;
                case "tap":
                case "type":
                case "slide":
                    if (words.Length > 1 && int.TryParse(words[1], out number) && number > 0 && number <= actions.Count)
                    {
                        actions[number - 1](words.Length > 2 ? words[2] : "");
                    }
                    else
                    {
                        Console.WriteLine("No such number: " + command);
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// The top page's visible elements in tree order; what a user can act on carries a number.
        /// </summary>
        public string Screen()
        {
            for (int tries = 0; ; tries++)
            {
                try
                {
                    actions.Clear();
                    return string.Join(Environment.NewLine, Print(top));
                }
                catch (Exception) when (tries < 5)
                {
                    // The app changed the tree while it was read; read it again.
                    Thread.Sleep(20);
                }
            }
        }

        /// <summary>
        /// Prints the screen once the app has settled: the same for about half a second, or
        /// after about three seconds.
        /// </summary>
        public string Settle()
        {
            var screen = Screen();
            for (int same = 0, i = 0; same < 3 && i < 20; i++)
            {
                Thread.Sleep(150);
                var next = Screen();
                same = next == screen ? same + 1 : 0;
                screen = next;
            }
            return screen;
        }

        List<string> Print(Element element)
        {
            var lines = new List<string>();
            var visual = element as VisualElement;
            if (visual != null && (!visual.IsVisible || visual.Opacity == 0))
            {
                return lines;
            }
            switch (element)
            {
                case Label label:
                    lines.Add(label.FormattedText == null ? label.Text : string.Concat(label.FormattedText.Spans.Select(span =>
                        span.TextColor == label.TextColor ? span.Text : "«" + span.Text + "»")));
                    break;
                case Entry entry:
                    lines.Add(Act(text => { entry.Text = text; entry.SendCompleted(); }) + "entry: " + (string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text));
                    break;
                case Slider slider:
                    lines.Add(Act(text => slider.Value = double.Parse(text, CultureInfo.InvariantCulture)) + "slider: " + slider.Value.ToString("0.##", CultureInfo.InvariantCulture));
                    break;
                case Image image:
                    var file = (image.Source as FileImageSource)?.File;
                    if (!string.IsNullOrEmpty(file))
                    {
                        lines.Add("image: " + file);
                    }
                    break;
                case ListView list:
                    int row = 0;
                    foreach (Cell cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems.ToList())
                    {
                        int index = row++;
                        var content = cell is ViewCell viewCell ? Print(viewCell.View) : new List<string>();
                        lines.Add(Act(text => list.NotifyRowTapped(index, cell)) + "row: " + string.Join(" | ", content.Where(line => !string.IsNullOrEmpty(line))));
                    }
                    return lines;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                lines.AddRange(Print(child));
            }
            var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null)
            {
                var view = (View)element;
                return new List<string> { Act(text => tap.SendTapped(view)) + "tap: " + string.Join(" | ", lines.Where(line => !string.IsNullOrEmpty(line))) };
            }
            return lines.Where(line => !string.IsNullOrEmpty(line)).ToList();
        }

        string Act(Action<string> action)
        {
            actions.Add(action);
            return "[" + actions.Count + "] ";
        }
    }
}
