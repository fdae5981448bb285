/*
 * Keeps preferences in memory only, as named tables of key/value pairs, behind the same interface
 * the app uses for device preferences. Every read, write, clear and remove first resolves its
 * table through Table, which creates an empty concurrent table the first time a shared name is
 * seen. Overloads without a sharedName all use the table stored under the empty name. Getters do
 * no conversion: they return the stored value only when its runtime type matches the requested
 * type exactly, and otherwise return the caller's default. Nothing is written to disk, so all
 * values are lost when the instance is discarded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using PelnoRio.Core.Adapters;
using Xamarin.Essentials.Interfaces;

namespace PelnoRio.Core.Helpers
{
    using MvvmCross;

    [Preserve(AllMembers = true)]
    public class InMemorySettings : IInMemorySettings, IPreferences
    {
        /// <summary>
        /// Maps each shared name to its table. It is a plain Dictionary, so it must only be read or
        /// changed while holding _lock.
        /// </summary>
        private readonly IDictionary<string, IDictionary<string, object>> _tables;

        /// <summary>
        /// Guards only the outer _tables map; the inner tables are concurrent dictionaries and need
        /// no lock of their own.
        /// </summary>
        private readonly object _lock = new object();

        public InMemorySettings()
        {
            _tables = new Dictionary<string, IDictionary<string, object>>();
        }

        /// <summary>
        /// Returns the same table object for every call with the same name. Even a read or Clear on
        /// an unknown name leaves an empty table registered. A null name cannot be used, because a
        /// Dictionary rejects null keys.
        /// </summary>
        private IDictionary<string, object> Table(string sharedName = "")
        {
            // The lock covers only finding or creating a table; reads and writes on the returned
            // concurrent dictionary happen after it is released.
            lock (_lock)
            {
                if (!_tables.ContainsKey(sharedName))
                {
                    _tables[sharedName] = new ConcurrentDictionary<string, object>();
                }

                return _tables[sharedName];
            }
        }

        public void Clear()
        {
            // Empties the default table but keeps it registered, so later calls reuse the same
            // object.
            Table("").Clear();
        }

        public void Clear(string sharedName)
        {
            Table(sharedName).Clear();
        }

        public bool ContainsKey(string key)
        {
            return Table("").ContainsKey(key);
        }

        public bool ContainsKey(string key, string sharedName)
        {
            return Table(sharedName).ContainsKey(key);
        }

        public string Get(string key, string defaultValue)
        {
            // A key can hold null after Set(key, (string)null); the "as string ?? defaultValue"
            // step then returns defaultValue, exactly as if the key were missing.
            if (!Table("").TryGetValue(key, out var value)) return defaultValue;
            return value as string ?? defaultValue;
        }

        public bool Get(string key, bool defaultValue)
        {
            // The pattern match checks the exact boxed type. After Set("n", 5L), Get("n", 0)
            // returns 0, because a boxed long is not an int.
            return Table("").TryGetValue(key, out var value) && value is bool result ? result : defaultValue;
        }

        public int Get(string key, int defaultValue)
        {
            return Table("").TryGetValue(key, out var value) && value is int result ? result : defaultValue;
        }

        public double Get(string key, double defaultValue)
        {
            return Table("").TryGetValue(key, out var value) && value is double result ? result : defaultValue;
        }

        public float Get(string key, float defaultValue)
        {
            return Table("").TryGetValue(key, out var value) && value is float result ? result : defaultValue;
        }

        public long Get(string key, long defaultValue)
        {
            return Table("").TryGetValue(key, out var value) && value is long result ? result : defaultValue;
        }

        public string Get(string key, string defaultValue, string sharedName)
        {
            // Same rule as the default-table string getter: a missing key, a null value or a
            // non-string value all return defaultValue.
            if (!Table(sharedName).TryGetValue(key, out var value)) return defaultValue;
            return value as string ?? defaultValue;
        }

        public bool Get(string key, bool defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var value) && value is bool result ? result : defaultValue;
        }

        public int Get(string key, int defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var value) && value is int result ? result : defaultValue;
        }

        public double Get(string key, double defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var value) && value is double result ? result : defaultValue;
        }

        public float Get(string key, float defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var value) && value is float result ? result : defaultValue;
        }

        public long Get(string key, long defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var value) && value is long result ? result : defaultValue;
        }

        public DateTime Get(string key, DateTime defaultValue)
        {
            // The DateTime is stored boxed and comes back unchanged, Kind included, with no
            // time-zone handling.
            return Table("").TryGetValue(key, out var value) && value is DateTime result ? result : defaultValue;
        }

        public DateTime Get(string key, DateTime defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var value) && value is DateTime result ? result : defaultValue;
        }

        public void Remove(string key)
        {
            // Removing a key that is not present does nothing and raises no error.
            Table("").Remove(key);
        }

        public void Remove(string key, string sharedName)
        {
            Table(sharedName).Remove(key);
        }

        public void Set(string key, string value)
        {
            // The indexer overwrites any earlier value of any type under this key. A later Get
            // that asks for the old type then returns its default.
            Table("")[key] = value;
        }

        public void Set(string key, bool value)
        {
            Table("")[key] = value;
        }

        public void Set(string key, int value)
        {
            Table("")[key] = value;
        }

        public void Set(string key, double value)
        {
            Table("")[key] = value;
        }

        public void Set(string key, float value)
        {
            Table("")[key] = value;
        }

        public void Set(string key, long value)
        {
            Table("")[key] = value;
        }

        public void Set(string key, string value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }

        public void Set(string key, bool value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }

        public void Set(string key, int value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }

        public void Set(string key, double value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }

        public void Set(string key, float value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }

        public void Set(string key, long value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }

        public void Set(string key, DateTime value)
        {
            Table("")[key] = value;
        }

        public void Set(string key, DateTime value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }
    }
}
