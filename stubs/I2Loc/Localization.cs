// Stand-in for the I2 Localization plugin (I2.Loc: ScriptLocalization, LocalizationManager): reads the
// game's terms from Resources/Terms.csv beside the program (a header "Term,<language>,..." then one
// term a line) and answers in the current language; a term not in the file comes back as itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static List<string> languages;
        private static Dictionary<string, string[]> terms;
        private static string currentLanguage;

        public static string CurrentLanguage
        {
            get
            {
                Load();
                return currentLanguage;
            }
            set
            {
                Load();
                if (HasLanguage(value))
                    currentLanguage = value;
            }
        }

        public static bool HasLanguage(string language)
        {
            Load();
            return languages.Contains(language);
        }

        public static string GetTermTranslation(string term)
        {
            Load();
            string[] row;
            var column = languages.IndexOf(currentLanguage);
            if (term != null && terms.TryGetValue(term, out row) && column < row.Length && row[column].Length > 0)
                return row[column];
            return term;
        }

        private static void Load()
        {
            if (terms != null)
                return;
            languages = new List<string>();
            terms = new Dictionary<string, string[]>();
            // Terms come only from this CSV file, unlike I2, which reads them from its
            // LanguageSource assets. Without the file the language list stays empty and
            // CurrentLanguage is English.
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "Terms.csv");
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path))
                {
                    var cells = Split(line);
                    if (cells.Count < 2)
                        continue;
                    if (languages.Count == 0)
                        languages.AddRange(cells.GetRange(1, cells.Count - 1));
                    else
                        terms[cells[0]] = cells.GetRange(1, cells.Count - 1).ToArray();
                }
            }
            currentLanguage = languages.Count > 0 ? languages[0] : "English";
        }

        /// <summary>
        /// Splits one CSV line; a cell in double quotes may hold commas and doubled quotes.
        /// </summary>
        private static List<string> Split(string line)
        {
            var cells = new List<string>();
            var cell = new StringBuilder();
            var quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else if (c == '"')
                    quoted = !quoted;
                else if (c == ',' && !quoted)
                {
                    cells.Add(cell.ToString());
                    cell.Clear();
                }
                else
                    cell.Append(c);
            }
            cells.Add(cell.ToString());
            return cells;
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string term)
        {
            return LocalizationManager.GetTermTranslation(term);
        }
    }
}
