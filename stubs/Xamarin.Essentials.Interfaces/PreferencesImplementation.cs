// Stand-in for Xamarin.Essentials.Interfaces' PreferencesImplementation (not served here): typed
// settings kept like Android's shared preferences, one file per shared name in the app's data folder:
// <Personal>/shared_prefs/<sharedName, or "default">.json, rewritten on each change. The file holds
// {"key": {"type": "string|bool|int|long|float|double|datetime", "value": "<invariant text>"}}.
// A read answers the default when the key is missing or holds another type; setting a null string
// removes the key. A file changed on disk by someone else is read again on the next access; a
// damaged file throws InvalidDataException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class PreferencesImplementation : IPreferences
    {
        private const string DefaultName = "default";

        // Shared by every instance, so two instances over one file see each other's writes.
        private static readonly object Lock = new object();
        private static readonly Dictionary<string, Table> Tables = new Dictionary<string, Table>();

        private readonly string _folder;

        public PreferencesImplementation()
        {
            var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            _folder = Path.Combine(personal, "shared_prefs");
        }

        public bool ContainsKey(string key) => ContainsKey(key, null);

        public bool ContainsKey(string key, string sharedName)
        {
            lock (Lock)
                return Open(sharedName).Values.ContainsKey(key);
        }

        public void Remove(string key) => Remove(key, null);

        public void Remove(string key, string sharedName)
        {
            lock (Lock)
            {
                var table = Open(sharedName);
                if (table.Values.Remove(key))
                    Save(table);
            }
        }

        public void Clear() => Clear(null);

        public void Clear(string sharedName)
        {
            lock (Lock)
            {
                var table = Open(sharedName);
                table.Values.Clear();
                Save(table);
            }
        }

        public string Get(string key, string defaultValue) => Read(key, defaultValue, null);
        public bool Get(string key, bool defaultValue) => Read(key, defaultValue, null);
        public int Get(string key, int defaultValue) => Read(key, defaultValue, null);
        public double Get(string key, double defaultValue) => Read(key, defaultValue, null);
        public float Get(string key, float defaultValue) => Read(key, defaultValue, null);
        public long Get(string key, long defaultValue) => Read(key, defaultValue, null);
        public DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, null);

        public string Get(string key, string defaultValue, string sharedName) => Read(key, defaultValue, sharedName);
        public bool Get(string key, bool defaultValue, string sharedName) => Read(key, defaultValue, sharedName);
        public int Get(string key, int defaultValue, string sharedName) => Read(key, defaultValue, sharedName);
        public double Get(string key, double defaultValue, string sharedName) => Read(key, defaultValue, sharedName);
        public float Get(string key, float defaultValue, string sharedName) => Read(key, defaultValue, sharedName);
        public long Get(string key, long defaultValue, string sharedName) => Read(key, defaultValue, sharedName);
        public DateTime Get(string key, DateTime defaultValue, string sharedName) => Read(key, defaultValue, sharedName);

        public void Set(string key, string value) => Write(key, value, null);
        public void Set(string key, bool value) => Write(key, value, null);
        public void Set(string key, int value) => Write(key, value, null);
        public void Set(string key, double value) => Write(key, value, null);
        public void Set(string key, float value) => Write(key, value, null);
        public void Set(string key, long value) => Write(key, value, null);
        /// <summary>
        /// A DateTime is kept under its own "datetime" type as round-trip text, so reading it with
        /// the long overload gives the default. Xamarin.Essentials instead stores a DateTime as a
        /// long made with ToBinary, which the long overload would return.
        /// </summary>
        public void Set(string key, DateTime value) => Write(key, value, null);

        public void Set(string key, string value, string sharedName) => Write(key, value, sharedName);
        public void Set(string key, bool value, string sharedName) => Write(key, value, sharedName);
        public void Set(string key, int value, string sharedName) => Write(key, value, sharedName);
        public void Set(string key, double value, string sharedName) => Write(key, value, sharedName);
        public void Set(string key, float value, string sharedName) => Write(key, value, sharedName);
        public void Set(string key, long value, string sharedName) => Write(key, value, sharedName);
        public void Set(string key, DateTime value, string sharedName) => Write(key, value, sharedName);

        private T Read<T>(string key, T defaultValue, string sharedName)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            lock (Lock)
                return Open(sharedName).Values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
        }

        private void Write(string key, object value, string sharedName)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            lock (Lock)
            {
                var table = Open(sharedName);
                if (value == null)
                {
                    if (!table.Values.Remove(key))
                        return;
                }
                else
                {
                    table.Values[key] = value;
                }
                Save(table);
            }
        }

        private sealed class Table
        {
            public string Path;
            public DateTime Stamp;
            public long Length;
            public Dictionary<string, object> Values = new Dictionary<string, object>();
        }

        private Table Open(string sharedName)
        {
            var name = string.IsNullOrEmpty(sharedName) ? DefaultName : sharedName;
            foreach (var bad in System.IO.Path.GetInvalidFileNameChars())
                name = name.Replace(bad, '_');
            var path = System.IO.Path.Combine(_folder, name + ".json");

            var file = new FileInfo(path);
            var stamp = file.Exists ? file.LastWriteTimeUtc : DateTime.MinValue;
            var length = file.Exists ? file.Length : -1;
            if (Tables.TryGetValue(path, out var table) && table.Stamp == stamp && table.Length == length)
                return table;

            table = new Table { Path = path, Stamp = stamp, Length = length };
            if (file.Exists)
                Load(table);
            Tables[path] = table;
            return table;
        }

        private static void Load(Table table)
        {
            try
            {
                using var document = JsonDocument.Parse(File.ReadAllBytes(table.Path));
                foreach (var property in document.RootElement.EnumerateObject())
                {
                    var type = property.Value.GetProperty("type").GetString();
                    var text = property.Value.GetProperty("value").GetString();
                    table.Values[property.Name] = Parse(type, text);
                }
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is KeyNotFoundException
                                      || e is InvalidOperationException || e is OverflowException)
            {
                // A damaged file is reported rather than silently dropped with the settings in it.
                throw new InvalidDataException($"Preferences file '{table.Path}' is not valid: {e.Message}", e);
            }
        }

        private static void Save(Table table)
        {
            if (table.Values.Count == 0)
            {
                File.Delete(table.Path);
            }
            else
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(table.Path));
                var temp = table.Path + ".tmp";
                using (var stream = File.Create(temp))
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    writer.WriteStartObject();
                    foreach (var pair in table.Values.OrderBy(p => p.Key, StringComparer.Ordinal))
                    {
                        var (type, text) = Format(pair.Value);
                        writer.WriteStartObject(pair.Key);
                        writer.WriteString("type", type);
                        writer.WriteString("value", text);
                        writer.WriteEndObject();
                    }
                    writer.WriteEndObject();
                }
                File.Move(temp, table.Path, overwrite: true);
            }

            var file = new FileInfo(table.Path);
            table.Stamp = file.Exists ? file.LastWriteTimeUtc : DateTime.MinValue;
            table.Length = file.Exists ? file.Length : -1;
        }

        private static (string Type, string Text) Format(object value)
        {
            var c = CultureInfo.InvariantCulture;
            return value switch
            {
                string s => ("string", s),
                bool b => ("bool", b ? "true" : "false"),
                int i => ("int", i.ToString(c)),
                long l => ("long", l.ToString(c)),
                float f => ("float", f.ToString("R", c)),
                double d => ("double", d.ToString("R", c)),
                DateTime t => ("datetime", t.ToString("o", c)),
                _ => throw new ArgumentException("Unsupported preference type " + value.GetType())
            };
        }

        private static object Parse(string type, string text)
        {
            var c = CultureInfo.InvariantCulture;
            return type switch
            {
                "string" => text,
                "bool" => bool.Parse(text),
                "int" => int.Parse(text, c),
                "long" => long.Parse(text, c),
                "float" => float.Parse(text, c),
                "double" => double.Parse(text, c),
                "datetime" => DateTime.Parse(text, c, DateTimeStyles.RoundtripKind),
                _ => throw new FormatException("Unknown preference type '" + type + "'")
            };
        }
    }
}
