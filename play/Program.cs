// The start: does the Unity player's part and no more. It names each scene's root components, loads
// scene 0 and runs frames; it reads taps, swipes and keys from standard input and prints what the
// screen shows (the active labels and sprites).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public static readonly string[] Names = { "Start", "LoadingScene", "GameScene" };

	// Root components of each scene, by class name (a class not in the build yet is left out).
	public static readonly string[][] Roots =
	{
		new[] { "Starter" },
		new[] { "LoadingScene" },
		// The game scene: first the data tables, then every saved object in the order their Awake loads them
		// (SaveManager.SaveAll reads the seventh one as MineManager), then the managers, the interface and
		// its dialogs, and last the miner and the game controller, whose Start opens the menu or the first dig.
		new[]
		{
			"ResourcesManager",
			"Settings", "OnlineFeatures", "LevelManager", "TutorialProgressManager", "InventoryOfItems", "SpecialInvetory",
			"MineManager", "InventoryOfRecipes", "InventoryOfMaxTakenItems", "EquipmentInventory", "InventoryControler",
			"EnergyManagerWithBatteries", "AttributeManager", "DepthController", "ExperimentProgressManager", "MarketManager",
			"MissionManager", "ScoreManager", "EndGameProgressManager", "ClanManager", "SpecialOfferManager", "spinnMachine",
			"NGUIManager", "MinesInstanceManager", "ObjectPoolsManager", "SizeManagerForGeneratig", "GemSetManager",
			"ExplanantionMarks", "TreasureChestManager", "TrophyManager", "LeaderboardControler", "ChartboostManager",
			"_FlurryManager", "EgameStart",
			"GuiManager", "ScreenGuiContainer", "ShopControler", "ClanNameInserter", "DialogBG", "DialogGui", "BigDialog",
			"AchievmentDialog", "ClanMissionResultDialog", "FullInventoryDialog", "InputDialog", "ShopPackPopupper",
			"Miner", "GameController",
		},
	};

	// The rest of the game scene's file, for what the filled references can't hold: which references are
	// prefabs (assets that never wake), the parts an object keeps beside it or under it, and set values.
	static readonly string[] PrefabFields = { "Checker_WorldPosition", "explosionParticles", "blueExplosionParticles", "yellowExplosionParticles" };
	static readonly Dictionary<string, Type[]> Beside = new Dictionary<string, Type[]>
	{
		{ "UISpriteOnOff", new[] { typeof(UISprite) } },
		{ "CircleShadow", new[] { typeof(MeshFilter) } },
	};

	static void Build(string scene, GameObject[] roots)
	{
		if (scene != Names[2])
		{
			return;
		}
		Component[] all = roots.SelectMany(r => r.GetComponentsInChildren(typeof(Component), true)).ToArray();
		foreach (Component c in all)
		{
			Type[] beside;
			if (Beside.TryGetValue(c.GetType().Name, out beside))
			{
				foreach (Type t in beside.Where(t => c.GetComponent(t) == null))
				{
					c.gameObject.AddComponent(t);
				}
			}
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Component value = f.GetValue(c) as Component;
				if (value == null || value == c)
				{
					continue;
				}
				if (f.Name == "_HideActionPrefab" || f.Name == "_ShowUpActionPrefab")
				{
					// no show or hide animation: a screen appears at once
					f.SetValue(c, null);
					value.gameObject.SetActive(false);
				}
				else if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || PrefabFields.Contains(f.Name))
				{
					if (value.name == f.Name && value.transform.parent == c.transform)
					{
						value.gameObject.SetActive(false);
					}
					else
					{
						// the filling shared a scene object: the prefab is a copy of it that never wakes
						value.gameObject.SetActive(false);
						Component copy = UnityEngine.Object.Instantiate(value);
						value.gameObject.SetActive(true);
						copy.name = f.Name;
						copy.transform.parent = c.transform;
						f.SetValue(c, copy);
					}
				}
			}
		}
	}

	public static void Register()
	{
		EngineHost.SceneBuilt = Build;
		for (int i = 0; i < Names.Length; i++)
		{
			EngineHost.AddScene(Names[i], Roots[i].Select(n => typeof(Starter).Assembly.GetType(n)).Where(t => t != null).ToArray());
		}
	}

	// Resets the engine, loads scene 0 and runs frames until the game scene is open.
	public static void Start(string dataPath, Action<string> log)
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = dataPath;
		Register();
		EngineHost.LoadScene(0);
		string scene = null;
		for (int i = 0; i < 200 && scene != Names[2]; i++)
		{
			EngineHost.Step();
			if (EngineHost.LoadedLevelName != scene)
			{
				scene = EngineHost.LoadedLevelName;
				log("scene " + EngineHost.LoadedLevel + ": " + scene);
			}
		}
	}

	public static GameObject FindActive(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	// What the screen shows: the active labels and sprites.
	public static List<string> Screen()
	{
		List<string> lines = new List<string>();
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			lines.Add("label " + label.name + ": " + label.text);
		}
		foreach (UISprite sprite in UnityEngine.Object.FindObjectsOfType<UISprite>())
		{
			lines.Add("sprite " + sprite.name + ": " + sprite.spriteName);
		}
		return lines;
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		string dataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? System.IO.Path.Combine(Environment.CurrentDirectory, "savedata");
		Scenes.Start(dataPath, Console.WriteLine);
		Vector2 center = new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			string arg = words.Length > 1 ? words[1] : string.Empty;
			switch (words[0])
			{
				case "frames":
					EngineHost.Run(int.Parse(arg));
					break;
				case "tap":
					GameObject target = Scenes.FindActive(arg);
					if (target == null)
					{
						Console.WriteLine("no active object " + arg);
						break;
					}
					UICamera.Click(target);
					EngineHost.Run(30);
					break;
				case "swipe":
					Vector2 dir = arg == "up" ? Vector2.up : arg == "down" ? Vector2.down : arg == "left" ? Vector2.left : Vector2.right;
					EngineHost.Swipe(center, center + dir * 200f, 5);
					EngineHost.Run(30);
					break;
				case "key":
					EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
					EngineHost.Run(30);
					break;
				case "screen":
					Scenes.Screen().ForEach(Console.WriteLine);
					break;
				case "quit":
					return 0;
				default:
					Console.WriteLine("commands: frames N | tap NAME | swipe up|down|left|right | key NAME | screen | quit");
					break;
			}
		}
		Scenes.Screen().ForEach(Console.WriteLine);
		return 0;
	}
}
