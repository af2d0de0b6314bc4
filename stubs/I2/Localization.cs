// Stand-in for I2 Localization: ScriptLocalization.Get gives a term's text in the current language
// when the game ships a language source, else the term itself; never null. The source is the
// TextAsset "I2Languages" read through Resources.Load, in I2's CSV export layout: a header row
// "Key[,Type][,Desc],<language 1>,<language 2>...", then one row per term.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            return Get(Term, false);
        }

        public static string Get(string Term, bool FixForRTL)
        {
            if (Term == null) return string.Empty;
            var text = LocalizationManager.Translate(Term);
            return string.IsNullOrEmpty(text) ? Term : text;
        }
    }

    public static class LocalizationManager
    {
        static List<string> languages;
        static Dictionary<string, string[]> terms;
        static string current;

        /// <summary>The language texts are given in: by default the source's first language, else "English".</summary>
        public static string CurrentLanguage
        {
            get
            {
                Load();
                return current ?? (languages.Count > 0 ? languages[0] : "English");
            }
            set { current = value; }
        }

        internal static string Translate(string term)
        {
            Load();
            string[] row;
            if (!terms.TryGetValue(term, out row)) return null;
            var column = Column(CurrentLanguage);
            return column >= 0 && column < row.Length ? row[column] : null;
        }

        /// <summary>The column of a language: its exact name, else the same name before any "(...)".</summary>
        static int Column(string language)
        {
            var index = languages.FindIndex(l => string.Equals(l, language, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && language != null)
            {
                var stem = language.Split('(')[0].Trim();
                index = languages.FindIndex(l => string.Equals(l.Split('(')[0].Trim(), stem, StringComparison.OrdinalIgnoreCase));
            }
            return index;
        }

        static void Load()
        {
            if (terms != null) return;
            languages = new List<string>();
            terms = new Dictionary<string, string[]>();
            var source = Resources.Load<TextAsset>("I2Languages");
            if (source == null) return;
            var rows = ReadCsv(source.text);
            if (rows.Count == 0) return;
            // Language columns follow Key and the optional Type and Desc columns.
            var header = rows[0];
            var first = 1;
            while (first < header.Count && (header[first] == "Type" || header[first] == "Desc")) first++;
            languages = header.Skip(first).ToList();
            foreach (var row in rows.Skip(1))
                if (row.Count > 0 && row[0].Length > 0) terms[row[0]] = row.Skip(first).ToArray();
        }

        /// <summary>CSV rows: comma-separated, fields in double quotes may hold commas, quotes ("") and line breaks.</summary>
        static List<List<string>> ReadCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else field.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            if (rows.Count > 0 && rows[0].Count > 0) rows[0][0] = rows[0][0].TrimStart('\uFEFF');
            return rows;
        }
    }
}
