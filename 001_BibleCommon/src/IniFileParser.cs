using System;
using System.Collections.Generic;
using System.IO;

namespace Bible.Common
{
    /// <summary>
    /// Reads an INI file: [SECTION] lines followed by key=value lines.
    /// </summary>
    public class IniFileParser
    {
        private readonly Dictionary<string, Dictionary<string, string>> _sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public IniFileParser(string path)
        {
            Dictionary<string, string> section = null;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!_sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        _sections.Add(name, section);
                    }
                }
                else if (section != null)
                {
                    int index = line.IndexOf('=');
                    if (index > 0)
                        section[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
        }

        /// <summary>
        /// The keys and values of the section; null when the file has no such section.
        /// </summary>
        public Dictionary<string, string> GetSectionKeysAndValues(string section)
        {
            Dictionary<string, string> values;
            return _sections.TryGetValue(section, out values) ? values : null;
        }
    }
}
