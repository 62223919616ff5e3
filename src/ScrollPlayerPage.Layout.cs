/*
 * Builds the scroll player's layout in code. A root grid, whose colour and image bind to the view
 * model, holds a stack with: an iOS-only status bar spacer, a toolbar, a bottom timer bar, one
 * grid cell where the lyrics list and four hidden settings panels overlap, and a banner ad.
 * Toolbar icons call the page's Tapped handlers to switch panels, and the panel sliders bind
 * two-way to view-model settings.
 */
using Xamarin.Forms;

namespace VKApp
{
    public partial class ScrollPlayerPage : ContentPage
    {
        private void InitializeComponent()
        {
            var msToString = new IntMSToTimeString();

            var bgSelectorBase = new Style(typeof(View))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 50d }
                }
            };

            var bgSelectorImage = new Style(typeof(Image))
            {
                BasedOn = bgSelectorBase,
                Setters =
                {
                    new Setter { Property = Image.AspectProperty, Value = Aspect.AspectFill }
                }
            };

            var settingsStackLayout = new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(5, 10, 5, 10) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#99FFFFFF") },
                    new Setter { Property = VisualElement.IsVisibleProperty, Value = false },
                    new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start }
                }
            };

            Resources = new ResourceDictionary
            {
                { "MSToString", msToString },
                { "BGSelectorBase", bgSelectorBase },
                { "BGSelectorImage", bgSelectorImage },
                { "SettingsStackLayout", settingsStackLayout }
            };

            var rootGrid = new Grid();
            rootGrid.SetBinding(VisualElement.BackgroundColorProperty, "BGColor");

            var backgroundImage = new Image { Aspect = Aspect.AspectFill };
            backgroundImage.SetBinding(Image.SourceProperty, "BGImage");
            rootGrid.Children.Add(backgroundImage);

            var mainStack = new StackLayout { Spacing = 0 };

            StatusBarPlaceHolder = new BoxView
            {
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.White,
                IsVisible = new OnPlatform<bool> { iOS = true, Android = false, WinPhone = false }
            };
            mainStack.Children.Add(StatusBarPlaceHolder);

            // Top toolbar
            var toolbar = new StackLayout
            {
                Padding = new Thickness(10, 7, 10, 7),
                IsVisible = true,
                Style = settingsStackLayout
            };

            toolbar.Children.Add(new Label
            {
                Font = Font.SystemFontOfSize(NamedSize.Large, FontAttributes.Bold),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Videoke King",
                VerticalOptions = LayoutOptions.Center
            });

            var cmdFav = new ImageButton();
            cmdFav.SetBinding(ImageButton.CommandProperty, "SetFavCommand");
            cmdFav.SetBinding(Image.SourceProperty, "FavSource");
            toolbar.Children.Add(cmdFav);

            var cmdChangeBackground = new ImageButton { Source = "ic_action_image.png" };
            cmdChangeBackground.Tapped += Background_Tapped;
            toolbar.Children.Add(cmdChangeBackground);

            var cmdChangeColor = new ImageButton { Source = "ic_action_format_color_text.png" };
            cmdChangeColor.Tapped += FontColor_Tapped;
            toolbar.Children.Add(cmdChangeColor);

            var cmdChangeFont = new ImageButton { Source = "ic_action_text_fields.png" };
            cmdChangeFont.Tapped += Font_Tapped;
            toolbar.Children.Add(cmdChangeFont);

            var cmdChangeTiming = new ImageButton { Source = "ic_action_timer.png" };
            cmdChangeTiming.Tapped += Time_Tapped;
            toolbar.Children.Add(cmdChangeTiming);

            toolbar.Children.Add(new BoxView
            {
                VerticalOptions = LayoutOptions.Fill,
                WidthRequest = 1,
                Color = Color.FromHex("#999999")
            });

            stkInlineTimer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            stkInlineTimer.Children.Add(CreateTimeLabel("CurrentPosition", msToString));
            stkInlineTimer.Children.Add(CreateSlashLabel());
            stkInlineTimer.Children.Add(CreateTimeLabel("Duration", msToString));
            toolbar.Children.Add(stkInlineTimer);

            var stopTap = new TapGestureRecognizer();
            stopTap.SetBinding(TapGestureRecognizer.CommandProperty, "StopCommand");
            var stopButton = new ContentView
            {
                Padding = new Thickness(15, 5, 15, 5),
                BackgroundColor = Color.FromHex("#AAAAAA"),
                Content = new Image { Source = "ic_action_stop.png" }
            };
            stopButton.GestureRecognizers.Add(stopTap);
            toolbar.Children.Add(stopButton);

            mainStack.Children.Add(toolbar);

            // Bottom timer bar
            stkBottomTimer = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 2),
                BackgroundColor = new Color(1, 1, 1, 0.6),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start
            };
            stkBottomTimer.Children.Add(new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            });
            stkBottomTimer.Children.Add(CreateTimeLabel("CurrentPosition", msToString));
            stkBottomTimer.Children.Add(CreateSlashLabel());
            stkBottomTimer.Children.Add(CreateTimeLabel("Duration", msToString));
            mainStack.Children.Add(stkBottomTimer);

            // Lyrics and settings panels
            var contentGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };

            lvLines = new NoScrollListView
            {
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Header = new BoxView { HeightRequest = 100, Color = Color.Transparent },
                Footer = new BoxView { HeightRequest = 100, Color = Color.Transparent },
                ItemTemplate = new DataTemplate(typeof(LyricsCell))
            };
            lvLines.SetBinding(ListView.ItemsSourceProperty, "SongLines");
            contentGrid.Children.Add(lvLines);

            // Lyrics timing
            stkTiming = new StackLayout { Style = settingsStackLayout };
            stkTiming.Children.Add(new Label { Text = "Lyrics Timing", VerticalOptions = LayoutOptions.Center });
            sldTiming = new Slider
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Maximum = 10,
                Minimum = -10,
                VerticalOptions = LayoutOptions.Center
            };
            sldTiming.SetBinding(Slider.ValueProperty, new Binding("LyricsOffset", BindingMode.TwoWay));
            stkTiming.Children.Add(sldTiming);
            stkTiming.Children.Add(CreateSliderValueLabel(sldTiming));
            contentGrid.Children.Add(stkTiming);

            // Font color
            stkFontColor = new StackLayout { Style = settingsStackLayout };
            stkFontColor.Children.Add(new Label { Text = "Font Color", VerticalOptions = LayoutOptions.Center });
            sldHue = new Slider
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Maximum = 100,
                Minimum = 0,
                VerticalOptions = LayoutOptions.Center
            };
            sldHue.SetBinding(Slider.ValueProperty, new Binding("FontHue", BindingMode.TwoWay));
            stkFontColor.Children.Add(sldHue);
            var boxColor = new BoxView { HeightRequest = 30, WidthRequest = 30 };
            boxColor.SetBinding(BoxView.ColorProperty, "FontColor");
            stkFontColor.Children.Add(boxColor);
            contentGrid.Children.Add(stkFontColor);

            // Background image
            stkBGImage = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Style = settingsStackLayout
            };
            stkBGImage.Children.Add(new Label { Text = "Background Image", VerticalOptions = LayoutOptions.Center });

            var bgChoices = new StackLayout
            {
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal
            };
            bgChoices.Children.Add(CreateBackgroundButton("BGImage1.jpg", bgSelectorImage));
            bgChoices.Children.Add(CreateBackgroundButton("BGImage2.jpg", bgSelectorImage));
            bgChoices.Children.Add(CreateBackgroundButton("BGImage3.jpg", bgSelectorImage));
            bgChoices.Children.Add(CreateBackgroundButton("BGImage4.jpg", bgSelectorImage));

            var colorChoice = new BoxView
            {
                Style = bgSelectorBase,
                Color = Color.Gray
            };
            var colorTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            colorTap.SetBinding(TapGestureRecognizer.CommandProperty, "ChangeBGCommand");
            colorTap.CommandParameter = "Color";
            colorChoice.GestureRecognizers.Add(colorTap);
            bgChoices.Children.Add(colorChoice);

            stkBGImage.Children.Add(bgChoices);
            contentGrid.Children.Add(stkBGImage);

            // Font size
            stkFontSize = new StackLayout { Style = settingsStackLayout };
            stkFontSize.Children.Add(new Label { Text = "Font Size", VerticalOptions = LayoutOptions.Center });
            sldFontSize = new Slider
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Maximum = 40,
                Minimum = 10,
                VerticalOptions = LayoutOptions.Center
            };
            sldFontSize.SetBinding(Slider.ValueProperty, new Binding("FontSize", BindingMode.TwoWay));
            stkFontSize.Children.Add(sldFontSize);
            stkFontSize.Children.Add(CreateSliderValueLabel(sldFontSize));
            contentGrid.Children.Add(stkFontSize);

            mainStack.Children.Add(contentGrid);

            var adView = new GoogleBannerAd
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            adView.SetBinding(GoogleBannerAd.AdUnitIdProperty, "SongPlayerBanner");
            adView.SetValue(GoogleBannerAd.HideWhenLoadingProperty, true);
            mainStack.Children.Add(adView);

            rootGrid.Children.Add(mainStack);

            Content = rootGrid;
        }

        private static Label CreateTimeLabel(string path, IValueConverter converter)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalOptions = LayoutOptions.Center
            };
            label.SetBinding(Label.TextProperty, new Binding(path, converter: converter));
            return label;
        }

        private static Label CreateSlashLabel()
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "/",
                VerticalOptions = LayoutOptions.Center
            };
        }

        private static Label CreateSliderValueLabel(Slider slider)
        {
            var label = new Label
            {
                BindingContext = slider,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50
            };
            // The label's context is the slider itself, so it shows the slider's live value with
            // two decimals: 3.5 shows as "3.50".
            label.SetBinding(Label.TextProperty, new Binding("Value", stringFormat: "{0:0.00}"));
            return label;
        }

        private static ImageButton CreateBackgroundButton(string imageName, Style style)
        {
            var button = new ImageButton();
            button.SetBinding(ImageButton.CommandProperty, "ChangeBGCommand");
            button.SetValue(ImageButton.CommandParameterProperty, imageName);
            button.Source = imageName;
            button.Style = style;
            return button;
        }
    }
}
