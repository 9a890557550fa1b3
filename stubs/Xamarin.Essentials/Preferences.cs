// Stand-in for Xamarin.Essentials.Preferences: the app's key/value settings, kept in
// preferences.json in the folder that ESSENTIALS_DATA_DIR names (by default the user's
// local application data folder, under "Xamarin.Essentials").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object Sync = new object();

        public static string Get(string key, string defaultValue)
        {
            return Read(key) ?? defaultValue;
        }

        public static int Get(string key, int defaultValue)
        {
            var value = Read(key);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool Get(string key, bool defaultValue)
        {
            var value = Read(key);
            return value == null ? defaultValue : bool.Parse(value);
        }

        public static void Set(string key, string value)
        {
            Write(key, value);
        }

        public static void Set(string key, int value)
        {
            Write(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void Set(string key, bool value)
        {
            Write(key, value.ToString());
        }

        public static void Clear()
        {
            lock (Sync)
            {
                Save(new Dictionary<string, string>());
            }
        }

        private static string FilePath
        {
            get
            {
                // Every app run with the same folder shares this one file, unlike the platform
                // stores, which belong to a single app. Set ESSENTIALS_DATA_DIR to keep runs
                // apart.
                var folder = Environment.GetEnvironmentVariable("ESSENTIALS_DATA_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Xamarin.Essentials");
                }
                return Path.Combine(folder, "preferences.json");
            }
        }

        private static string Read(string key)
        {
            lock (Sync)
            {
                // Every Get reads and parses the whole file from disk again, so edits made to the
                // file by hand show up on the next read.
                return Load().TryGetValue(key, out var value) ? value : null;
            }
        }

        private static void Write(string key, string value)
        {
            lock (Sync)
            {
                var values = Load();
                // Like the platform stores, setting null removes the key.
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                Save(values);
            }
        }

        private static Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        private static void Save(Dictionary<string, string> values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }
    }
}
