/*
 * Drives the Generators found in the scene around the miner's estimated row. findGenerators
 * collects and initialises them once. After OnPregenerate, each Update asks every generator to
 * fill up to minerRow + RowsAhead and to free objects ending by minerRow - RowsBehind. Game end or
 * clear stops this.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Columns in use: MinColGenerated up to, not including, MaxColGenerated.
public class GeneratorController : MonoBehaviour
{
	public BlockPositionMapper positionMapper = new BlockPositionMapper();
	public int MinColGenerated = -1;
	public int MaxColGenerated = 3;
	public int FirstRow = 3;
	public int RowsAhead = 10;
	public int RowsBehind = 4;

	// (fromRow, toRow, tag): any enemy when the tag is empty.
	public Action<int, int, string> removeEnemyInRange;

	List<Generator> generators = new List<Generator>();
	bool generating;

	public int minColUsed
	{
		get { return MinColGenerated; }
	}

	public int maxColUsed
	{
		// The inclusive last column: MaxColGenerated 3 gives 2.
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
