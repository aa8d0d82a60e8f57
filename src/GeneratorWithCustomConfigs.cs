/*
 * Builds mine rows from per-depth generator configs made from the selected mine's data, and caps
 * the mine with a block of filler objects at the depth limit. OnMineSelected recycles the pooled
 * shape getters and configs, refills the four shape pools, and builds one config per mineData
 * entry. prepareDig reads mineData.configs at the same indices, so the two lists must line up.
 * canGenerateForRow then stops at the limit, and configUpdated and trySwitchConfig keep the shared
 * pools in step with the active config and depth.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*\
 * extends the basic generator with one thats configurable and that does not use the shapeiterator
 * instead it uses several instances of ShapeObjectGetter
\*/

public class GeneratorWithCustomConfigs : Generator
{
	/// <summary>
	/// Shape getter and ingredient pools, handed to every config's PrefabContainer through
	/// prepareGame; OnMineSelected refills the good, bad, easy and hard lists.
	/// </summary>
	public GeneratorPools pool = new GeneratorPools();
	public ShapeObjectGetter ShapeObjectGetterPrefab;

	/// <summary>
	/// Spare getters kept for reuse; getUnusedGetter pops from the end.
	/// </summary>
	List<ShapeObjectGetter> unusedShapeObjectGetter = new List<ShapeObjectGetter>();
	List<GeneratorConfig> unusedConfigs = new List<GeneratorConfig>();

	public ProbabilityPool itemIngredientPool;
	public AttributeAffectedProbabilityPool aappPrefab;

	public EndMineLine endMineObject;
	bool firstCantGeneratePassed = false;
	/// <summary>
	/// Mine depth in meters, replaced in prepareDig; rows end at meters*1.7 scene units, so 1500
	/// gives 2550.
	/// </summary>
	int meters = 1500;

	/// <summary>
	/// Returns true while the block's last row (row+rowTaken-1) lies within the depth limit.
	/// </summary>
	protected override bool canGenerateForRow(int row, int rowTaken, int minC, int maxC)
	{
		// The sign flip turns scene Y into a positive distance in either dig direction: digging
		// down, y=-2000 gives 2000 < 2550 and may generate, while y=-2600 does not.
		float mult = FunSingleton<Miner>.Instance.isUpUpUp ? 1 : -1;
		bool over = FunSingleton<Miner>.Instance.gridGenerator.positionMapper.GetRowSceneY(row+rowTaken-1)*mult < meters*1.7f;

		if (!over && !firstCantGeneratePassed)
		{
			firstCantGeneratePassed = true;

			// Finds the first row at or past the limit; the end block starts on the row after it.
			while (FunSingleton<Miner>.Instance.gridGenerator.positionMapper.GetRowSceneY(row)*mult < meters*1.7f)
				row++;

			MapPosition pos = new MapPosition(minC, row+1);

			// Fills rows row+1 to row+7 across columns minC to maxC-1.
			while (pos.row < row+8)
			{
				pos.col = minC;

				while (pos.col < maxC)
				{
					Vector3 ScenePos = GeneratorController.positionMapper.GetScenePositionFromMapped(pos, ZDepth);

					GeneratedObject obj = insteadNonGeneratedPrefab.InstantiateAsChildAtLocal(ScenePos, Quaternion.identity, generatedParent) as GeneratedObject;

					obj.GeneratorParent = this;
					OnObjectGeneratedAt(obj, pos.col, pos.row);

					if (obj.StateInPool == PoolableObject.STATE_IN_POOL.USED)
					{
						obj.Show();
						if (obj is TakeableObject)
						{
							// Coins are registered with their row inside the block, from 0 for the
							// first row up to 6.
							endMineObject.addCoin(obj as TakeableObject, pos.row-row-1);
						}
					}
					else
						Debug.LogError("error genearting end");

					pos.col++;
				}

				pos.row++;
			}
		}

		return over;
	}

	/// <summary>
	/// Resets the end state so a new dig builds its end block again, and applies depth and the
	/// equipment spawn multiplier to the configs.
	/// </summary>
	public override void prepareDig()
	{
		endMineObject.minePreset();
		firstCantGeneratePassed = false;
		ItemsEffects ef = EquipmentInventory.Instance.getCachedItemsEffects();

		meters = mineData.getMineDepth;

		for (int i = 0; i < GeneratorConfigs.Count; i++)
		{
			if (GeneratorConfigs[i].PrefabContainer != null)
				if (!GeneratorConfigs[i].PrefabContainer.prepareGame(mineData, i, pool))
					Debug.LogError("ERROR: GeneratorWithCustomConfigs.prepareDig() - wrong number: " + i);

			// The base probability is reread each call, so repeated calls do not compound; a base
			// of 0.1 with multiplier 2 is clamped to 0.1*1.5 = 0.15.
			GeneratorConfigs[i].ProbabilityToGenerate = mineData.configs[i].singleItemProbability * Mathf.Clamp(ef.itemSpawnRateMultiplay, 0.5f, 1.5f);
		}

		Vector3 pos = endMineObject.transform.localPosition;

		// Places the end object 3 units past the depth limit, measured from the miner.
		if (FunSingleton<Miner>.Instance.isUpUpUp)
			pos.y = FunSingleton<Miner>.Instance.transform.localPosition.y + meters * 1.7f + 3;
		else
			pos.y = FunSingleton<Miner>.Instance.transform.localPosition.y - meters * 1.7f - 3;

		endMineObject.transform.localPosition = pos;

		if (mineData != null)
			isGoldMine = mineData.mineLimitedType == DataForMine.MineLimitType.PerTime;
		else
			isGoldMine = false;
	}

	/// <summary>
	/// Pops a recycled config, or makes one whose PrefabContainer is a new aappPrefab instance
	/// parented here.
	/// </summary>
	GeneratorConfig getUnusedConfig()
	{
		if (unusedConfigs.Count <= 0)
		{
			GeneratorConfig pfx = new GeneratorConfig();

			pfx.PrefabContainer = Instantiate(aappPrefab);
			pfx.PrefabContainer.transform.parent = this.transform;

			return pfx;
		}
		else
		{
			GeneratorConfig pfx = unusedConfigs[unusedConfigs.Count - 1];
			unusedConfigs.RemoveAt(unusedConfigs.Count - 1);
			return pfx;
		}
	}

	ShapeObjectGetter getUnusedGetter()
	{
		if (unusedShapeObjectGetter.Count <= 0)
		{
			return Instantiate(ShapeObjectGetterPrefab);
		}
		else
		{
			ShapeObjectGetter pfx = unusedShapeObjectGetter[unusedShapeObjectGetter.Count-1];
			unusedShapeObjectGetter.RemoveAt(unusedShapeObjectGetter.Count - 1);
			return pfx;
		}
	}

	/// <summary>
	/// Called when a mine is selected and generation should be (re)prepared
	/// </summary>
	public void OnMineSelected()
	{
		// Returns every getter in the four pool lists to the spares, creating any list that is
		// null.
		if (pool.good != null)
		{
			for (int i = 0; i < pool.good.Count; i++)
			{
				unusedShapeObjectGetter.Add(pool.good[i]);
			}
			pool.good.Clear();
		}
		else
			pool.good = new List<ShapeObjectGetter>();

		if (pool.bad != null)
		{
			for (int i = 0; i < pool.bad.Count; i++)
			{
				unusedShapeObjectGetter.Add(pool.bad[i]);
			}
			pool.bad.Clear();
		}
		else
			pool.bad = new List<ShapeObjectGetter>();

		if (pool.easy != null)
		{
			for (int i = 0; i < pool.easy.Count; i++)
			{
				unusedShapeObjectGetter.Add(pool.easy[i]);
			}
			pool.easy.Clear();
		}
		else
			pool.easy = new List<ShapeObjectGetter>();

		if (pool.hard != null)
		{
			for (int i = 0; i < pool.hard.Count; i++)
			{
				unusedShapeObjectGetter.Add(pool.hard[i]);
			}
			pool.hard.Clear();
		}
		else
			pool.hard = new List<ShapeObjectGetter>();


		// With fewer than 16 spares, 16 more are added, so 10 spares become 26.
		if (unusedShapeObjectGetter.Count < 16)
		{
			for (int i = 0; i < 16; i++)
			{
				var toAdd = Instantiate(ShapeObjectGetterPrefab);
				toAdd.transform.parent = this.transform;
				toAdd.name = "pooled shape getter";
				unusedShapeObjectGetter.Add(toAdd);
			}
		}

		for (int i = 0; i < mineData.goodShapes.Count; i++)
		{
			ShapeObjectGetter obj = getUnusedGetter();
			obj.itemNames = mineData.goodShapes[i].data;
			obj.transform.parent = this.transform;
			// The quoted prefix is literal and 000 pads the index, so 7 becomes good_007.
			obj.name = i.ToString("'good_'000");
			pool.good.Add(obj);
		}

		for (int i = 0; i < mineData.badShapes.Count; i++)
		{
			ShapeObjectGetter obj = getUnusedGetter();
			obj.itemNames = mineData.badShapes[i].data;
			obj.transform.parent = this.transform;
			obj.name = i.ToString("'bad_'000");
			pool.bad.Add(obj);
		}

		for (int i = 0; i < mineData.easyShapes.Count; i++)
		{
			ShapeObjectGetter obj = getUnusedGetter();
			obj.itemNames = mineData.easyShapes[i].data;
			obj.transform.parent = this.transform;
			obj.name = i.ToString("'easy_'000");
			pool.easy.Add(obj);
		}

		for (int i = 0; i < mineData.hardShapes.Count; i++)
		{
			ShapeObjectGetter obj = getUnusedGetter();
			obj.itemNames = mineData.hardShapes[i].data;
			obj.transform.parent = this.transform;
			obj.name = i.ToString("'hard_'000");
			pool.hard.Add(obj);
		}


		for (int i = 0; i < GeneratorConfigs.Count; i++)
		{
			if (GeneratorConfigs[i].PrefabContainer != null)
			{
				unusedConfigs.Add(GeneratorConfigs[i]);
			}
		}

		GeneratorConfigs.Clear();


		// One config per mineData entry, in the same order, so UsedConfigIndex also indexes
		// mineData.configs.
		for (int r = 0; r < mineData.configs.Count; r++)
		{
			GeneratorConfig config = getUnusedConfig();
			config.PrefabContainer.name = r.ToString("'zzzProbabilityGetter_'000");

			if (helper != null)
				config.PrefabContainer.Initialise(helper);

			DataForMine.GeneratorConfigs pfx = mineData.configs[r];
			config.ProbabilityToGenerate = pfx.singleItemProbability;
			config.SwitchNextOnDepthReached = pfx.toMeters;
			config.SingleItems = itemIngredientPool;

			GeneratorConfigs.Add(config);
		}

		SetStartingConfig();
	}

	protected override void configUpdated()
	{
		base.configUpdated();


		// The active config's mana potion and ingredient points go to nodes 0 and 1, then
		// setProbabilities recomputes the pool.
		DataForMine.GeneratorConfigs pfx = mineData.configs[UsedConfigIndex];
		itemIngredientPool.ProbablityNodes[0].GenerationProbabiltyPoints = pfx.manaPotionAsFree;
		itemIngredientPool.ProbablityNodes[1].GenerationProbabiltyPoints = pfx.ingredientAsFree;
		itemIngredientPool.setProbabilities();
	}

	public override void Initialise(GeneratorController controller)
	{
		base.Initialise(controller);

		pool.ingredients.Initialise(helper);
		pool.MagicFlask.Initialise(helper);

		itemIngredientPool.Initialise(helper);
	}

	/// <summary>
	/// Also reports the current depth to the ingredient pool.
	/// </summary>
	public override void trySwitchConfig(float ActualDepth)
	{
		base.trySwitchConfig(ActualDepth);

		pool.ingredients.onDistanceGeneratePassed(ActualDepth);
	}
}
