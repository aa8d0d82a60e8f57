/*
 * Holds one mine's design data as a Unity asset. It covers the mine's look and world, how it
 * unlocks, its depth, time and star thresholds, and the miner's speed, magic and line settings. It
 * also holds the shapes, weights and ingredients the generator draws from. Mines sort by mineIndex
 * through CompareTo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataForMine : ScriptableObject, IComparable
{
	public enum MineType
	{
		Basic,
		Speed,
		UpUpUp
	}

	public enum MineLimitType
	{
		Unlimited,
		/// <summary>
		/// NoLimit and Always have the same value as Unlimited, so stored values and comparisons
		/// treat the three as one.
		/// </summary>
		NoLimit = Unlimited,
		Always = Unlimited,
		PerTime,
		Level
	}

	public enum LockType
	{
		free,
		levelLock,
		crystalLock,
		machinePartLock,
		notInAlpha,
		mineQuestLock,
		mineQuestAndStars
	}

	public enum SkillNeeded
	{
		HEALTH,
		MAGIC,
		NOTHING
	}

	// The worlds, in the order of MineManager.bgNames; notSelected marks none (and the sound bundle).
	public enum MineBG
	{
		ClassicFirstWorld,
		bg1,
		bg2,
		bg3,
		bg4,
		bg5,
		bg6,
		bg7,
		bg8,
		/// <summary>
		/// NUMBER_OF_WORLDS equals the count of the entries before it, 9, and sits ahead of
		/// notSelected, so a loop over worlds can stop at it.
		/// </summary>
		NUMBER_OF_WORLDS,
		notSelected
	}

	// The mine's picture on the map, in the order of MinemapSetter.mineSpriteNames.
	public enum MineWorldImage
	{
		classic,
		classicSpecial,
		winter,
		winterSpecial,
		alice,
		aliceSpecial,
		steam,
		steamSpecial
	}

	[Serializable]
	public class ChangeOnDistance
	{
		public int distance;
		public int newProbability;
		public int newInstoneprobability = -1;
		public int newInIceprobability = -1;
	}

	[Serializable]
	public class IngredientToGenerate
	{
		public string name;
		public int probabilityPoint;
		public int maxToGenerate;
		public bool onlyHeroic;
		public int probabilityInStone = -1;
		public int probabilityInIce = -1;
		public ChangeOnDistance[] changeArray;

		public IngredientToGenerate()
		{
		}

		public IngredientToGenerate(string name, int probabilityPoint, int maxToGenerate, bool onlyHeroic)
		{
			this.name = name;
			this.probabilityPoint = probabilityPoint;
			this.maxToGenerate = maxToGenerate;
			this.onlyHeroic = onlyHeroic;
		}
	}

	// One shape: the names of the objects that make it.
	[Serializable]
	public class DataAllowedToGenerate
	{
		public string[] data;
	}

	// One generator phase, used until the depth toMeters.
	[Serializable]
	public class GeneratorConfigs
	{
		public float singleItemProbability;
		public int toMeters;
		public int manaPotionAsFree;
		public int ingredientAsFree;
	}

	public int mineIndex;
	public MineWorldImage mineType;
	public MineBG mineBGType;
	public MineType mineSpecial;
	public MineLimitType mineLimitedType;

	//unlocking
	public LockType lockType;
	public int unlockLevel;
	public int unlockData2;
	public int crystalCost;
	public SkillNeeded skillLimit = SkillNeeded.NOTHING;
	public int skillValue;
	public bool required;

	//quest and stars
	public int mineDepth = 100;
	public float mineTime = 60f;
	public float[] starScorePart = new float[] { 0.3f, 0.6f, 0.9f };
	public float minTimeForBonus;
	public float allBonusTime;

	//miner
	public float startSpeed = 1f;
	public float acceleratePer = 50f;
	public float accelerateValue = 0.1f;
	public float baseMagicDuration = 3f;
	public float drillMultiplay = 1f;
	public int baseLineCoun = 3;
	public List<int> addLineAfterMeters = new List<int>();

	//shadow
	public float shadowAlpha;
	public float innerCircleSize;
	public float diffSize;

	//generating
	public List<DataAllowedToGenerate> goodShapes = new List<DataAllowedToGenerate>();
	public List<DataAllowedToGenerate> badShapes = new List<DataAllowedToGenerate>();
	public List<DataAllowedToGenerate> easyShapes = new List<DataAllowedToGenerate>();
	public List<DataAllowedToGenerate> hardShapes = new List<DataAllowedToGenerate>();
	public List<GeneratorConfigs> configs = new List<GeneratorConfigs>();
	/// <summary>
	/// These weights become the nodes of AttributeAffectedProbabilityPool: one per shape group,
	/// plus magic, ingredient and empty magic. They are relative points, so a group with 20 against
	/// a total of 100 is drawn a fifth of the time. A group without shapes gets weight zero there,
	/// whatever its points.
	/// </summary>
	public int emptyMagicProbability;
	public int magicProbability;
	public int goodProbability;
	public int easyProbability;
	public int hardProbability;
	public int badProbability;
	public int ingredientProbability;
	public int drilledIngredientProbability;
	public int drilledIngredientLimit;
	public bool[] bigEnemis = new bool[8];
	public bool allowHealthPotions = true;
	public float chanceToIngredientInIce;
	public float chanceToNonspecifienIcoBlock;
	public int chanceToSpecialCoins;
	public int wormLength = 9;
	public Vector3 wormSpeedInGame = new Vector3(0f, 7f, 0f);
	public List<IngredientToGenerate> allowedIngredient = new List<IngredientToGenerate>();
	public List<string> specialRecipesAvailable = new List<string>();
	public int specialRecipeProbability = 1000;

	//chests: cumulative probabilities of each chest type and the depth it needs
	public int[] treasureChestProbabilities = new int[] { 50, 75, 88, 95, 97, 100 };
	/// <summary>
	/// Read as cumulative, the defaults give the six chest types shares of 50, 25, 13, 7, 2 and 3.
	/// </summary>
	public int[] treasureChestDepth = new int[] { 30, 50, 80, 120, 150 };

	public List<ChangeOnDistance> offlineLeaderboard = new List<ChangeOnDistance>();

	/// <summary>
	/// DepthController uses this as the depth a finished dig counts as.
	/// </summary>
	public int getMineDepth
	{
		get { return mineDepth; }
	}

	// The ingredients of this mine count as seen, so shops and chests may offer them.
	public void registerAllItems()
	{
		// Registers the name of every allowed ingredient, including those marked onlyHeroic.
		for (int i = 0; i < allowedIngredient.Count; i++)
		{
			InventoryOfItems.Instance.registerItem(allowedIngredient[i].name);
		}
	}

	/// <summary>
	/// Matches by name only, so any ingredient object with the same name counts as contained.
	/// </summary>
	public bool containIngredient(InventoryItemIngredient ingredient)
	{
		for (int i = 0; i < allowedIngredient.Count; i++)
		{
			if (allowedIngredient[i].name == ingredient.name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Anything that is not a DataForMine, including null, compares as smaller, so such entries
	/// sort before the mines.
	/// </summary>
	public int CompareTo(object obj)
	{
		DataForMine other = obj as DataForMine;
		if (other == null)
		{
			return 1;
		}
		return mineIndex.CompareTo(other.mineIndex);
	}
}
