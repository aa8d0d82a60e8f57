using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The grid of a dig: which columns are in use (MinColGenerated up to, not including,
/// MaxColGenerated, as SizeManagerForGeneratig sets them), where cells lie in the scene, and when
/// the generators fill rows. From OnPregenerate until the dig ends it keeps RowsAhead rows
/// generated ahead of the miner and frees what lies RowsBehind rows behind it.
/// </summary>
public class GeneratorController : MonoBehaviour
{
	public BlockPositionMapper positionMapper = new BlockPositionMapper();
	public int MinColGenerated = -1;
	public int MaxColGenerated = 3;
	public int FirstRow = 3;
	public int RowsAhead = 10;
	public int RowsBehind = 4;

	/// <summary>
	/// Removes enemies covering rows (from, to); only those with the tag unless it is empty.
	/// </summary>
	public Action<int, int, string> removeEnemyInRange;

	List<Generator> generators = new List<Generator>();
	bool generating;

	public int minColUsed
	{
		get { return MinColGenerated; }
	}

	public int maxColUsed
	{
		get { return MaxColGenerated - 1; }
	}

	void Start()
	{
		findGenerators();
	}

	void findGenerators()
	{
		if (generators.Count > 0)
			return;
		foreach (Generator g in FindObjectsOfType<Generator>())
		{
			generators.Add(g);
			g.Initialise(this);
		}
	}

	public void OnPregenerate()
	{
		findGenerators();
		generating = true;
		generate();
	}

	void OnGameEnd()
	{
		generating = false;
	}

	void OnClearGame()
	{
		generating = false;
	}

	void Update()
	{
		if (generating)
			generate();
	}

	void generate()
	{
		int minerRow = positionMapper.EstimatedMinerLocalPosition.row;
		for (int i = 0; i < generators.Count; i++)
		{
			generators[i].GenerateUpTo(minerRow + RowsAhead);
			generators[i].FreeRowsBefore(minerRow - RowsBehind);
		}
	}
}
