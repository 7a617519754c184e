using System;
using System.Collections.Generic;
using System.IO;

namespace CefSharp
{
    /// <summary>
    /// Soubor nastavení s řádky klíč=hodnota; řádek [sekce] se přeskakuje.
    /// </summary>
    internal class IniFile
    {
        private readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Returns null where the file or the key is missing, else the value, possibly "".
        /// </summary>
        public string Read(string key)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            string[] lines = File.ReadAllLines(path);
            int index = IndexOf(lines, key);
            return index < 0 ? null : lines[index].Substring(lines[index].IndexOf('=') + 1);
        }

        /// <summary>
        /// Replaces the key's value, or adds the key; the file is created where it is missing.
        /// </summary>
        public void Write(string key, string value)
        {
            List<string> lines = new List<string>(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
            int index = IndexOf(lines.ToArray(), key);
            if (index < 0)
            {
                lines.Add(key + "=" + value);
            }
            else
            {
                lines[index] = key + "=" + value;
            }
            File.WriteAllLines(path, lines);
        }

        private static int IndexOf(string[] lines, string key)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                int separator = lines[i].IndexOf('=');
                // A [section] line holds no '=' and is passed over.
                if (separator > 0
                    && string.Equals(lines[i].Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
