// Stand-in for Inter Illusion's I2 Localization (I2.Loc.LocalizationManager): looks terms up in the language source StreamingAssets/I2Languages.csv (Key, then one column per language).
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		const string PrefsKey = "I2 Language";
		static List<string> languages;
		static Dictionary<string, string[]> terms;
		static readonly List<string> termOrder = new List<string>();
		static string current;

		static LocalizationManager() { Engine.OnReset += () => terms = null; }

		static void Load()
		{
			if (terms != null) return;
			terms = new Dictionary<string, string[]>();
			termOrder.Clear();
			List<List<string>> rows = ReadCsv(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "I2Languages.csv")));
			languages = rows[0].GetRange(1, rows[0].Count - 1);
			for (int i = 1; i < rows.Count; i++)
			{
				if (rows[i][0].Length == 0) continue;
				terms[rows[i][0]] = rows[i].GetRange(1, rows[i].Count - 1).ToArray();
				termOrder.Add(rows[i][0]);
			}
			string saved = PlayerPrefs.GetString(PrefsKey, "");
			current = languages.Contains(saved) ? saved : languages[0];
		}

		// Setting a language the source does not hold leaves the current one; a new one is saved and every Localize updates.
		public static string CurrentLanguage
		{
			get { Load(); return current; }
			set
			{
				Load();
				if (value == null || !languages.Contains(value) || value == current) return;
				current = value;
				PlayerPrefs.SetString(PrefsKey, value);
				LocalizeAll();
			}
		}

		public static void LocalizeAll()
		{
			foreach (Localize l in Object.FindObjectsOfType<Localize>()) l.OnLocalize(true);
		}

		public static List<string> GetAllLanguages(bool SkipDisabled = true) { Load(); return new List<string>(languages); }

		public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
		{
			Load();
			if (Language == null) return false;
			if (languages.Contains(Language)) return true;
			int p = Language.IndexOf(" (");
			return AllowDiscartingRegion && p > 0 && languages.Contains(Language.Substring(0, p));
		}

		// The terms of a category (the part before the last '/'), all terms when null.
		public static List<string> GetTermsList(string Category = null)
		{
			Load();
			if (Category == null) return new List<string>(termOrder);
			return termOrder.FindAll(t => (t.LastIndexOf('/') < 0 ? "" : t.Substring(0, t.LastIndexOf('/'))) == Category);
		}

		// null for a term the source does not hold; an empty translation falls back to the first language that has one.
		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			Load();
			string[] row;
			if (Term == null || !terms.TryGetValue(Term, out row)) return null;
			int i = languages.IndexOf(overrideLanguage ?? current);
			if (i >= 0 && i < row.Length && row[i].Length > 0) return row[i];
			foreach (string s in row) if (s.Length > 0) return s;
			return "";
		}

		static List<List<string>> ReadCsv(string text)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c != '"') cell.Append(c);
					else if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
					else quoted = false;
				}
				else if (c == '"') quoted = true;
				else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
					row.Add(cell.ToString()); cell.Clear();
					rows.Add(row); row = new List<string>();
				}
				else cell.Append(c);
			}
			if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row); }
			return rows;
		}
	}
}
