/*
 * Declares a banner ad view that has no content or drawing of its own; it only carries its
 * settings as bindable properties so they can be set or bound from XAML and read for
 * platform-specific display. The settings are the ad unit id, a large-size flag and a
 * hide-while-loading flag, which default to an empty string, false and false.
 */
using System;
using Xamarin.Forms;

namespace VKApp
{
    public class GoogleBannerAd : View
    {
        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }

        public bool IsLarge
        {
            get { return (bool)GetValue(IsLargeProperty); }
            set { SetValue(IsLargeProperty, value); }
        }

        public bool HideWhenLoading
        {
            get { return (bool)GetValue(HideWhenLoadingProperty); }
            set { SetValue(HideWhenLoadingProperty, value); }
        }

        /// <summary>
        /// The registered names end in "Property", so property change notifications for these carry
        /// those names rather than the CLR property names.
        /// </summary>
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create("AdUnitIdProperty", typeof(string), typeof(GoogleBannerAd),String.Empty, BindingMode.OneWay);
        public static readonly BindableProperty IsLargeProperty = BindableProperty.Create("IsLargeProperty", typeof(bool), typeof(GoogleBannerAd), false, BindingMode.OneWay);

        public static readonly BindableProperty HideWhenLoadingProperty = BindableProperty.Create("HideWhenLoadingProperty", typeof(bool), typeof(GoogleBannerAd), false, BindingMode.OneWay);

        public GoogleBannerAd() : base()
        {
        }
    }
}
