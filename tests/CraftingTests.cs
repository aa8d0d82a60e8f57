using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Crafting. A known recipe takes its two ingredients into a slot, whose timer runs in the menu
// or is cut short for crystals, and collecting gives the gear; an untried pair is an experiment that
// teaches its recipe.
public class CraftingTests : EngineTest
{
	ExperimentProgressManager lab;
	InventoryItemRecipe helmet;

	void Open(bool known, int plastic = 3)
	{
		// a player past the crafting lessons, so the menu's crafting button opens the crafting screen
		PlayerPrefs.SetString("TutorialProgressManager", GameSaver.SerializeObjectToString(new TutorialProgressManager.TutorialData
		{
			finishedMine = 5, allowMissions = true, equipmentAllowed = true, craftingState = TutorialProgressManager.CraftingTutorialState.finished,
		}, typeof(TutorialProgressManager.TutorialData)));
		StartPastTutorial();
		lab = ExperimentProgressManager.Instance;
		helmet = ResourcesManager.Instance.getRecipeByName("Basic helmet");
		if (known)
		{
			InventoryOfRecipes.Instance.Add(helmet.name, 1, true);
		}
		InventoryOfItems.Instance.Add("plastic", plastic, true);
		InventoryOfItems.Instance.Add("wood", 2, true);
		SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, 500);
	}

	[Fact]
	public void KnownRecipeUsesIngredientsAndSpeedUpGivesTheGear()
	{
		Open(true);
		int errors = EngineHost.ErrorCount;
		Assert.True(lab.startExperiment(helmet, 0));
		Assert.Equal(1, InventoryOfItems.Instance.GetAmount("plastic"));
		Assert.Equal(0, InventoryOfItems.Instance.GetAmount("wood"));
		Assert.True(lab.stillRun(0));
		int cost = lab.getSpeedupCost(lab.getExperimentData(0).timeToFinish);
		Assert.True(lab.speedUp(0, null));
		Assert.Equal(500 - cost, SpecialInvetory.Instance.DiamondsCount);
		Assert.False(lab.stillRun(0));
		Assert.Equal((int)helmet.result.Category, lab.collectExperiment(0));
		Assert.False(lab.inUse(0));
		Assert.Equal(1, EquipmentInventory.Instance.getCountItemWithBaseName(helmet.name));
		Assert.Equal(errors, EngineHost.ErrorCount);
	}

	[Fact]
	public void UntriedPairIsAnExperimentWhoseTimerRunsOutInTheMenuAndTeachesTheRecipe()
	{
		Open(false);
		int finished = -1;
		lab.someExperimentFinish += slot => finished = slot;
		Assert.True(lab.startExperiment(helmet, 1));
		Assert.True(lab.getExperimentData(1).isExperiment);
		Assert.Equal(3, InventoryOfItems.Instance.GetAmount("plastic"));
		EngineHost.Run(5);
		Assert.True(lab.stillRun(1));
		lab.getExperimentData(1).startProgressTime = DateTime.UtcNow.AddSeconds(-lab.getExperimentData(1).targetTime - 1);
		EngineHost.Run(1);
		Assert.Equal(1, finished);
		Assert.True(lab.collectExperiment(1) >= 0);
		Assert.Equal(1, InventoryOfRecipes.Instance.GetAmount(helmet.name));
		Assert.Equal(0, EquipmentInventory.Instance.getCountItemWithBaseName(helmet.name));
		// the menu's crafting button opens the crafting screen
		UICamera.Click(Scenes.FindActive("CraftingButtonCollider"));
		EngineHost.Run(30);
		Assert.True(ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Crafting.IsShowed);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void StartIsRefusedWithoutIngredientsOrInATakenSlot()
	{
		Open(true, 1);
		Assert.False(lab.startExperiment(helmet, 0));
		Assert.False(lab.inUse(0));
		Assert.True(DialogGui.Instance.IsShowed);
		InventoryOfItems.Instance.Add("plastic", 3, true);
		Assert.True(lab.startExperiment(helmet, 0));
		InventoryOfItems.Instance.Add("wood", 2, true);
		Assert.False(lab.startExperiment(helmet, 0));
		Assert.Equal(2, InventoryOfItems.Instance.GetAmount("plastic"));
	}

	// A player past the crafting lessons whose bag, and the ingredients ever found, are the given ones.
	void StartWithBag(string bag)
	{
		PlayerPrefs.SetString("InventoryOfItems", bag);
		PlayerPrefs.SetString("InventoryOfMaxTakenItems", bag);
		PlayerPrefs.SetString("TutorialProgressManager", "<TutorialData><finishedMine>5</finishedMine><allowMissions>true</allowMissions><equipmentAllowed>true</equipmentAllowed><craftingState>finished</craftingState></TutorialData>");
		StartPastTutorial();
	}

	// Four kinds of ingredients found lie on the experiment's pages three to a page, as many as a page shows.
	[Fact]
	public void ExperimentPagesHoldAsManyIngredientsAsAPageShows()
	{
		string bag = "<dictionary>" + string.Concat(new[] { "Basic fibre", "plastic", "wood", "Onyx" }.Select(i => "<item><key><string>" + i + "</string></key><value><int>1</int></value></item>")) + "</dictionary>";
		StartWithBag(bag);
		Tap("CraftingButtonCollider");
		GuiContainerExperiment_Tables tables = UnityEngine.Object.FindObjectOfType<ExperimentScreen>().GuiContainer_ExperimentTablesInstance;
		Assert.Equal(new[] { 3, 1 }, tables.Tables.Select(t => ((UITableDynamicXY)t).SubGuisInstantiated.Count));
	}

	// Basic fibre and plastic tapped onto the experiment table, the Basic clothes recipe known: Try it takes
	// them and starts crafting Basic clothes in the first slot, with no exception; the recipes tab lists the recipe.
	[Fact]
	public void TryItOnAKnownRecipesIngredientsStartsItsCraftingInASlot()
	{
		string bag = "<dictionary><item><key><string>Basic fibre</string></key><value><int>3</int></value></item><item><key><string>plastic</string></key><value><int>1</int></value></item></dictionary>";
		PlayerPrefs.SetString("InventoryOfRecipes", "<RecipesData><owned><item><key><string>Basic clothes</string></key><value><int>1</int></value></item></owned></RecipesData>");
		StartWithBag(bag);
		Tap("CraftingButtonCollider");
		Tap("InventoryItemPrefab0/ButtonCollider");
		Tap("InventoryItemPrefab1/ButtonCollider");
		Tap("TryItButtonCollider");
		Assert.True(ExperimentProgressManager.Instance.stillRun(0));
		Assert.Equal("Basic clothes", ExperimentProgressManager.Instance.getExperimentData(0).recipeName);
		// the recipes tab: no special recipe yet, then the clothes listed under the recipes' own title
		Tap("RecipesTab");
		Assert.Contains("label title: Special recipes", Scenes.Screen());
		Assert.Contains("label noRecipeLabel: You have no special recipes yet.", Scenes.Screen());
		Tap("Clothes");
		Assert.Contains("label title: Recipes", Scenes.Screen());
		Assert.DoesNotContain(Scenes.Screen(), l => l.StartsWith("label noRecipeLabel"));
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
