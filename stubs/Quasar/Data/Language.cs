// Stand-in for the engine's language tables: texts come from Content/Language/English.txt, one KEY=Text a line.
using System;
using System.Collections.Generic;
using System.IO;

namespace Quasar.Language
{
    public static partial class LanguageManager
    {
        /// <summary>The text table; a key not in the file comes back as the key itself.</summary>
        public class TextTable
        {
            private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

            /// <summary>Reads "KEY=Text" lines; blank lines and lines starting with '#' are skipped, "\n" in a text is a line break.</summary>
            internal TextTable(string path)
            {
                if (!File.Exists(path))
                    return;
                foreach (string line in File.ReadAllLines(path))
                {
                    int equals = line.IndexOf('=');
                    if (line.StartsWith("#") || equals <= 0)
                        continue;
                    texts[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Replace("\\n", "\n");
                }
            }

            public string this[string key]
            {
                get
                {
                    string text;
                    if (key != null && texts.TryGetValue(key, out text))
                        return text;
                    return key;
                }
            }
        }

        private static TextTable texts;

        /// <summary>The English table, read from the program's folder on first use.</summary>
        public static TextTable Texts
        {
            get
            {
                if (texts == null)
                    texts = new TextTable(Path.Combine(AppContext.BaseDirectory, "Content", "Language", "English.txt"));
                return texts;
            }
        }
    }

    public static partial class LanguageExtender
    {
        /// <summary>The text of the key, or the key itself if the table lacks it.</summary>
        public static string Translate(this string key)
        {
            return LanguageManager.Texts[key];
        }
    }
}
