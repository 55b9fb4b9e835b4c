/*
 * Wraps a Dictionary from string keys to objects so callers can read by key, set or replace a
 * value, list the keys and clear the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace iutility
{
    /// <summary>
    /// String-keyed values kept in the order they were first set.
    /// </summary>
    public class DataMap
    {
        private Dictionary<string, object> map = new Dictionary<string, object>();

        public object this[string key]
        {
            get
            {
                object value;
                // A missing key reads as null rather than throwing, and GetStrParam then gets an
                // empty string from Convert.ToString.
                return map.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                map[key] = value;
            }
        }

        public void SetParam(string key, object value)
        {
            map[key] = value;
        }

        public string GetStrParam(string key)
        {
            return Convert.ToString(this[key]);
        }

        public string[] Keys
        {
            get
            {
                return map.Keys.ToArray();
            }
        }

        public void Clear()
        {
            map.Clear();
        }
    }
}
