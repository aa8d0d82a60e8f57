// The start: does the Unity player's part and no more. It names each scene's root components, loads
// scene 0 and runs frames; it reads taps, swipes and keys from standard input and prints what the
// screen shows (the active labels and sprites).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	public static readonly string[] Names = { "Start", "LoadingScene", "GameScene" };

	// Root components of each scene, by class name (a class not in the build yet is left out).
	public static readonly string[][] Roots =
	{
		new[] { "Starter" },
		new[] { "LoadingScene" },
		// The game scene: first the data tables, then every saved object in the order their Awake loads them
		// (SaveManager.SaveAll reads the seventh one as MineManager), then the managers, the interface and
		// its dialogs, and last the mine's generator, the miner and the game controller, whose Start opens the
		// menu or the first dig.
		new[]
		{
			"ResourcesManager",
			"Settings", "OnlineFeatures", "LevelManager", "TutorialProgressManager", "InventoryOfItems", "SpecialInvetory",
			"MineManager", "InventoryOfRecipes", "InventoryOfMaxTakenItems", "EquipmentInventory", "InventoryControler",
			"EnergyManagerWithBatteries", "AttributeManager", "DepthController", "ExperimentProgressManager", "MarketManager",
			"MissionManager", "ScoreManager", "EndGameProgressManager", "ClanManager", "SpecialOfferManager", "spinnMachine",
			"NGUIManager", "MinesInstanceManager", "ObjectPoolsManager", "SizeManagerForGeneratig", "GemSetManager",
			"ExplanantionMarks", "TreasureChestManager", "TrophyManager", "LeaderboardControler", "ChartboostManager",
			"_FlurryManager", "EgameStart", "ParticlesPlayer",
			"GuiManager", "ScreenGuiContainer", "ShopControler", "ClanNameInserter", "DialogBG", "DialogGui", "BigDialog",
			"AchievmentDialog", "ClanMissionResultDialog", "FullInventoryDialog", "InputDialog", "ShopPackPopupper",
			"GeneratorWithCustomConfigs", "Miner", "GameController",
		},
	};

	// The rest of the game scene's file, for what the filled references can't hold: which references are
	// prefabs (assets that never wake), the parts an object keeps beside it or under it, and set values.
	static readonly string[] PrefabFields = { "packContentLine", "itemTakenParticles", "Checker_WorldPosition", "ingameSoundObject", "itemParticles", "bigItemParticles", "explosionParticles", "blueExplosionParticles", "yellowExplosionParticles", "member" };
	static readonly Dictionary<string, Type[]> Beside = new Dictionary<string, Type[]>
	{
		{ "UISpriteOnOff", new[] { typeof(UISprite) } },
		{ "CircleShadow", new[] { typeof(MeshFilter) } },
		{ "ItemToFoundInChest", new[] { typeof(GuiArea) } },
		{ "LeaderboardGui", new[] { typeof(GuiArea) } },
		{ "GuiRecipeCraftButton", new[] { typeof(GuiAreaSimple) } },
		{ "ReviveDialog", new[] { typeof(UIPanel) } },
		{ "GuiElement_Stats_ItemTaken", new[] { typeof(GuiAreaSimple) } },
		{ "EndMineLine", new[] { typeof(tk2dSprite), typeof(BoxCollider) } },
		{ "LabelScript", new[] { typeof(tk2dTextMesh) } },
		{ "LabelSpriteScript", new[] { typeof(tk2dSprite) } },
	};

	static void Build(string scene, GameObject[] roots)
	{
		if (scene != Names[2])
		{
			return;
		}
		// parts added here can hold prefabs and parts of their own: a few rounds until nothing is new
		HashSet<Component> done = new HashSet<Component>();
		templates.Clear();
		for (int round = 0; round < 8; round++)
		{
			Component[] all = roots.SelectMany(r => r.GetComponentsInChildren(typeof(Component), true)).ToArray();
			Component[] fresh = all.Where(done.Add).ToArray();
			if (fresh.Length == 0)
			{
				break;
			}
			foreach (Component c in fresh)
			{
				Prefabs(c);
			}
			foreach (Component c in all)
			{
				Unshare(c, all);
			}
			Set(all);
		}
	}

	static void Prefabs(Component c)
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
			if (value == null)
			{
				continue;
			}
			if (IsPrefab(f))
			{
				MakeTemplate(value.gameObject);
			}
		}
	}

	// What the scene file says of a null reference: the shown screen, the prefab an instance came from, a default,
	// a chosen item or pack and the show and hide animations start empty (a screen appears at once); a prefab is an object of its own; the screens that ScreenGuiContainer holds and the parts
	// that the game reaches from several places are the scene's one object of their type.
	static readonly string[] EmptyFields = { "CurrentDisplayedInstance", "DefaultGui", "Prefab", "SelectedItem", "_HideActionPrefab", "_ShowUpActionPrefab", "showScaleActionPrefab", "hideDownActionPrefab", "forButton" };
	static readonly Type[] SharedTypes = typeof(ScreenGuiContainer).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Select(f => f.FieldType).Concat(new[]
	{
		typeof(ExperimentScreen), typeof(GuiSubScreenExperimentInProgress), typeof(TutorialGameController), typeof(GeneratorController),
		typeof(CameraFollow), typeof(Generator), typeof(MineGateDialog), typeof(MinemapSetter), typeof(DownloadProgressDisplayerd), typeof(ClanLeaderboardLastResult),
	}).ToArray();

	static FillAs Rule(FieldInfo f)
	{
		if (f.FieldType == typeof(GameObject))
		{
			// an object starts hidden where the game switches it on itself, else shown
			return IsPrefab(f) || Switched.Value.Contains(f) ? FillAs.Default : FillAs.Shown;
		}
		return EmptyFields.Contains(f.Name) ? FillAs.Empty : IsPrefab(f) ? FillAs.Own : SharedTypes.Contains(f.FieldType) ? FillAs.Shared : FillAs.Default;
	}

	// The GameObject fields that the game's code switches on or off: read off its compiled methods, a field load
	// followed within a few instructions by a SetActive call.
	static readonly Lazy<HashSet<FieldInfo>> Switched = new Lazy<HashSet<FieldInfo>>(() =>
	{
		Dictionary<short, System.Reflection.Emit.OpCode> codes = typeof(System.Reflection.Emit.OpCodes).GetFields().Select(o => (System.Reflection.Emit.OpCode)o.GetValue(null)).ToDictionary(o => o.Value);
		HashSet<FieldInfo> found = new HashSet<FieldInfo>();
		const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		foreach (MethodBase m in typeof(Starter).Assembly.GetTypes().SelectMany(t => t.GetMethods(all).Cast<MethodBase>().Concat(t.GetConstructors(all))))
		{
			byte[] il = m.GetMethodBody()?.GetILAsByteArray();
			List<object> ops = new List<object>();
			for (int i = 0; il != null && i < il.Length;)
			{
				System.Reflection.Emit.OpCode op = codes[il[i] == 0xFE ? (short)(0xFE00 | il[i + 1]) : il[i]];
				i += op.Size;
				int token = i + 4 <= il.Length ? BitConverter.ToInt32(il, i) : 0;
				object operand = null;
				try
				{
					operand = op.OperandType == System.Reflection.Emit.OperandType.InlineField ? m.Module.ResolveField(token, m.DeclaringType?.GetGenericArguments(), null)
						: op.OperandType == System.Reflection.Emit.OperandType.InlineMethod ? m.Module.ResolveMethod(token, m.DeclaringType?.GetGenericArguments(), null) : null;
				}
				catch (ArgumentException)
				{
				}
				ops.Add(operand);
				i += op.OperandType == System.Reflection.Emit.OperandType.InlineSwitch ? 4 + 4 * token
					: op.OperandType == System.Reflection.Emit.OperandType.InlineNone ? 0
					: op.OperandType == System.Reflection.Emit.OperandType.ShortInlineBrTarget || op.OperandType == System.Reflection.Emit.OperandType.ShortInlineI || op.OperandType == System.Reflection.Emit.OperandType.ShortInlineVar ? 1
					: op.OperandType == System.Reflection.Emit.OperandType.InlineVar ? 2
					: op.OperandType == System.Reflection.Emit.OperandType.InlineI8 || op.OperandType == System.Reflection.Emit.OperandType.InlineR ? 8 : 4;
			}
			for (int k = 0; k < ops.Count; k++)
			{
				if (ops[k] is FieldInfo f && f.FieldType == typeof(GameObject) && ops.Skip(k + 1).Take(8).TakeWhile(o => !(o is FieldInfo g && g.FieldType == typeof(GameObject))).Any(o => o is MethodBase c && c.Name.StartsWith("SetActive")))
				{
					found.Add(f);
				}
			}
		}
		return found;
	});

	static readonly HashSet<GameObject> templates = new HashSet<GameObject>();

	static bool IsPrefab(FieldInfo f)
	{
		return f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || PrefabFields.Contains(f.Name);
	}

	// a prefab: it waits hidden, and what sits in it is no scene object
	static void MakeTemplate(GameObject g)
	{
		g.SetActive(false);
		templates.Add(g);
	}

	static GameObject TemplateOf(Transform t)
	{
		for (; t != null && !templates.Contains(t.gameObject); t = t.parent)
		{
		}
		return t == null ? null : t.gameObject;
	}

	// a scene object never sits inside a prefab: a reference the filling shared with a prefab's part gets its own part
	static void Unshare(Component c, Component[] all)
	{
		GameObject own = TemplateOf(c.transform);
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && !IsPrefab(f)))
		{
			Component value = f.GetValue(c) as Component;
			GameObject template = value == null ? null : TemplateOf(value.transform);
			if (template != null && template != own)
			{
				// the holder's own parent of that type, else one in the scene, else a part of its own
				Component parent = c.GetComponentsInParent(f.FieldType, true).FirstOrDefault(p => p != c && TemplateOf(p.transform) == own);
				f.SetValue(c, parent ?? all.FirstOrDefault(a => f.FieldType.IsInstanceOfType(a) && TemplateOf(a.transform) == null) ?? Part(f.FieldType, c, f.Name));
			}
		}
	}

	// The parts of each area of the game, each in a file of its own (play/Scene.*.cs).
	static partial void SetMineRun(Component[] all);
	static partial void SetMineMap(Component[] all);
	static partial void SetEnergy(Component[] all);
	static partial void SetInventory(Component[] all);
	static partial void SetCrafting(Component[] all);
	static partial void SetChests(Component[] all);
	static partial void SetMarket(Component[] all);
	static partial void SetShop(Component[] all);
	static partial void SetMenu(Component[] all);
	static partial void SetSettings(Component[] all);
	static partial void SetOnline(Component[] all);

	// Once the game scene has woken (its saved objects loaded), the screens and dialogs that the game shows itself
	// wait hidden, as after the game has shown and hidden them.
	static void Woken(string scene, GameObject[] roots)
	{
		Component[] all = roots.SelectMany(r => r.GetComponentsInChildren(typeof(Component), true)).ToArray();
		foreach (SwitchingGuiContainer g in all.OfType<SwitchingGuiContainer>().Where(g => TemplateOf(g.transform) == null))
		{
			// the screens a switching container switches between
			foreach (Gui screen in g.GetType().GetFields().Where(f => f.DeclaringType != typeof(SwitchingGuiContainer) && typeof(Gui).IsAssignableFrom(f.FieldType)).Select(f => f.GetValue(g)).OfType<Gui>().Concat(g.AllSwitchingGuis))
			{
				screen.gameObject.SetActive(false);
			}
		}
		foreach (Component c in all.Where(c => c is ClanNameInserter || c is MineGateDialog || c is ShopPackPopupper || c is ClanLeaderboardLastResult || c is AchievmentDialog))
		{
			c.gameObject.SetActive(false);
		}
	}

	// The dialogs from back to front: the main screen, the screens that open over it, dialogs, messages.
	static readonly Type[][] Layers =
	{
		new[] { typeof(EndScreen) },
		new[] { typeof(BoosterSelectScreen), typeof(ShopControler), typeof(spinnMachine), typeof(SkillDescriptionHolder), typeof(ClanLeaderboardLastResult), typeof(GuiScreen_TreasureChestItemFound), typeof(MineGateDialog), typeof(ReviveDialog) },
		new[] { typeof(AchievmentDialog), typeof(ClanMissionResultDialog), typeof(FullInventoryDialog), typeof(InputDialog) },
		new[] { typeof(BigDialog), typeof(DialogGui) },
	};

	// The set values and parts of particular objects.
	static void Set(Component[] all)
	{
		foreach (Component d in all.Where(d => d is IDialog && TemplateOf(d.transform) == null))
		{
			// a dialog sits in front of what it opens over, so that the back key closes the front one
			int layer = Array.FindIndex(Layers, l => l.Contains(d.GetType()));
			d.transform.position = new Vector3(d.transform.position.x, d.transform.position.y, -10f * layer);
		}
		SetMineRun(all);
		SetMineMap(all);
		SetEnergy(all);
		SetInventory(all);
		SetCrafting(all);
		SetChests(all);
		SetMarket(all);
		SetShop(all);
		SetMenu(all);
		SetSettings(all);
		SetOnline(all);
		foreach (ResourcesManager r in all.OfType<ResourcesManager>())
		{
			// the sprite shown for an item whose own sprite the atlas lacks, per equipment category
			r.defaultEquipmentSprite = Enum.GetNames(typeof(EquipmentInventory.CATEGORIES)).Select(n => n.ToLower()).ToArray();
			// a piece of gear's chance in a chest by its level's distance from the player's: the same level likeliest,
			// a lower one less likely, a higher one less still and none ten levels up
			r.greatThenLevelCurve = AnimationCurve.Linear(0f, 1f, 0.3f, 0f);
			r.lessThenLevelCurve = AnimationCurve.Linear(0f, 1f, 0.3f, 0.2f);
		}
		foreach (LeaderboardControler l in all.OfType<LeaderboardControler>().Where(l => l.offlineUsers.Count == 0))
		{
			// the offline leaderboard's players, whom the mines' offline rows name by index
			l.offlineUsers.Add(new LeaderboardControler.OfflineLeaderboarUser { name = "Digger" });
			l.offlineUsers.Add(new LeaderboardControler.OfflineLeaderboarUser { name = "Driller" });
		}
		foreach (EgameStart e in all.OfType<EgameStart>())
		{
			// the object the billing answers by name, as EgameStart names it
			e.gameObject.name = "Egame";
		}
		foreach (HandTapper h in all.OfType<HandTapper>())
		{
			// the hand's place when it taps at a global point: the panel that holds it
			h.baseparent = h.transform.parent;
		}
		foreach (StarSetter st in all.OfType<StarSetter>().Where(st => st.Stars.Length == 0))
		{
			st.Stars = Parts<UISprite>(st, "star", 5).Select(p => p.gameObject).ToArray();
		}
		foreach (ExperimentSwitchingContainer c in all.OfType<ExperimentSwitchingContainer>().Where(c => c.AllSwitchingGuis.Count == 0))
		{
			// the crafting screen's two screens, the experiment table and the recipes, each with its tab
			if (!(c.GeneralScreen is ExperimentGeneralScreen))
			{
				UnityEngine.Object.DestroyImmediate(c.GeneralScreen.gameObject);
				c.GeneralScreen = Part<ExperimentGeneralScreen>(c, "GeneralScreen");
			}
			c.AllSwitchingGuis = new List<Gui> { c.GeneralScreen, c.Recipes };
			c.tabs.Switcher = c;
			c.tabs.Tabs = c.AllSwitchingGuis.Select(g => Part<Tab>(c.tabs, g.name + "Tab")).ToArray();
			for (int i = 0; i < c.tabs.Tabs.Length; i++)
			{
				c.tabs.Tabs[i].AssociatedScreen = c.AllSwitchingGuis[i];
			}
		}
		foreach (EquipmentSwitchingContainer.MainScreen c in all.OfType<EquipmentSwitchingContainer.MainScreen>())
		{
			// each equipment slot shows its own category
			EquipmentItem[] slots = { c.Helmet, c.Pickaxe, c.Clothes, c.Magic, c.Ring, c.Lantern };
			for (int i = 0; i < slots.Length; i++)
			{
				slots[i].Category = (EquipmentInventory.CATEGORIES)i;
			}
		}
		foreach (ScreenGuiContainer g in all.OfType<ScreenGuiContainer>().Where(g => g.targets.Length == 0))
		{
			// the places that gained items fly to, one per target
			g.targets = Enum.GetNames(typeof(ScreenGuiContainer.MoverSpriteTarget)).Select(n => new GameObject(n).transform).ToArray();
			Array.ForEach(g.targets, t => t.parent = g.transform);
		}
		foreach (BoosterSelectScreen b in all.OfType<BoosterSelectScreen>().Where(b => b.boosterSelects.Length == 0))
		{
			// a booster button per booster, saved under the booster's name
			b.boosterSelects = BoosterSelectScreen.boosteNames.Select((n, i) => Part<BoosterSelect>(b, n)).ToArray();
			for (int i = 0; i < b.boosterSelects.Length; i++)
			{
				b.boosterSelects[i].index = i;
			}
		}
		foreach (EndDigAnimator e in all.OfType<EndDigAnimator>().Where(e => e.texts.Length == 0))
		{
			// the mine's end titles, two lines, wait hidden until the miner reaches the end
			e.texts = Parts<tk2dTextMesh>(e, "text", 2);
			e.gameObject.SetActive(false);
		}
		// the scaled game container, in which the miner digs and the generator puts the mine's objects
		Transform container = all.OfType<SizeManagerForGeneratig>().First().gameContainer;
		foreach (EndMineLine e in all.OfType<EndMineLine>())
		{
			// the finish line: a trigger across the mine that the miner's drill, known by its name and tag, passes;
			// the generator sets its place by the miner's, so it lies in the miner's scaled container
			e.transform.parent = container;
			BoxCollider line = e.GetComponent<BoxCollider>();
			line.isTrigger = true;
			line.size = new Vector3(1000f, 1f, 10f);
		}
		foreach (Miner m in all.OfType<Miner>())
		{
			// the miner's animator sits on the miner's body, where MinerAnimator looks for it
			m.MinerTransform = m.minerAnimator.transform;
			// the miner digs inside the scaled game container, where the generator puts the mine's objects beside it
			container.name = "GameContainer-scaled";
			m.transform.parent = container;
			m.gameContaintainerScaled = container;
			m.drillCollider.name = "MinerDrill";
			m.drillCollider.tag = "Miner";
			// deep enough to reach the mine's objects from the miner's place in front of them (z -2)
			m.drillCollider.size = new Vector3(1f, 1f, 10f);
		}
		foreach (CameraFollow f in all.OfType<CameraFollow>().Where(f => f.GetComponent<Camera>() == null))
		{
			// the camera that follows the miner is the main one
			f.gameObject.AddComponent<Camera>();
			f.gameObject.tag = "MainCamera";
		}
		foreach (NearMissChecker n in all.OfType<NearMissChecker>().Where(n => n.glowIds.Length == 0))
		{
			// a glow (sprite and place) per mine world, two each
			int worlds = 2 * Enum.GetValues(typeof(DataForMine.MineBG)).Length;
			n.glowIds = new int[worlds];
			n.glowPos = new Vector3[worlds];
		}
		foreach (StatsScreen st in all.OfType<StatsScreen>().Where(st => st.statLines.Length == 0))
		{
			// the score lines: treasures, items and two more, the ones the results' animation counts up in turn
			st.statLines = new[] { st.statsScreen.distance, st.statsScreen.items, st.statsScreen.drilled, st.statsScreen.nearMiss };
			// each line shows its object's name: named for what it counts
			string[] counted = { "TREASURES", "ITEMS", "ENEMIES", "NEAR_MISSES" };
			for (int i = 0; i < counted.Length; i++)
			{
				st.statLines[i].name = counted[i];
			}
			// the dig's score counts up on the screen's score label
			st.statsScreen.score = st.ScoreThisDig;
		}
		foreach (StatsScreen st in all.OfType<StatsScreen>().Where(st => !(st.ldbTable.contentHandler is LeaderboardContentHandler)))
		{
			// the stats screen's own leaderboard table, not one the filling shared
			st.ldbTable = Part<UITableWithPooledContent>(st, "ldbTable");
			st.ldbTable.contentHandler = Part<LeaderboardContentHandler>(st.ldbTable, "content");
			st.ldbTable.contentInstantier = Part<LeaderboardInstantier>(st.ldbTable, "instantier");
		}
		foreach (StatsScreen st in all.OfType<StatsScreen>())
		{
			// the level-up screen's done button
			st.LevelUpDone = st.levelUpScreen.doneButton.gameObject;
		}
		foreach (Miner m in all.OfType<Miner>().Where(m => m.timeShower.lables.Length == 0))
		{
			// the hallucination's copy, the speed mines' countdown (on labels that take turns) and the revive dialog wait hidden
			m.halucinogenMiner.gameObject.SetActive(false);
			m.timeShower.gameObject.SetActive(false);
			m.timeShower.lables = Parts<UILabel>(m.timeShower, "label", 2);
			m.reviveDialog.gameObject.SetActive(false);
		}
		foreach (AchievmentDialog a in all.OfType<AchievmentDialog>().Where(a => a.pages.Length == 0))
		{
			// three pages that take turns as the trophies scroll by
			a.pages = Parts<AchievmentPage>(a.dragPanel, "page", 3);
		}
		foreach (FullInventoryDialog d in all.OfType<FullInventoryDialog>().Where(d => d.downTable.contentHandler != d))
		{
			// its own table of the ingredients it lists, a taken-item line each
			d.downTable = Part<UITableWithPooledContent>(d, "downTable");
			d.downTable.contentHandler = d;
			GuiCommonInstantier maker = Part<GuiCommonInstantier>(d.downTable, "instantier");
			maker.member = Part<GuiElement_Stats_ItemTaken>(maker, "member");
			d.downTable.contentInstantier = maker;
		}
		foreach (MagicBarDislpayer b in all.OfType<MagicBarDislpayer>().Where(b => b.bottle.Find("bg") == null))
		{
			Part<UISprite>(b.bottle, "bg");
			Part<UISprite>(b.bottle, "over");
		}
		foreach (DialogGui d in all.OfType<DialogGui>().Where(d => d.texts.Length == 0))
		{
			// the dialog's labels, icons, lines and holders, as many as its layouts use
			d.texts = Parts<UILabel>(d, "text", 7);
			d.sprites = Parts<UISprite>(d, "sprite", 6);
			d.lines = Parts<UISprite>(d, "line", 4);
			d.holders = Parts<UISprite>(d, "holder", 5);
		}
		foreach (LineWithSprites l in all.OfType<LineWithSprites>().Where(l => l.label.Length == 0))
		{
			// a cost line's labels and icons, as many as its callers set
			l.label = Parts<UILabel>(l, "label", 3);
			l.sprites = Parts<UISprite>(l, "sprite", 3);
		}
		foreach (MinemapSetter m in all.OfType<MinemapSetter>().Where(m => m.stars[0] == null))
		{
			m.stars[0] = Part<UISprite>(m, "star").transform;
			Add<TweenScale>(m.stars[0].gameObject);
		}
		foreach (MineItem i in all.OfType<MineItem>().Where(i => i.stars.Length == 0))
		{
			// a mine's stars on the map, as many as the map's star animation flies in
			i.stars = Parts<UISprite>(i, "star", 3);
		}
		foreach (MegaquestProgressBar b in all.OfType<MegaquestProgressBar>().Where(b => b.transform.childCount == 0))
		{
			Part<UISprite>(b, "progress");
		}
		foreach (StatsAnimController a in all.OfType<StatsAnimController>().Where(a => a.progressTarget.GetComponent<ColorBlick>() == null))
		{
			Add<ColorBlick>(a.progressTarget.gameObject);
		}
		foreach (StatsAnimController a in all.OfType<StatsAnimController>().Where(a => a.ldbStatTabs.Tabs.Length == 0))
		{
			// the results' leaderboard tab sits in its tab container
			a.ldbTab.transform.parent = a.ldbStatTabs.transform;
			a.ldbStatTabs.Tabs = new[] { a.ldbTab };
		}
		foreach (RecipeFilter f in all.OfType<RecipeFilter>().Where(f => !(f.pooledTable.contentHandler is filteredGuicontentHandler)))
		{
			f.pooledTable.contentHandler = Part<GuiContentHandlerMarketItems>(f.pooledTable, "content");
		}
		foreach (GuiContainerCraftingRecipesExp c in all.OfType<GuiContainerCraftingRecipesExp>().Where(c => c.filter.pooledTable.contentHandler != c.recipeHandler))
		{
			// the crafting filter's own table of the owned recipes, a craft button each
			c.filter.pooledTable = Part<UITableWithPooledContent>(c.filter, "pooledTable");
			c.filter.pooledTable.contentHandler = c.recipeHandler;
			// its titles: the recipes of a category, the special recipes
			c.filter.titleText = new[] { "Recipes", "Special_recipes" };
			c.filter.pooledTable.contentInstantier = (GuiInstantier)Part(typeof(Starter).Assembly.GetType("GuiInstantierCraftingContainer"), c.filter.pooledTable, "instantier");
			// a filter button per category, tagged as RecipeFilter reads it
			c.filter.filterButtons = new[] { "Helm", "PickAxe", "Clothes", "Magic", "Ring", "Lantern", "Ingredient" }.Select(t => Part<FilterButton>(c.filter, t)).ToArray();
			foreach (FilterButton b in c.filter.filterButtons)
			{
				b.gameObject.tag = b.name;
			}
		}
		foreach (EndScreen e in all.OfType<EndScreen>().Where(e => e.tutorialLayer.transform.parent == e.transform))
		{
			// the tutorial layer, the menu's and the dig's alike, sits beside the screens: it stays on while the menu hides
			e.tutorialLayer.transform.parent = e.transform.parent;
		}
		foreach (EndScreen e in all.OfType<EndScreen>())
		{
			List<Gui> map = e.MainScreenSwitchableContainer.GuiSubscreen_MineMap.StaticSubGuis;
			if (map.Count == 0)
			{
				// the map sits on the map screen
				MinemapSetter setter = all.OfType<MinemapSetter>().First();
				setter.transform.parent = e.MainScreenSwitchableContainer.GuiSubscreen_MineMap.transform;
				map.Add(setter);
			}
			List<Gui> inventory = e.MainScreenSwitchableContainer.GuiSubscreen_Inventory.StaticSubGuis;
			if (inventory.Count == 0)
			{
				// the equipment sits on the inventory screen
				inventory.Add(Part<EquipmentSwitchingContainer>(e.MainScreenSwitchableContainer.GuiSubscreen_Inventory, "equipment"));
			}
		}
	}

	static T Part<T>(Component holder, string name) where T : Component
	{
		return (T)Part(typeof(T), holder, name);
	}

	static T[] Parts<T>(Component holder, string name, int count) where T : Component
	{
		return Enumerable.Range(0, count).Select(i => Part<T>(holder, name + i)).ToArray();
	}

	static Component Part(Type type, Component holder, string name)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = holder.transform;
		Component part = g.AddComponent(type);
		EngineHost.Fill(part);
		return part;
	}

	static T Add<T>(GameObject g) where T : Component
	{
		T part = g.AddComponent<T>();
		EngineHost.Fill(part);
		return part;
	}

	public static void Register()
	{
		EngineHost.SceneBuilt = Build;
		EngineHost.FillRule = Rule;
		EngineHost.SceneWoken = Woken;
		for (int i = 0; i < Names.Length; i++)
		{
			EngineHost.AddScene(Names[i], Roots[i].Select(n => typeof(Starter).Assembly.GetType(n)).Where(t => t != null).ToArray());
		}
	}

	// Resets the engine, loads scene 0 and runs frames until the game scene is open, then a second's worth
	// more so that its first screen is up.
	public static void Start(string dataPath, Action<string> log)
	{
		EngineHost.Reset();
		// a start is a new process: EgameStart's static billing table, which its Start fills, begins empty
		EgameStart.AliasCodeMiGu.Clear();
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
		EngineHost.Run(50);
	}

	// The shown object named NAME, or whose path ends with a/b/c.
	public static GameObject FindActive(string path)
	{
		string[] names = path.Split('/');
		return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.activeInHierarchy && EndsWith(g.transform, names));
	}

	static bool EndsWith(Transform t, string[] names)
	{
		for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
		{
			if (t == null || t.name != names[i])
			{
				return false;
			}
		}
		return true;
	}

	// What the screen shows: the active labels and sprites that show something.
	public static List<string> Screen()
	{
		List<string> lines = new List<string>();
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => !string.IsNullOrEmpty(l.text)))
		{
			lines.Add("label " + label.name + ": " + label.text);
		}
		foreach (UISprite sprite in UnityEngine.Object.FindObjectsOfType<UISprite>().Where(s => !string.IsNullOrEmpty(s.spriteName) && s.fillAmount > 0f))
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
		while (!EngineHost.HasQuit && (line = Console.ReadLine()) != null)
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
					// a tap is a touch too: the mouse is pressed for that frame (lessons wait on the press)
					EngineHost.Swipe(center, center, 1);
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
					Application.Quit();
					return 0;
				default:
					Console.WriteLine("commands: frames N | tap NAME or a/b/c | swipe up|down|left|right | key NAME | screen | quit");
					break;
			}
		}
		Scenes.Screen().ForEach(Console.WriteLine);
		// the end of input: the player quits
		Application.Quit();
		return 0;
	}
}
