using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Every key that the game's scripts look up by name or set on a label (a word, not a symbol such as "?") has a row
// with a text in the language table, and a label shows the text of the key the game sets on it.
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
			.SelectMany(f => Regex.Matches(File.ReadAllText(f), @"Language\.Get\s*\(\s*""([^""]*)""\s*\)|\.text\s*=\s*""([A-Za-z_]\w+)"";").Select(m => m.Groups[1].Value + m.Groups[2].Value))
			.Distinct();
		var table = ResourcesManager.parseCSV(Resources.Load<TextAsset>(Language.tableName).text.Replace("\r", ""));
		int en = table[0].IndexOf("EN");
		var texts = table.Skip(1).Where(row => row.Count > en && row[en].Length > 0).Select(row => row[0]).ToHashSet();
		Assert.Empty(keys.Where(k => !texts.Contains(k)));
	}

	// The refill dialog, opened from the menu's energy meter with lives missing, shows its buttons' texts.
	[Fact]
	public void RefillDialogShowsTextsNotKeys()
	{
		PlayerPrefs.SetString("EnergyManagerWithBatteries", GameSaver.SerializeObjectToString(
			new EnergyManagerWithBatteries.EnergyData { lives = 2 }, typeof(EnergyManagerWithBatteries.EnergyData)));
		StartPastTutorial();
		Tap("EnergyPlus");
		Assert.Equal("Refill all", BigDialog.instance.button1Label.text);
		Assert.Equal("Extra energy", BigDialog.instance.button2Label.text);
	}
}
