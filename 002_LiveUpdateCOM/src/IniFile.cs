using System;
using System.Collections.Generic;
using System.IO;

namespace LiveUpdateCOM
{
    /// <summary>
    /// Reads and writes one INI file: [section] lines followed by key=value lines. Section and key
    /// names match without regard to case, as the Windows profile calls do.
    /// </summary>
    public class IniFile
    {
        private readonly string path;

        public IniFile(string iniPath)
        {
            path = iniPath;
        }

        /// <summary>
        /// The value of key in section, or null when the file, the section or the key is missing.
        /// </summary>
        public string Read(string key, string section)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            List<string> lines = new List<string>(File.ReadAllLines(path));
            int start = FindSection(lines, section);
            if (start < 0)
            {
                return null;
            }

            int line = FindKey(lines, start, key);
            return line < 0 ? null : lines[line].Substring(lines[line].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Sets key in section to value, adding the file, the section or the key where missing;
        /// every other line stays as it was.
        /// </summary>
        public void Write(string key, string value, string section)
        {
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            string entry = key + "=" + value;

            int start = FindSection(lines, section);
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(entry);
            }
            else
            {
                int line = FindKey(lines, start, key);
                if (line >= 0)
                {
                    lines[line] = entry;
                }
                else
                {
                    // after the section's last non-blank line, so blank lines between sections stay
                    int last = start;
                    for (int i = start + 1; i < lines.Count && !IsSection(lines[i]); i++)
                    {
                        if (!string.IsNullOrWhiteSpace(lines[i]))
                        {
                            last = i;
                        }
                    }
                    lines.Insert(last + 1, entry);
                }
            }

            File.WriteAllLines(path, lines);
        }

        private static bool IsSection(string line)
        {
            string text = line.Trim();
            return text.StartsWith("[") && text.EndsWith("]");
        }

        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (IsSection(text) && string.Equals(text.Substring(1, text.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static int FindKey(List<string> lines, int sectionLine, string key)
        {
            for (int i = sectionLine + 1; i < lines.Count && !IsSection(lines[i]); i++)
            {
                int equals = lines[i].IndexOf('=');
                if (equals > 0 && !lines[i].TrimStart().StartsWith(";") && string.Equals(lines[i].Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
