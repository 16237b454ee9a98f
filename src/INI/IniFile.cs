using System;
using System.Collections.Generic;
using System.IO;

namespace INI
{
    /// <summary>
    /// A settings file of [section] headers and key=value lines. Sections and keys are matched
    /// without regard to case, and a value runs from the first '=' to the end of its line.
    /// </summary>
    public class IniFile
    {
        public string path;

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>Adds or replaces the key in [Section], creating the section and the file as needed.</summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            string line = Key + "=" + (Value ?? "");
            int section = FindSection(lines, Section);
            if (section < 0)
            {
                lines.Add("[" + Section + "]");
                lines.Add(line);
            }
            else
            {
                int end = SectionEnd(lines, section);
                int key = FindKey(lines, section + 1, end, Key);
                if (key < 0)
                    lines.Insert(end, line);
                else
                    lines[key] = line;
            }
            File.WriteAllLines(path, lines);
        }

        /// <summary>The key's value in [Section]; "" where the file, the section or the key is missing.</summary>
        public string IniReadValue(string Section, string Key)
        {
            if (!File.Exists(path))
                return "";
            List<string> lines = new List<string>(File.ReadAllLines(path));
            int section = FindSection(lines, Section);
            if (section < 0)
                return "";
            int key = FindKey(lines, section + 1, SectionEnd(lines, section), Key);
            return key < 0 ? "" : lines[key].Substring(lines[key].IndexOf('=') + 1).Trim();
        }

        private static int FindSection(List<string> lines, string section)
        {
            return lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The line after the section's last line.</summary>
        private static int SectionEnd(List<string> lines, int section)
        {
            int end = section + 1;
            while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
                end++;
            return end;
        }

        private static int FindKey(List<string> lines, int start, int end, string key)
        {
            for (int i = start; i < end; i++)
            {
                int equals = lines[i].IndexOf('=');
                if (equals > 0 && string.Equals(lines[i].Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
