using System;
using System.IO;

namespace ElraTor
{
    class IniFile
    {
        private string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Returns the trimmed value of key inside [section], names matched without regard to case,
        /// or an empty string when the file, the section or the key is absent.
        /// </summary>
        public string Read(string section, string key)
        {
            if (!File.Exists(path))
            {
                return "";
            }

            bool inSection = false;
            foreach (string fileLine in File.ReadAllLines(path))
            {
                string line = fileLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection)
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(equals + 1).Trim();
                    }
                }
            }
            return "";
        }
    }
}
