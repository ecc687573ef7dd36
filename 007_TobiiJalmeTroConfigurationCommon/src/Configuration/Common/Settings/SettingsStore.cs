using System;
using System.Collections.Generic;
using System.IO;

namespace Tobii.JalmeTro.Configuration.Common.Settings
{
    /// <summary>
    /// The names of the settings that the configuration tools share.
    /// </summary>
    public static class CommonSettings
    {
        /// <summary>
        /// The culture of the user interface, such as "sv-SE"; empty for the system's.
        /// </summary>
        public const string CultureInfo = "CultureInfo";
    }

    /// <summary>
    /// The settings of the program, by name.
    /// </summary>
    public class SettingsStore
    {
        public static readonly SettingsStore Instance = new SettingsStore();

        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>
        /// The value of the setting as the given type; default(T) when the setting is missing.
        /// </summary>
        public T GetValueOrDefault<T>(string name)
        {
            string value;
            lock (_values)
            {
                if (!_values.TryGetValue(name, out value))
                {
                    return default(T);
                }
            }

            return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        internal void Load(IEnumerable<KeyValuePair<string, string>> values)
        {
            lock (_values)
            {
                _values.Clear();
                foreach (var value in values)
                {
                    _values[value.Key] = value.Value;
                }
            }
        }
    }

    /// <summary>
    /// Reads the settings file: Settings.txt beside the program, a line "Name=Value" for each
    /// setting; empty lines and lines starting with '#' are skipped.
    /// </summary>
    public static class SettingsStorageHandler
    {
        public static string SettingsFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.txt"); }
        }

        /// <summary>
        /// Replaces the store's settings with those of the file; without a file the store is empty.
        /// </summary>
        public static void ReadSettingsFromFile(SettingsStore store)
        {
            var values = new List<KeyValuePair<string, string>>();
            if (File.Exists(SettingsFilePath))
            {
                foreach (string line in File.ReadAllLines(SettingsFilePath))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0 && !line.StartsWith("#", StringComparison.Ordinal))
                    {
                        values.Add(new KeyValuePair<string, string>(line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim()));
                    }
                }
            }

            store.Load(values);
        }
    }
}
