using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Every key that the game's scripts look up by name has a row with a text in the language table.
public class TextTests : EngineTest
{
	[Fact]
	public void EveryLiteralKeyHasAText()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "src", "Language.cs")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		var keys = Directory.GetFiles(Path.Combine(dir, "src"), "*.cs")
			.SelectMany(f => Regex.Matches(File.ReadAllText(f), @"Language\.Get\s*\(\s*""([^""]*)""\s*\)").Select(m => m.Groups[1].Value))
			.Distinct();
		var table = ResourcesManager.parseCSV(Resources.Load<TextAsset>(Language.tableName).text.Replace("\r", ""));
		int en = table[0].IndexOf("EN");
		var texts = table.Skip(1).Where(row => row.Count > en && row[en].Length > 0).Select(row => row[0]).ToHashSet();
		Assert.Empty(keys.Where(k => !texts.Contains(k)));
	}
}
