// The mine run's parts of the game scene: the generator's prefab per kind of generated object, its pools
// (the mana potion and the ingredients), the enemies' near-miss triggers, the miner's coin magnet and the set
// values of the prefabs.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void SetMineRun(Component[] all)
	{
		foreach (Generator g in all.OfType<Generator>().Where(g => g.Prefabs.Count == 0 && TemplateOf(g.transform) == null))
		{
			// a prefab per kind of generated object, named after it as the mine shapes name them
			foreach (Type t in typeof(Generator).Assembly.GetTypes().Where(t => typeof(GeneratedObject).IsAssignableFrom(t) && !t.IsAbstract))
			{
				// its own trigger box (the miner passes through), a cell less the gap between cells
				BoxCollider box = new GameObject(t.Name).AddComponent<BoxCollider>();
				box.transform.parent = g.transform;
				box.isTrigger = true;
				box.size = new Vector3(3f, 3f, 1f);
				Component prefab = box.gameObject.AddComponent(t);
				EngineHost.Fill(prefab);
				// an enemy's tag names its kind, its statistics name what the bag counts it as; a net stays while the miner passes through it; a coin scores as coins
				if (prefab is SpiderNetEnemy)
				{
					prefab.tag = "spiderNet";
					((Enemy)prefab).StatisticsName = "spiderNet";
					((Enemy)prefab).multipleObject = true;
				}
				else if (t == typeof(Enemy))
				{
					prefab.tag = "stone";
					// the clan quests count the stones by this name
					((Enemy)prefab).StatisticsName = "stone-rock";
				}
				else if (prefab is Coin)
				{
					((Coin)prefab).itemTypeForScore = ScoreManager.scoreType.coins;
				}
				else if (prefab is Teleport)
				{
					// a teleport sends the miner back up 20 meters, and so shows only deeper than that
					((Teleport)prefab).teleportDist = 20f;
				}
				else if (prefab is HealthPotion)
				{
					((HealthPotion)prefab).healthAdd = 10;
				}
				if (prefab is Enemy)
				{
					// the near-miss trigger around the enemy, a column to each side: passing beside it is a near miss
					NearMissChecker near = ((Enemy)prefab).nearMissChecker;
					near.baseEnemy = (Enemy)prefab;
					BoxCollider around = near.gameObject.AddComponent<BoxCollider>();
					around.isTrigger = true;
					around.size = new Vector3(3f * new BlockPositionMapper().ColDistance, 1f, 1f);
				}
				MakeTemplate(prefab.gameObject);
				g.Prefabs.Add((GeneratedObject)prefab);
			}
		}
		foreach (Miner m in all.OfType<Miner>().Where(m => m.minerClones == null || m.minerClones.Length == 0))
		{
			// the miner's two copies in the magic are the ones its magic animation shows beside it
			m.minerClones = new[] { m.magicGainAnim.leftCopy, m.magicGainAnim.rightCopy };
		}
		foreach (MinerCopy c in all.OfType<MinerCopy>().Where(c => c.GetComponent<Collider>() == null))
		{
			// a copy of the miner in the magic takes what it runs into, as the miner's drill does
			BoxCollider box = c.gameObject.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(1f, 1f, 10f);
			c.tag = "Miner";
			c.mColider = box;
		}
		foreach (Miner m in all.OfType<Miner>().Where(m => m.coinMagnet.GetComponent<Collider>() == null))
		{
			// the magnet booster draws in the coins a cell each way around the miner (the next column to each side),
			// as deep as the drill reaches
			BlockPositionMapper cells = new BlockPositionMapper();
			BoxCollider magnet = m.coinMagnet.AddComponent<BoxCollider>();
			magnet.isTrigger = true;
			magnet.size = new Vector3(3f * cells.ColDistance, 3f * cells.RowDistance, 10f);
			m.coinMagnet.tag = "CoinMagnet";
		}
		foreach (MinerAnimator a in all.OfType<MinerAnimator>().Where(a => a.helmSprite.collection == null || a.helmSprite.collection.spriteDefinitions.Length == 0))
		{
			// the miner's helmets: the bare head, then the helmet sprite that a helmet shows (the items' own sprite)
			a.helmSprite.collection = Part<tk2dSpriteCollectionData>(a.helmSprite, "helmets");
			a.helmSprite.collection.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "head" }, new tk2dSpriteDefinition { name = "helmet" } };
		}
		foreach (LabelScript l in all.OfType<LabelScript>().Where(l => l.blickColor.Length == 0))
		{
			// the score label over the miner blinks in white
			l.blickColor = new[] { Color.white };
		}
		foreach (GeneratorWithCustomConfigs g in all.OfType<GeneratorWithCustomConfigs>().Where(g => g.itemIngredientPool.ProbablityNodes.Count == 0 && g.Prefabs.Count > 0))
		{
			// the free single items, whose points each mine config sets: a mana potion (the flask GemSetManager
			// counts), then an ingredient (or its stone), each its own getter of the generator's prefab
			Gem gem = g.Prefabs.OfType<Gem>().First();
			g.pool.MagicFlask = Part<SingleObjectGetter>(g, "MagicFlask");
			g.pool.MagicFlask.prefabToGenerate = gem;
			foreach (GemSetManager m in all.OfType<GemSetManager>())
			{
				m.gemPrefab = gem;
			}
			g.pool.ingredients = Part<IngredientObjectGetter>(g, "ingredients");
			g.pool.ingredients.prefabToGenerate = g.Prefabs.First(p => p.GetType() == typeof(IngredientObject));
			g.pool.ingredients.stonePrefab = g.Prefabs.OfType<SubstituedEnemy>().First();
			g.itemIngredientPool.ProbablityNodes.Add(new ProbabilityPool.ProbabilityNode { getter = g.pool.MagicFlask });
			g.itemIngredientPool.ProbablityNodes.Add(new ProbabilityPool.ProbabilityNode { getter = g.pool.ingredients });
		}
	}
}
