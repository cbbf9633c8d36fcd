// Stands in for the I2 Localization plug-in: translations come from a tab-separated terms file shipped
// with the game (first line `Term<TAB>Language1<TAB>Language2...`, then one term a line; `\n` in a cell
// is a line break). A missing term translates to an empty string.
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static string termsFile;
		static List<string> languages;
		static Dictionary<string, string[]> terms;
		static string currentLanguage;

		// Default: Terms.tsv next to the running assembly, else player/Terms.tsv in the working directory.
		public static string TermsFile
		{
			get
			{
				if (termsFile == null)
				{
					termsFile = Path.Combine(AppContext.BaseDirectory, "Terms.tsv");
					if (!File.Exists(termsFile)) termsFile = Path.Combine("player", "Terms.tsv");
				}
				return termsFile;
			}
			set { termsFile = value; languages = null; currentLanguage = null; }
		}

		static void Load()
		{
			if (languages != null) return;
			languages = new List<string>();
			terms = new Dictionary<string, string[]>();
			if (!File.Exists(TermsFile)) return;
			string[] lines = File.ReadAllLines(TermsFile);
			if (lines.Length == 0) return;
			string[] head = lines[0].Split('\t');
			for (int i = 1; i < head.Length; i++) languages.Add(head[i].Trim());
			for (int l = 1; l < lines.Length; l++)
			{
				string[] cells = lines[l].Split('\t');
				if (cells[0].Length == 0) continue;
				string[] tr = new string[languages.Count];
				for (int i = 0; i < tr.Length; i++) tr[i] = i + 1 < cells.Length ? cells[i + 1].Replace("\\n", "\n") : string.Empty;
				terms[cells[0]] = tr;
			}
		}

		// Exact name first, then the name without its region, as "English (United States)" ~ "English".
		static string Find(string language)
		{
			Load();
			if (language == null) return null;
			if (languages.Contains(language)) return language;
			string bare = language.Split(" (")[0];
			return languages.Find(l => l.Split(" (")[0] == bare);
		}

		public static string CurrentLanguage
		{
			get
			{
				Load();
				if (currentLanguage == null) currentLanguage = languages.Count > 0 ? languages[0] : string.Empty;
				return currentLanguage;
			}
			set
			{
				string found = Find(value);
				if (found != null) currentLanguage = found;
			}
		}

		public static bool HasLanguage(string language) { return Find(language) != null; }

		public static string GetTermTranslation(string term)
		{
			Load();
			string[] tr;
			int i = languages.IndexOf(CurrentLanguage);
			if (term == null || i < 0 || !terms.TryGetValue(term, out tr)) return string.Empty;
			return tr[i];
		}
	}

	public static class ScriptLocalization
	{
		public static string Get(string term) { return LocalizationManager.GetTermTranslation(term); }
		public static string Get(string term, bool FixForRTL) { return LocalizationManager.GetTermTranslation(term); }
	}
}
