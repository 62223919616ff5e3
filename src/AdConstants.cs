/*
 * Supplies the ad unit identifiers for banner and interstitial ads, each kept separately for iOS
 * and Android. The three unsuffixed properties (song player banner, list banner, after-song
 * interstitial) check Device.OS on every read and return the matching platform value, so callers
 * can use one name on any device. The platform-specific getters each return a fixed string
 * literal, and nothing in the class caches or changes them at run time.
 */
using Xamarin.Forms;

namespace VKApp
{
    public static class AdConstants
    {
        public static string SongPlayerBannerIOS
        {
            get
            {
                return "YOUR_SONG_PLAYER_BANNER_IOS_AD_UNIT_ID";
            }
        }
        public static string ListBannerIOS
        {
            get
            {
                return "YOUR_LIST_BANNER_IOS_AD_UNIT_ID";
            }
        }
        public static string AfterSongInterIOS
        {
            get
            {
                return "YOUR_AFTER_SONG_INTERSTITIAL_IOS_AD_UNIT_ID";
            }
        }
        public static string AfterSongInterDroid
        {
            get
            {
                return "YOUR_AFTER_SONG_INTERSTITIAL_ANDROID_AD_UNIT_ID";
            }
        }
        public static string SongPlayerBannerDroid
        {
            get
            {
                return "YOUR_SONG_PLAYER_BANNER_ANDROID_AD_UNIT_ID";
            }
        }
        public static string ListBannerDroid
        {
            get
            {
                return "YOUR_LIST_BANNER_ANDROID_AD_UNIT_ID";
            }
        }
        public static string SongPlayerBanner
        {
            get
            {
                // Only iOS takes the first branch; every other target platform gets the Android
                // identifier.
                if (Device.OS == TargetPlatform.iOS)
                {
                    return SongPlayerBannerIOS;
                }
                else
                {
                    return SongPlayerBannerDroid;
                }
            }
        }
        public static string AfterSongInter
        {
            get
            {
                // Same rule as the banner: iOS gets the iOS interstitial, anything else the
                // Android one.
                if (Device.OS == TargetPlatform.iOS)
                {
                    return AfterSongInterIOS;
                }
                else
                {
                    return AfterSongInterDroid;
                }
            }
        }
        public static string ListBanner
        {
            get
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    return ListBannerIOS;
                }
                else
                {
                    return ListBannerDroid;
                }
            }
        }
    }
}
