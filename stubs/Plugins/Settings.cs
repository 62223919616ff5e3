// Stand-in for the Xam.Plugins.Settings package, which no registry serves here: the values are
// kept, one a line, in a file under LocalApplicationData, so they last from one start to the next.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public class FileSettings : ISettings
    {
        static readonly object locker = new object();

        static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "VKApp.settings"); }
        }

        static Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath))
            {
                return new Dictionary<string, string>();
            }
            return File.ReadAllLines(FilePath).Select(line => line.Split('='))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => Uri.UnescapeDataString(pair[1]));
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (locker)
            {
                string value;
                if (!Read().TryGetValue(key, out value))
                {
                    return defaultValue;
                }
                // Types that Convert.ChangeType cannot make from a string, such as Guid, throw
                // here, where the Settings plugin stores and reads Guid values.
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (locker)
            {
                var values = Read();
                values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
                File.WriteAllLines(FilePath, values.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));
                return true;
            }
        }
    }

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }
}
