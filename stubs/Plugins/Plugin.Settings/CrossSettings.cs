// Stand-in for the Plugin.Settings package (not served here): the app's settings store, kept in a
// JSON-like file of key=value lines beside the program, so a value survives a restart as on the phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings(Path.Combine(AppContext.BaseDirectory, "settings.txt"));
    }

    public class FileSettings : ISettings
    {
        readonly string _path;
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public FileSettings(string path)
        {
            _path = path;
            if (File.Exists(path))
                foreach (var line in File.ReadAllLines(path).Where(l => l.Contains("=")))
                    _values[line.Substring(0, line.IndexOf('='))] = Uri.UnescapeDataString(line.Substring(line.IndexOf('=') + 1));
        }

        /// <summary>
        /// fileName is ignored here, so every key shares the one settings.txt; in the real plugin
        /// it names a separate preferences store on the phone.
        /// </summary>
        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value, string fileName = null)
        {
            lock (_values)
            {
                _values[key] = value ?? string.Empty;
                File.WriteAllLines(_path, _values.Select(v => v.Key + "=" + Uri.EscapeDataString(v.Value)));
            }
            return true;
        }
    }
}
