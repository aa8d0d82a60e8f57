/*
 * Holds per-type tables and callbacks for 25 mission types, all indexed by the same mission id.
 * For a type and level, getAloneObjectFor turns the target tables into an argument array: slot 0
 * holds the target, and accumulating types get a slot 1 running total that starts at 0.
 * getRewardFor derives the reward the same way, and canGenerate decides whether a type may be
 * offered at a level. Progress comes back as gained/target capped at 1. getMissionCompleteFract
 * writes the new total back into slot 1, while getMissionCompleteFractInGame only reads it. The
 * start-prepare callbacks either clear a mission's stored fractions or carry the old one over,
 * matching whether the type accumulates.
 */
using UnityEngine;

public static class MissionProgresClass
{
	/// <summary>
	/// Eleven values, each within 0 to 24, the range of indices the per-type tables below accept.
	/// </summary>
	public static int[] orderMissions = new int[]
	{
		0,
		3,
		19,
		1,
		7,
		5,
		8,
		2,
		22,
		20,
		9
	};

	/// <summary>
	/// Per mission id, the value canGenerate passes to MineManager.isMineUnlocked before the type
	/// may be generated. Ids 0, 1, 3 and 19 use -1 here.
	/// </summary>
	public static int[] unlockAfter = new int[]
	{
		-1,
		-1,
		4,
		-1,
		6,
		3,
		3,
		3,
		4,
		4,
		21,
		11,
		9,
		9,
		10,
		6,
		10,
		27,
		6,
		-1,
		6,
		40,
		2,
		70,
		65
	};

	/// <summary>
	/// Per mission id, the target for each level, indexed by level. Past the last entry,
	/// getAloneObjectFor grows the final value by missionAddPerLevelAfterTargetsEnd.
	/// </summary>
	public static int[][] missionTargets = new int[][]
	{
		new int[]
		{
			25,
			100,
			200,
			300
		},
		new int[]
		{
			400,
			500,
			1000,
			2500,
			5000,
			10000
		},
		new int[]
		{
			1,
			3,
			5,
			8,
			12,
			15
		},
		new int[]
		{
			100,
			1500,
			3000,
			5000,
			10000
		},
		new int[]
		{
			5,
			10,
			15,
			25,
			35,
			50,
			65
		},
		new int[]
		{
			10,
			20,
			30,
			40,
			60
		},
		new int[]
		{
			3,
			5,
			10,
			15,
			30
		},
		new int[]
		{
			2,
			50,
			150,
			250,
			500,
			1000
		},
		new int[]
		{
			10,
			30,
			50,
			75,
			100,
			200
		},
		new int[]
		{
			50,
			150,
			250,
			500,
			1000
		},
		new int[]
		{
			3,
			10,
			20,
			40
		},
		new int[]
		{
			3,
			5,
			15,
			25,
			40,
			55,
			80
		},
		new int[]
		{
			3,
			6,
			9,
			15,
			20,
			30,
			50
		},
		new int[]
		{
			10,
			20,
			40,
			80,
			120,
			200
		},
		new int[]
		{
			1,
			2,
			3
		},
		new int[]
		{
			3,
			5,
			10,
			20,
			40
		},
		new int[]
		{
			100,
			200,
			500,
			1000,
			5000
		},
		new int[]
		{
			3,
			5,
			10,
			20,
			40,
			75,
			90
		},
		new int[]
		{
			50,
			100,
			150,
			220,
			400
		},
		new int[]
		{
			3,
			5,
			7,
			10
		},
		new int[]
		{
			1,
			3,
			5,
			10
		},
		new int[]
		{
			1,
			3,
			5,
			10
		},
		new int[]
		{
			1,
			3,
			5,
			10
		},
		new int[]
		{
			10,
			20,
			40,
			80,
			120
		},
		new int[]
		{
			3,
			5,
			10,
			20,
			40,
			60
		}
	};

	/// <summary>
	/// Per mission id, the amount the target grows for each level beyond missionTargets. A negative
	/// value makes canGenerate refuse those levels. A zero keeps the last target forever: id 14
	/// stays at 3.
	/// </summary>
	public static int[] missionAddPerLevelAfterTargetsEnd = new int[]
	{
		-1,
		5000,
		-1,
		5000,
		15,
		-1,
		15,
		1000,
		-1,
		1000,
		-1,
		20,
		-1,
		50,
		0,
		20,
		5000,
		10,
		250,
		5,
		5,
		5,
		5,
		40,
		20
	};

	/// <summary>
	/// Per mission id, the reward for each level. These arrays are clamped on their own lengths,
	/// which can differ from the targets: id 1 has six targets but five rewards. getRewardFor
	/// returns negative entries unchanged.
	/// </summary>
	public static int[][] missionRewards = new int[][]
	{
		new int[]
		{
			100,
			500,
			1000,
			2000
		},
		new int[]
		{
			300,
			400,
			500,
			750,
			1000
		},
		new int[]
		{
			-1,
			-2,
			-3,
			-4,
			-5,
			-6
		},
		new int[]
		{
			250,
			300,
			500,
			750,
			1000
		},
		new int[]
		{
			-1,
			-1,
			-1,
			-2,
			-2,
			-3
		},
		new int[]
		{
			100,
			500,
			1000,
			2000
		},
		new int[]
		{
			250,
			500,
			750,
			1000,
			2000
		},
		new int[]
		{
			-3,
			250,
			500,
			750,
			1000,
			2000
		},
		new int[]
		{
			100,
			500,
			1000,
			2000,
			3000
		},
		new int[]
		{
			100,
			500,
			1000,
			2000,
			3000
		},
		new int[]
		{
			500,
			1000,
			2000,
			3000,
			4000
		},
		new int[]
		{
			500,
			750,
			1000,
			1300,
			1500,
			2000,
			2500
		},
		new int[]
		{
			500,
			1000,
			2000,
			2500,
			4000,
			6000,
			9000
		},
		new int[]
		{
			500,
			750,
			1000,
			2000,
			2500
		},
		new int[]
		{
			500,
			1000,
			2000
		},
		new int[]
		{
			500,
			750,
			1000,
			2000,
			2500
		},
		new int[]
		{
			500,
			750,
			1000,
			2000,
			2500
		},
		new int[]
		{
			1000,
			1500,
			3000,
			5000
		},
		new int[]
		{
			350,
			750,
			1000,
			2000,
			3000
		},
		new int[]
		{
			250,
			500,
			750,
			1000,
			2000
		},
		new int[]
		{
			250,
			500,
			750,
			1000,
			2000
		},
		new int[]
		{
			1500,
			2000,
			3500,
			5500
		},
		new int[]
		{
			-1,
			-1,
			-2,
			-2,
			-3,
			-3,
			-4,
			-5
		},
		new int[]
		{
			3000,
			5000,
			7000
		},
		new int[]
		{
			1500,
			2000,
			3000
		}
	};

	/// <summary>
	/// Per mission id, how much the reward grows for each level beyond missionRewards. A zero
	/// freezes the reward at its last entry.
	/// </summary>
	public static int[] missionRewardStepAfterEnd = new int[]
	{
		0,
		1000,
		0,
		1000,
		0,
		0,
		1000,
		1000,
		0,
		1000,
		0,
		1000,
		0,
		1000,
		300,
		1000,
		750,
		1000,
		1000,
		1000,
		1000,
		1000,
		0,
		1500,
		1000
	};

	/// <summary>
	/// Per mission id, builds the argument array for a level. The accumulating types get two slots
	/// and the others get one, matching what the progress delegates below read.
	/// </summary>
	public static MissionsStringsFormatArgs[] missionsStringsFormatArgs = new MissionsStringsFormatArgs[]
	{
		delegate(int l)
		{
			// Single slot: this type is measured only from the current session's counter, so no
			// running total is kept.
			return getAloneObjectFor(0, l, 1);
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(1, l, 2);
			// getAloneObjectFor leaves slot 1 null. It must be boxed 0 here, because the progress
			// delegates unbox it with (int)o[1], which fails on null.
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			return getAloneObjectFor(2, l, 1);
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(3, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(4, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			return getAloneObjectFor(5, l, 1);
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(6, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(7, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			return getAloneObjectFor(8, l, 1);
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(9, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(10, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(11, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			return getAloneObjectFor(12, l, 1);
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(13, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			return getAloneObjectFor(14, l, 1);
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(15, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(16, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(17, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(18, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(19, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(20, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(21, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(22, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(23, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		},
		delegate(int l)
		{
			object[] aloneObjectFor = getAloneObjectFor(24, l, 2);
			aloneObjectFor[1] = 0;
			return aloneObjectFor;
		}
	};

	/// <summary>
	/// Per mission id, computes progress and stores the new running total. The accumulating entries
	/// add the session counter to o[1] and write it back, so each must run once per session or that
	/// session is counted twice.
	/// </summary>
	public static GetMissionCompleteFract[] getMissionCompleteFract = new GetMissionCompleteFract[]
	{
		delegate(object[] o)
		{
			// Session-only type: reads the counter against the target and leaves the array
			// untouched.
			return compareIntAndInt(SpecialInvetory.Instance.SessionCoins, (int)o[0]);
		},
		delegate(object[] o)
		{
			// Example for id 1 at level 1: target 500, stored total 300, 150 coins this session.
			// This gives gained 450, stores o[1] = 450 and returns 0.9.
			int gained = SpecialInvetory.Instance.SessionCoins + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			// Near misses and perfect drills count together toward one target.
			return compareIntAndInt(ScoreManager.Instance.nearMisses + ScoreManager.Instance.perfectDrills, (int)o[0]);
		},
		delegate(object[] o)
		{
			// Depth is floored to whole units before it is added to the running total.
			int gained = Mathf.FloorToInt(InGameSerializedSingleton<DepthController>.Instance.DepthInThisDig) + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = ScoreManager.Instance.nearMisses + ScoreManager.Instance.perfectDrills + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			return compareIntAndInt(ScoreManager.Instance.itemsScored, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = ScoreManager.Instance.healPotions + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = ScoreManager.Instance.itemsScored + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			return compareIntAndInt(SpecialInvetory.Instance.GetAmountInSessionBag("stone-rock"), (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = SpecialInvetory.Instance.GetAmountInSessionBag("stone-rock") + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = SpecialInvetory.Instance.GetAmountInSessionBag("iceBlock") + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = SpecialInvetory.Instance.GetAmountInSessionBag("Worm") + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			return compareIntAndInt(SpecialInvetory.Instance.sessionBombs, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = SpecialInvetory.Instance.sessionBombs + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			return compareIntAndInt(FunSingleton<GemSetManager>.Instance.magicUsedInDig, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = FunSingleton<GemSetManager>.Instance.magicUsedInDig + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = ScoreManager.Instance.drilled + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = SpecialInvetory.Instance.GetAmountInSessionBag("Spider") + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = ScoreManager.Instance.manaPotions + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = SpecialInvetory.Instance.SessionDiamonds + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			// Adds at most 1 per call: the chest flag counts as 1 when set and 0 otherwise.
			int gained = (InGameSerializedSingleton<EndGameProgressManager>.Instance.haveTreasureChestGained ? 1 : 0) + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = SpecialInvetory.Instance.GetAmountInSessionBag("teleport") + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = SpecialInvetory.Instance.GetAmountInSessionBag("flawless_finished") + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			// Both laser-related bag keys count toward the same target.
			int gained = SpecialInvetory.Instance.GetAmountInSessionBag("Laser_emiter") + SpecialInvetory.Instance.GetAmountInSessionBag("Laser_barrier") + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		},
		delegate(object[] o)
		{
			int gained = SpecialInvetory.Instance.GetAmountInSessionBag("Grumpy_robot") + SpecialInvetory.Instance.GetAmountInSessionBag("ridded_grumpy") + (int)o[1];
			o[1] = gained;
			return compareIntAndInt(gained, (int)o[0]);
		}
	};

	/// <summary>
	/// Same sums as getMissionCompleteFract, but nothing is written to o[1], so these can be
	/// evaluated repeatedly during play without inflating the stored total. Session-only ids
	/// forward straight to the stored delegates. Id 20 reads
	/// TreasureChestManager.WasTreasureChestTaken here, where the other table reads
	/// EndGameProgressManager.haveTreasureChestGained.
	/// </summary>
	public static GetMissionCompleteFract[] getMissionCompleteFractInGame = new GetMissionCompleteFract[]
	{
		(object[] o) => getMissionCompleteFract[0](o),
		(object[] o) => compareIntAndInt(SpecialInvetory.Instance.SessionCoins + (int)o[1], (int)o[0]),
		(object[] o) => getMissionCompleteFract[2](o),
		(object[] o) => compareIntAndInt(Mathf.FloorToInt(InGameSerializedSingleton<DepthController>.Instance.DepthInThisDig) + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt(ScoreManager.Instance.nearMisses + ScoreManager.Instance.perfectDrills + (int)o[1], (int)o[0]),
		(object[] o) => getMissionCompleteFract[5](o),
		(object[] o) => compareIntAndInt(ScoreManager.Instance.healPotions + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt(ScoreManager.Instance.itemsScored + (int)o[1], (int)o[0]),
		(object[] o) => getMissionCompleteFract[8](o),
		(object[] o) => compareIntAndInt(SpecialInvetory.Instance.GetAmountInSessionBag("stone-rock") + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt(SpecialInvetory.Instance.GetAmountInSessionBag("iceBlock") + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt(SpecialInvetory.Instance.GetAmountInSessionBag("Worm") + (int)o[1], (int)o[0]),
		(object[] o) => getMissionCompleteFract[12](o),
		(object[] o) => compareIntAndInt(SpecialInvetory.Instance.sessionBombs + (int)o[1], (int)o[0]),
		(object[] o) => getMissionCompleteFract[14](o),
		(object[] o) => compareIntAndInt(FunSingleton<GemSetManager>.Instance.magicUsedInDig + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt(ScoreManager.Instance.drilled + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt(SpecialInvetory.Instance.GetAmountInSessionBag("Spider") + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt(ScoreManager.Instance.manaPotions + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt(SpecialInvetory.Instance.SessionDiamonds + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt((FunSingleton<TreasureChestManager>.Instance.WasTreasureChestTaken ? 1 : 0) + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt(SpecialInvetory.Instance.GetAmountInSessionBag("teleport") + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt(SpecialInvetory.Instance.GetAmountInSessionBag("flawless_finished") + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt(SpecialInvetory.Instance.GetAmountInSessionBag("Laser_emiter") + SpecialInvetory.Instance.GetAmountInSessionBag("Laser_barrier") + (int)o[1], (int)o[0]),
		(object[] o) => compareIntAndInt(SpecialInvetory.Instance.GetAmountInSessionBag("Grumpy_robot") + SpecialInvetory.Instance.GetAmountInSessionBag("ridded_grumpy") + (int)o[1], (int)o[0])
	};

	/// <summary>
	/// Per mission id, prepares a Mission when it starts. The session-only ids 0, 2, 5, 8, 12 and
	/// 14 clear both fractions. All others use reinitLastFract so the previous fraction is kept as
	/// lastCompletedFract.
	/// </summary>
	public static MissionStartPrepare[] missionStartPrepare = new MissionStartPrepare[]
	{
		new MissionStartPrepare(resetLastcompleteAndCompleteFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(resetLastcompleteAndCompleteFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(resetLastcompleteAndCompleteFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(resetLastcompleteAndCompleteFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(resetLastcompleteAndCompleteFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(resetLastcompleteAndCompleteFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract),
		new MissionStartPrepare(reinitLastFract)
	};

	/// <summary>
	/// Length every per-type table must share; adding a type needs an entry in each of them.
	/// </summary>
	public const int missionsTypesCount = 25;

	/// <summary>
	/// Takes the type's id, the level range, and the level being considered for it.
	/// </summary>
	public static bool canGenerate(int id, int minLevel, int maxLevel, int myLevel)
	{
		// Three conditions must all hold: the unlockAfter entry passes isMineUnlocked; the target
		// can grow or myLevel is still inside missionTargets; and myLevel is below minLevel + 3 or
		// below maxLevel - 1. With minLevel 2 and maxLevel 6, level 4 passes (4 < 5) and level 5
		// fails both.
		return InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(unlockAfter[id]) && (missionAddPerLevelAfterTargetsEnd[id] >= 0 || myLevel < missionTargets[id].Length) && (myLevel < minLevel + 3 || myLevel < maxLevel - 1);
	}

	/// <summary>
	/// Reads the reward from missionRewards and extends it linearly past the table's end.
	/// </summary>
	public static int getRewardFor(int id, int level)
	{
		int num = 0;
		int num2 = level;
		// Beyond the table, the last reward is used and grows by one step for each extra level.
		// For id 1 at level 6: last entry 1000, plus 1000 × (6 − 5 + 1) = 2000, gives 3000.
		if (level >= missionRewards[id].Length)
		{
			num2 = missionRewards[id].Length - 1;
			num = missionRewardStepAfterEnd[id] * (level - missionRewards[id].Length + 1);
		}
		return num + missionRewards[id][num2];
	}

	/// <summary>
	/// Returns an array of the given length whose slot 0 is the target for the level. Any other
	/// slots are left null for the caller to fill.
	/// </summary>
	private static object[] getAloneObjectFor(int id, int level, int length)
	{
		object[] array = new object[length];
		int num = level;
		int num2 = 0;
		// Beyond the table, the last target grows once for each extra level. For id 3 at level 7:
		// 10000 + 5000 × (7 − 5 + 1) = 25000. With a negative growth the target would shrink,
		// which canGenerate rules out.
		if (level >= missionTargets[id].Length)
		{
			num = missionTargets[id].Length - 1;
			num2 = missionAddPerLevelAfterTargetsEnd[id] * (level - missionTargets[id].Length + 1);
		}
		array[0] = num2 + missionTargets[id][num];
		return array;
	}

	/// <summary>
	/// Returns the ratio of gained to target, capped at 1: 30 of 40 gives 0.75, and 55 of 40 gives
	/// 1.
	/// </summary>
	private static float compareIntAndInt(int gained, int target)
	{
		// Both values are cast to float so the division is not integer division, which would give
		// 0 for any partial progress.
		float num = (float)gained / (float)target;
		if (num > 1f)
		{
			num = 1f;
		}
		return num;
	}

	/// <summary>
	/// Maps a mission level to its argument array, with the target in slot 0.
	/// </summary>
	public delegate object[] MissionsStringsFormatArgs(int level);

	/// <summary>
	/// Maps an argument array to a completion fraction of at most 1.
	/// </summary>
	public delegate float GetMissionCompleteFract(object[] args);

	/// <summary>
	/// Adjusts a mission's stored fractions when it starts.
	/// </summary>
	public delegate void MissionStartPrepare(MissionManager.Mission mission);

	/// <summary>
	/// Used for session-only types, whose progress never carries over, so both fractions start at
	/// zero.
	/// </summary>
	public static void resetLastcompleteAndCompleteFract(MissionManager.Mission mission)
	{
		mission.lastCompletedFract = 0f;
		mission.completeFract = 0f;
	}

	/// <summary>
	/// Used for accumulating types. The fraction reached so far becomes lastCompletedFract, and
	/// completeFract is zeroed to be recomputed from the running total in o[1].
	/// </summary>
	public static void reinitLastFract(MissionManager.Mission mission)
	{
		// This must run before completeFract is cleared, or the previous value would be lost.
		mission.lastCompletedFract = mission.completeFract;
		mission.completeFract = 0f;
	}
}
