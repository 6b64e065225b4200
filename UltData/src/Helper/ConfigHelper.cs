using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UltData.Helper
{
    /// <summary>
    /// Small named settings kept between runs in a JSON file in the user's local app data.
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// One lock covers the whole read, change and write in AddKey, so two callers in this
        /// process cannot lose each other's keys. Other processes writing the same file are not
        /// covered.
        /// </summary>
        private static readonly object _lock = new object();

        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UltData", "Config.json");

        public static void AddKey(string key, string value)
        {
            lock (_lock)
            {
                var values = Read();
                values[key] = value;
                // The UltData folder may not exist on the first write. CreateDirectory does
                // nothing when it already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
        }

        /// <summary>
        /// Null for a key never written.
        /// </summary>
        public static string GetKeyValue(string key)
        {
            lock (_lock)
            {
                return Read().TryGetValue(key, out var value) ? value : null;
            }
        }

        private static Dictionary<string, string> Read()
        {
            // A missing file and a file holding JSON null both give an empty dictionary. Malformed
            // JSON throws from DeserializeObject.
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }
    }
}
