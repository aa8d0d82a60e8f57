using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A dig built as the game scene would hold it (the scene doesn't hold the miner and the generator yet):
// the managers the generated objects reach, the miner with its drill, the generator and its prefabs.
public abstract class DigTest : EngineTest
{
	// Points a singleton at an object the test built (as a scene loader would find it).
	internal class Slot<T> : FunSingleton<T> where T : FunSingleton<T>
	{
		public static void Set(T t) { m_Instance = t; }
	}

	internal static T Make<T>(string name, bool active = true, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (!active)
			go.SetActive(false);
		if (parent != null)
			go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	static T Prefab<T>(string name) where T : GeneratedObject
	{
		return Make<T>(name, false);
	}

	protected GeneratorController controller;
	protected GeneratorWithCustomConfigs gen;
	protected Transform dig;
	protected Collider drill;

	void BuildDig()
	{
		GuiManager gui = Make<GuiManager>("gui", false);
		gui.GuiLayerGameobject = new GameObject("layer");
		Slot<GuiManager>.Set(gui);
		ObjectPoolsManager pools = Make<ObjectPoolsManager>("pools", false);
		pools.Ingame = Make<ObjectPool>("ingame");
		Slot<ObjectPoolsManager>.Set(pools);
		dig = new GameObject("dig").transform;
		Miner miner = Make<Miner>("miner", false, dig);
		Slot<Miner>.Set(miner);
		LabelScript label = miner.labelScriptPrefab = Make<LabelScript>("label", false);
		label.gameObject.AddComponent<tk2dTextMesh>();
		label.curve = label.alphaShowUp = label.moveXCurve = label.moveYCurve = label.shakeCurve = new AnimationCurve();
		label.blickColor = new[] { Color.white };
		miner.followMinerY = dig;
		miner.hitFlash = miner.nearMissFlash = new GameObject("flash");
		miner.mouth = Make<MinerMouthInGame>("mouth");
		miner.mouth.mouthSprite = miner.mouth.clonemouthSprite = Make<tk2dSprite>("mouthSprite");
		Slot<SizeManagerForGeneratig>.Set(Make<SizeManagerForGeneratig>("size", false));
		drill = Make<BoxCollider>("MinerDrill");
		drill.tag = "Miner";
		drill.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		miner.gridGenerator = controller = Make<GeneratorController>("grid");
		Make<InventoryOfItems>("items");
		ResourcesManager res = Make<ResourcesManager>("resources", false);
		res.itemSprites = Make<tk2dSpriteCollectionData>("sprites");
		res.defaultEquipmentSprite = new string[(int)EquipmentInventory.CATEGORIES.TOTAL_NUM];
		res.gameObject.SetActive(true);
		Make<MinesInstanceManager>("mines");
		Make<SpecialOfferManager>("offers").specialOfferMines = new List<DataForMine>();
		Make<MineManager>("mineManager");
		Make<EquipmentInventory>("equipment");
		Make<ScoreManager>("score");
		Make<TutorialProgressManager>("tutorial").enabled = false;
		Make<AttributeManager>("attributes");
		Make<EnergyManagerWithBatteries>("energy");
		GemSetManager gems = Make<GemSetManager>("gems", false);
		Slot<GemSetManager>.Set(gems);
		Make<Camera>("camera").tag = "MainCamera";
		ParticlesPlayer particles = Make<ParticlesPlayer>("particles");
		particles.itemParticles = particles.bigItemParticles = Make<PoolableParticleLoop>("shine", false);
		particles.itemParticles.particles = particles.itemParticles.gameObject.AddComponent<ParticleSystem>();

		gen = Make<GeneratorWithCustomConfigs>("generator");
		SpiderNetEnemy net = Prefab<SpiderNetEnemy>("SpiderNetEnemy");
		net.TakenCols = controller.MaxColGenerated - controller.MinColGenerated;
		net.partPrefab = Make<PoolableObject>("netPart", false);
		net.boxCollider = net.gameObject.AddComponent<BoxCollider>();
		net.tag = "spiderNet";
		Enemy enemy = Prefab<Enemy>("Enemy");
		enemy.tag = "spider";
		enemy.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		Coin coin = Prefab<Coin>("Coin");
		coin.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		gen.Prefabs.AddRange(new GeneratedObject[] { coin, Prefab<Diamond>("Diamond"), enemy, net });
		gen.Prefabs.Add(Prefab<EmptyManaVial>("EmptyManaVial"));
		gen.insteadNonGeneratedPrefab = Prefab<Coin>("EndCoin");
		gen.ShapeObjectGetterPrefab = Make<ShapeObjectGetter>("shapeGetter", false);
		gen.aappPrefab = Make<AttributeAffectedProbabilityPool>("aapp", false);
		gen.endMineObject = Make<EndMineLine>("end", false, dig);
		gen.endMineObject.lineCol = Make<LineCollider>("line", true, gen.endMineObject.transform);
		gen.pool.ingredients = Make<IngredientObjectGetter>("ingredients");
		gen.pool.ingredients.prefabToGenerate = Prefab<IngredientObject>("Ingredient");
		gen.pool.ingredients.stonePrefab = Prefab<SubstituedEnemy>("Stone");
		gen.pool.MagicFlask = Make<SingleObjectGetter>("flask");
		gen.pool.MagicFlask.prefabToGenerate = gems.gemPrefab = Prefab<Gem>("Gem");
		gems.gemPrefab.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		gen.itemIngredientPool = Make<ProbabilityPool>("itemPool");
		gen.itemIngredientPool.ProbablityNodes.Add(new ProbabilityPool.ProbabilityNode { getter = gen.pool.MagicFlask });
		gen.itemIngredientPool.ProbablityNodes.Add(new ProbabilityPool.ProbabilityNode { getter = gen.pool.ingredients });
	}

	protected List<GeneratedObject> Placed()
	{
		return dig.GetComponentsInChildren<GeneratedObject>().Where(o => o.gameObject.activeSelf).ToList();
	}

	protected void StartDig()
	{
		BuildDig();
		EngineHost.SetSeed(7);
		EngineHost.Step();
		MineManager.Instance.forceSetSelectedMine(MineManager.Instance.getMineDataByNum(1));
		gen.mineData = MineManager.Instance.selectedMineData;
		ToolsGameObject.BroadcastAll("OnMineSelected");
		ToolsGameObject.BroadcastAll("OnPrepareStart", false);
		ToolsGameObject.BroadcastAll("OnPregenerate");
	}
}

// Issue 7 / job 5: the mine generator places the rows of a mine from its DataForMine.
public class GeneratorTests : DigTest
{
	// Every placed object sits on its own cells inside the grid, at the mapper's position, and is one the mine names.
	void CheckPlaced(int fromRow, int toRow, params string[] extra)
	{
		DataForMine mine = gen.mineData;
		HashSet<string> names = new HashSet<string>(mine.goodShapes.Concat(mine.easyShapes).Concat(mine.hardShapes).Concat(mine.badShapes).SelectMany(s => s.data).Concat(extra)) { "Gem", "Ingredient", "Stone", "EmptyManaVial" };
		HashSet<string> cells = new HashSet<string>();
		foreach (GeneratedObject o in Placed())
		{
			MapPosition at = o.mappedPositions[0];
			Assert.InRange(at.col, controller.MinColGenerated, controller.MaxColGenerated - o.TakenCols);
			Assert.InRange(at.row, fromRow, toRow);
			Assert.Equal(controller.positionMapper.GetScenePositionFromMapped(at, 0f), o.transform.localPosition);
			for (int r = at.row; r < at.row + o.TakenRows; r++)
				for (int c = at.col; c < at.col + o.TakenCols; c++)
					Assert.True(cells.Add(c + "," + r), "two objects on " + c + "," + r);
			Assert.Contains(o.Prefab.name, names);
		}
	}

	// Issue 7's check: the rows ahead of the miner hold the mine's shapes and items (a shape of three
	// started on the last row runs two rows on), and clearing the game removes them all.
	[Fact]
	public void GeneratesTheRowsOfAMineFromItsDataAndClearsThem()
	{
		StartDig();
		Assert.True(Placed().Count >= 8);
		CheckPlaced(controller.FirstRow, controller.RowsAhead + 2);
		Assert.Contains(Placed(), o => o is Enemy);
		Assert.Contains(Placed(), o => o is Coin);
		Assert.Equal(0, gen.UsedConfigIndex);
		Assert.Equal(0, EngineHost.ErrorCount);

		gen.OnClearGame();
		Assert.Empty(Placed());
	}

	// Job 5: rows follow the miner down, the second config takes over at its depth, rows left behind
	// are freed, and past the mine's depth the finish rows of coins fill every column.
	[Fact]
	public void FollowsTheMinerSwitchesConfigByDepthAndEndsWithTheFinishRows()
	{
		StartDig();
		int depthRow = Mathf.CeilToInt(gen.mineData.configs[0].toMeters * Miner.coordToMeter / controller.positionMapper.RowDistance);
		Miner.Instance.transform.localPosition = new Vector3(0f, controller.positionMapper.GetRowSceneY(depthRow), 0f);
		EngineHost.Step();
		Assert.Equal(1, gen.UsedConfigIndex);
		CheckPlaced(depthRow - controller.RowsBehind, depthRow + controller.RowsAhead + 2);

		int endRow = Mathf.CeilToInt(gen.mineData.mineDepth * Miner.coordToMeter / controller.positionMapper.RowDistance);
		Miner.Instance.transform.localPosition = new Vector3(0f, controller.positionMapper.GetRowSceneY(endRow + 2), 0f);
		EngineHost.Step();
		CheckPlaced(endRow - 2 - controller.RowsBehind, endRow + 2 + controller.RowsAhead, "EndCoin");
		for (int c = controller.MinColGenerated; c < controller.MaxColGenerated; c++)
			Assert.Contains(Placed(), o => o.Prefab.name == "EndCoin" && o.mappedPositions[0].col == c && o.mappedPositions[0].row == endRow + 1);
		Assert.Equal(-gen.mineData.mineDepth * Miner.coordToMeter - 3f, gen.endMineObject.transform.localPosition.y, 3);
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
