using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A dig in the game scene as play builds it: past the tutorial, a mine tapped on the map and the dig started.
public abstract class DigTest : EngineTest
{
	protected GeneratorController controller;
	protected GeneratorWithCustomConfigs gen;
	protected Collider drill;

	protected List<GeneratedObject> Placed()
	{
		return Object.FindObjectsOfType<GeneratedObject>().Where(o => o.gameObject.activeSelf && o.StateInPool == PoolableObject.STATE_IN_POOL.USED && o.GeneratorParent == gen).ToList();
	}

	// The mine the map shows at index, its dig started from the booster screen (with a life).
	protected void StartDig(int mine = 0)
	{
		StartPastTutorial();
		EngineHost.SetSeed(7);
		UICamera.Click(Object.FindObjectOfType<MinemapSetter>().mines[mine].gameObject);
		EngineHost.Run(30);
		UICamera.Click(ScreenGuiContainer.Instance.BoosterScreen.StartDigButton);
		EngineHost.Step();
		controller = Miner.Instance.gridGenerator;
		gen = Object.FindObjectOfType<GeneratorWithCustomConfigs>();
		drill = Miner.Instance.drillCollider;
	}

	// Moves the miner's drill (its box, which sits below the miner's centre) down past the object, dx to its side.
	protected void PassDown(GeneratedObject e, float dx)
	{
		Vector3 at = e.transform.position - (drill.bounds.center - drill.transform.position);
		for (float y = 3f; y > -3.5f; y -= 1f)
		{
			drill.transform.position = at + new Vector3(dx, y, 0f);
			EngineHost.Step();
		}
	}
}

// The mine generator places the rows of a mine from its DataForMine.
public class GeneratorTests : DigTest
{
	// Every placed object sits on its own cells inside the grid, at the mapper's position, and is one the mine names.
	void CheckPlaced(int fromRow, int toRow, params string[] extra)
	{
		DataForMine mine = gen.mineData;
		HashSet<string> names = new HashSet<string>(mine.goodShapes.Concat(mine.easyShapes).Concat(mine.hardShapes).Concat(mine.badShapes).SelectMany(s => s.data).Concat(extra)) { "Gem", "IngredientObject", "SubstituedEnemy", "EmptyManaVial" };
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
			Assert.True(names.Contains(o.Prefab.name), o.Prefab.name + " is not one the mine names");
		}
	}

	// The rows ahead of the miner hold the mine's shapes and items (a shape of three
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

	// Rows follow the miner down, the second config takes over at its depth, rows left behind
	// are freed, and past the mine's depth the finish rows of coins fill every column.
	[Fact]
	public void FollowsTheMinerSwitchesConfigByDepthAndEndsWithTheFinishRows()
	{
		StartDig();
		int depthRow = Mathf.CeilToInt(gen.mineData.configs[0].toMeters * Miner.coordToMeter / controller.positionMapper.RowDistance);
		Miner.Instance.transform.localPosition = new Vector3(0f, controller.positionMapper.GetRowSceneY(depthRow), 0f);
		EngineHost.Step();
		Assert.Equal(1, gen.UsedConfigIndex);
		// the mine's finish (eight rows placed at once) may already be in sight at that depth
		string end = gen.insteadNonGeneratedPrefab.name;
		int endRow = Mathf.CeilToInt(gen.mineData.mineDepth * Miner.coordToMeter / controller.positionMapper.RowDistance);
		CheckPlaced(depthRow - controller.RowsBehind, Mathf.Max(depthRow + controller.RowsAhead + 2, endRow + 8), end);

		Miner.Instance.transform.localPosition = new Vector3(0f, controller.positionMapper.GetRowSceneY(endRow + 2), 0f);
		EngineHost.Step();
		CheckPlaced(endRow - 2 - controller.RowsBehind, endRow + 2 + controller.RowsAhead, end);
		for (int c = controller.MinColGenerated; c < controller.MaxColGenerated; c++)
			Assert.Contains(Placed(), o => o.Prefab.name == end && o.mappedPositions[0].col == c && o.mappedPositions[0].row == endRow + 1);
		Assert.Equal(-gen.mineData.mineDepth * Miner.coordToMeter - 3f, gen.endMineObject.transform.localPosition.y, 3);
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
