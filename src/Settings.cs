using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace VKApp
{
    public static class Settings
    {
        private const string SettingsPrefix = "settings_";

        private static readonly string SettingsDefault = string.Empty;

        #region Setting Constants

        /// <summary>
        /// Sets the lyrics font size
        /// </summary>
        public static double FontSize
        {
            get { return Get<double>(20); }
            set { Set(value); }
        }

        /// <summary>
        /// Sets the lyrics font color
        /// </summary>
        public static double Hue
        {
            get { return Get<double>(10); }
            set { Set(value); }
        }

        /// <summary>
        /// Sets the background color
        /// </summary>
        public static Color BGColor
        {
            get { return Color.FromHex(Get(Color.Gray.ToHex())); }
            set { Set(value.ToHex()); }
        }

        public static string BGImage
        {
            get { return Get<string>("BGImage4.jpg"); }
            set { Set(value); }
        }

        /// <summary>
        /// Whether EULA was already accepted or not
        /// </summary>
        public static bool ContractAcceptedBool
        {
            get { return Get<bool>(false); }
            set { Set(value); }
        }

        #endregion

        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        /// <summary>
        /// Get a value from the app's settings
        /// </summary>
        /// <param name="def">Default value</param>
        /// <param name="key">Name of value</param>
        /// <returns>Value from Storage</returns>
        public static T Get<T>(T def, [CallerMemberName]string key = "")
        {
            return AppSettings.GetValueOrDefault(SettingsPrefix + key, def);
        }

        /// <summary>
        /// Sets a value in the app's settings
        /// </summary>
        /// <param name="val">The value to set.</param>
        /// <param name="key">The key.</param>
        public static void Set<T>(T val, [CallerMemberName]string key = "")
        {
            AppSettings.AddOrUpdateValue(SettingsPrefix + key, val);
        }
    }
}
