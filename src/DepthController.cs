/*
 * Tracks how far the miner has dug in the current dig and adds new progress to saved totals.
 * Update turns the miner's height relative to the start point into meters, upward for up-up-up
 * digs and downward otherwise, clamped at zero. setDepth counts only depth beyond this dig's
 * previous maximum, so digging back over old ground adds nothing. In per-time mines, when the dig
 * is not flawless, the new depth also goes to the gold mine total. Each sizeChangeLimit passed
 * widens the generator by one column. OnPrepareStart starts tracking; OnGameEnd stops it and
 * saves.
 */
using System;
using System.Linq;
using UnityEngine;

// Depths in meters from the start position.
public class DepthController : InGameSerializedSingleton<DepthController>
{
	public bool isUpUpUp = false;
	/// <summary>
	/// All 16 thresholds default to int.MaxValue, which no depth reaches, so no column is added
	/// until they are set lower.
	/// </summary>
	public int[] sizeChangeLimit = Enumerable.Repeat(int.MaxValue, 16).ToArray();
	public event Action<float> DepthChanged;

	private DepthData depthData;
	private float depthInThisDig = 0f;
	private float maxDepthInThisDig = 0f;
	private int nextSizeChange = 0;
	private bool inGoldMine = false;
	private bool digging = false;

	public float DepthInThisDig
	{
		get { return depthInThisDig; }
	}

	public float depthDigged
	{
		get { return depthData.depthDigged; }
	}

	public float goldMineDepth
	{
		get { return depthData.goldMineDepth; }
	}

	public void OnPrepareStart(bool flawless)
	{
		maxDepthInThisDig = 0f;
		nextSizeChange = 0;
		// The gold mine total grows only in per-time mines started without the flawless flag.
		inGoldMine = !flawless && InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineLimitedType == DataForMine.MineLimitType.PerTime;
		setDepth(0f);
		digging = true;
	}

	void Update()
	{
		if (!digging || !FunSingleton<GameController>.Instance.isInGame || !FunSingleton<Miner>.Instance.IsAlive)
		{
			return;
		}
		float startY = FunSingleton<GameController>.Instance.StartCenterPosition.y;
		float y = FunSingleton<Miner>.Instance.transform.localPosition.y;
		float depth = (isUpUpUp ? y - startY : startY - y) / Miner.coordToMeter;
		if (depth < 0f)
		{
			depth = 0f;
		}
		// setDepth and its event fire only when the whole meter changes: 4.2 to 4.9 updates
		// silently, 4.9 to 5.1 fires.
		if (Mathf.Floor(depth) != Mathf.Floor(depthInThisDig))
		{
			setDepth(depth);
		}
		else
		{
			depthInThisDig = depth;
		}
	}

	// The miner crossed the finish line: the dig counts as the whole mine deep.
	public void updateToEndMeters()
	{
		float end = InGameSerializedSingleton<MineManager>.Instance.selectedMineData.getMineDepth;
		// Only ever raises the depth; a dig already past the end keeps its value.
		if (end > depthInThisDig)
		{
			setDepth(end);
		}
	}

	void OnGameEnd()
	{
		digging = false;
		Save();
	}

	void OnClearGame()
	{
		digging = false;
	}

	private void setDepth(float depth)
	{
		depthInThisDig = depth;
		if (depth > maxDepthInThisDig)
		{
			float gained = depth - maxDepthInThisDig;
			maxDepthInThisDig = depth;
			depthData.depthDigged += gained;
			if (inGoldMine)
			{
				depthData.goldMineDepth += gained;
			}
			// The loop handles several thresholds passed in one step: with limits 10 and 20, going
			// from 8 to 25 adds two columns.
			while (nextSizeChange < sizeChangeLimit.Length && maxDepthInThisDig >= sizeChangeLimit[nextSizeChange])
			{
				nextSizeChange++;
				FunSingleton<SizeManagerForGeneratig>.Instance.addCollum();
			}
		}
		if (DepthChanged != null)
		{
			DepthChanged(depthInThisDig);
		}
	}

	public class DepthData
	{
		public float depthDigged;
		public float goldMineDepth;

		public DepthData()
		{
			depthDigged = 0f;
			goldMineDepth = 0f;
		}
	}

	public override Type SerializeType
	{
		get { return typeof(DepthData); }
	}

	public override object SerializedObject
	{
		get { return depthData; }
		set
		{
			if (value == null)
			{
				depthData = (DepthData)EmptySerializedObject;
			}
			else
			{
				depthData = (DepthData)value;
			}
		}
	}

	public override object EmptySerializedObject
	{
		get { return new DepthData(); }
		set { }
	}
}
