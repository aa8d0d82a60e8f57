/*
 * Loads the translation table from Resources on first use and caches the language, its culture and
 * a key-to-text map for the rest of the run. The language is the device's two-letter code in upper
 * case when the header has that column, else the default. Get returns the key itself when the key
 * is null, missing or has an empty cell.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// A CSV: a header row KEY and one column per language code, then a row per key.
public static class Language
{
	public static string tableName = "language";
	public static string defaultLanguage = "EN";

	private static Dictionary<string, string> texts;
	private static string currentLanguage;
	private static CultureInfo cultureInfo;

	public static CultureInfo usedCultureInfo
	{
		get
		{
			load();
			return cultureInfo;
		}
	}

	public static string CurrentLanguage()
	{
		load();
		return currentLanguage;
	}

	// The device's language when the table has it, else the default one.
	public static string getLanguageToUse()
	{
		string device = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant();
		List<string> header = readTable()[0];
		return header.Contains(device) ? device : defaultLanguage;
	}

	public static string Get(string key)
	{
		load();
		string text;
		if (key != null && texts.TryGetValue(key, out text) && text.Length > 0)
		{
			return text;
		}
		return key;
	}

	private static List<List<string>> readTable()
	{
		TextAsset file = Resources.Load<TextAsset>(tableName);
		// Carriage returns are removed before parsing. A missing file or an empty result becomes a
		// header-only table, so rows[0] always exists.
		List<List<string>> rows = file != null ? ResourcesManager.parseCSV(file.text.Replace("\r", "")) : new List<List<string>>();
		if (rows.Count == 0)
		{
			rows.Add(new List<string> { "KEY", defaultLanguage });
		}
		return rows;
	}

	private static void load()
	{
		if (texts != null)
		{
			return;
		}
		currentLanguage = getLanguageToUse();
		try
		{
			// Culture names are lower-cased, so EN becomes en. An unknown name falls back to the
			// invariant culture.
			cultureInfo = CultureInfo.GetCultureInfo(currentLanguage.ToLowerInvariant());
		}
		catch (CultureNotFoundException)
		{
			cultureInfo = CultureInfo.InvariantCulture;
		}
		texts = new Dictionary<string, string>();
		List<List<string>> rows = readTable();
		int column = rows[0].IndexOf(currentLanguage);
		// column > 0 skips the loop when the language has no column or matches the KEY column.
		// That leaves texts empty, so Get returns keys.
		for (int i = 1; i < rows.Count && column > 0; i++)
		{
			// Short rows and rows with an empty key are skipped. A later duplicate key overwrites
			// an earlier one.
			if (rows[i].Count > column && rows[i][0].Length > 0)
			{
				texts[rows[i][0]] = rows[i][column];
			}
		}
	}
}
