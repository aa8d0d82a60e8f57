/*
 * Fills the mine grid with pooled objects row by row. cells maps each packed (col,row) key to its
 * occupant, and generated lists every live object. freeChild keeps the two in step. Each new row
 * can switch the depth band, place a shape at a random start column and roll single items. helper
 * carries the prefab a getter chose into GeneratePrefabAt. FreeRowsBefore and clearGenerated
 * release objects that have scrolled away or that belong to a finished run.
 */
using System.Collections.Generic;
using UnityEngine;

// Each row gets one placement from the config's PrefabContainer, then single items in its free cells.
public class Generator : MonoBehaviour, GeneratedObjectContainer
{
	public DataForMine mineData;
	public List<GeneratorConfig> GeneratorConfigs = new List<GeneratorConfig>();
	public int UsedConfigIndex = 0;
	public GeneratedObject insteadNonGeneratedPrefab;
	public List<GeneratedObject> Prefabs = new List<GeneratedObject>();
	public Transform generatedParent
	{
		get { return FunSingleton<Miner>.Instance.transform.parent; }
	}
	public float ZDepth = 0f;
	public bool isGoldMine;
	public GeneratorController GeneratorController;
	public GeneratorHelper helper;

	int nextRow;
	Dictionary<long, GeneratedObject> cells = new Dictionary<long, GeneratedObject>();
	List<GeneratedObject> generated = new List<GeneratedObject>();
	MapPosition tmpPos = new MapPosition(0, 0);

	protected virtual void Awake()
	{
		helper = new GeneratorHelper(this);
	}

	static long key(int col, int row)
	{
		// The row fills the high 32 bits and the column, cast to uint, the low 32, so negative
		// columns stay distinct: column -1 on row 2 gives 0x2FFFFFFFF.
		return ((long)row << 32) ^ (uint)col;
	}

	public virtual void Initialise(GeneratorController controller)
	{
		GeneratorController = controller;
		nextRow = controller.FirstRow;
		if (helper == null)
			helper = new GeneratorHelper(this);
		// Removing the handler before adding it stops a repeated Initialise from subscribing
		// twice.
		controller.removeEnemyInRange -= removeEnemiesInRows;
		controller.removeEnemyInRange += removeEnemiesInRows;
		for (int i = 0; i < Prefabs.Count; i++)
			registerInPool(Prefabs[i]);
		registerInPool(insteadNonGeneratedPrefab);
	}

	// Prefabs count their instances in their pool manager.
	void registerInPool(PoolableObject prefab)
	{
		ObjectPool pool = prefab != null ? prefab.GetPoolOfObject() : null;
		// Each prefab gets one manager, whose UsedCount canGenerate reads; a prefab that is
		// already registered is left alone.
		if (pool != null && !pool.poolManagers.ContainsKey(prefab))
		{
			pool.poolManagers.Add(prefab, new PooledObjectManager(pool, prefab, 0));
			pool.managersList.Add(pool.poolManagers[prefab]);
		}
	}

	public virtual void prepareDig()
	{
		isGoldMine = mineData != null && mineData.mineLimitedType == DataForMine.MineLimitType.PerTime;
	}

	public void SetStartingConfig()
	{
		UsedConfigIndex = 0;
		if (GeneratorConfigs.Count > 0)
			configUpdated();
	}

	protected virtual void configUpdated()
	{
		if (GeneratorConfigs[UsedConfigIndex].PrefabContainer != null)
			GeneratorConfigs[UsedConfigIndex].PrefabContainer.setProbabilities();
	}

	public virtual void trySwitchConfig(float ActualDepth)
	{
		// The loop passes every threshold reached at once: with thresholds 10 and 20, depth 25
		// moves the index from 0 to 2 and calls configUpdated for each step. The last config is
		// never left.
		while (UsedConfigIndex + 1 < GeneratorConfigs.Count && ActualDepth >= GeneratorConfigs[UsedConfigIndex].SwitchNextOnDepthReached)
		{
			UsedConfigIndex++;
			configUpdated();
		}
	}

	// minC..maxC-1 are the grid's columns in use.
	protected virtual bool canGenerateForRow(int row, int rowTaken, int minC, int maxC)
	{
		return minC >= GeneratorController.MinColGenerated && maxC <= GeneratorController.MaxColGenerated;
	}

	bool cellsFree(int row, int rowTaken, int minC, int maxC)
	{
		// Spans outside the columns fail, and so does any occupied cell in rows row to
		// row+rowTaken-1.
		if (minC < GeneratorController.MinColGenerated || maxC > GeneratorController.MaxColGenerated)
			return false;
		for (int r = row; r < row + rowTaken; r++)
			for (int c = minC; c < maxC; c++)
				if (cells.ContainsKey(key(c, r)))
					return false;
		return true;
	}

	public void OnPrepareStart(bool flawless)
	{
		clearGenerated();
		// With no controller the restart row is 0; the next GenerateUpTo then regenerates from
		// here.
		nextRow = GeneratorController != null ? GeneratorController.FirstRow : 0;
		if (mineData == null)
			return;
		prepareDig();
		SetStartingConfig();
	}

	public void OnClearGame()
	{
		clearGenerated();
	}

	public void GenerateUpTo(int lastRow)
	{
		if (mineData == null)
			return;
		for (; nextRow <= lastRow; nextRow++)
			generateRow(nextRow);
	}

	void generateRow(int row)
	{
		int minC = GeneratorController.MinColGenerated;
		int maxC = GeneratorController.MaxColGenerated;
		// The row's depth in meters, which is its scene Y made positive and divided by
		// coordToMeter, chooses the band.
		trySwitchConfig(Mathf.Abs(GeneratorController.positionMapper.GetRowSceneY(row)) / Miner.coordToMeter);
		if (GeneratorConfigs.Count == 0)
			return;
		GeneratorConfig config = GeneratorConfigs[UsedConfigIndex];

		GeneratedObjectGetter shape = config.PrefabContainer != null ? config.PrefabContainer.chooseGetter() : null;
		if (shape != null && shape.ShapeLength > 0)
		{
			int length = shape.ShapeLength;
			// The search starts at a random column and wraps. With columns -1..2 and start 2, it
			// tries 1, 2, -1 and then 0.
			int start = Random.Range(0, maxC - minC);
			for (int i = 0; i < maxC - minC; i++)
			{
				int col = minC + (start + i) % (maxC - minC);
				// Only the first column is checked for length rows; generateShape stops at the
				// first member that does not fit.
				if (cellsFree(row, length, col, col + 1) && canGenerateForRow(row, length, minC, maxC))
				{
					generateShape(shape, col, row);
					break;
				}
			}
		}

		if (config.SingleItems == null)
			return;
		for (int col = minC; col < maxC; col++)
		{
			// Each free column generates independently with chance ProbabilityToGenerate. Cells
			// that a wider item just took are skipped.
			if (cells.ContainsKey(key(col, row)) || Random.value >= config.ProbabilityToGenerate)
				continue;
			GeneratedObjectGetter single = config.SingleItems.chooseGetter();
			if (single == null || !canGenerateForRow(row, 1, minC, maxC) || !single.setObjectToGenerate(helper, 0))
				continue;
			if (cellsFree(row, helper.GO.TakenRows, col, col + helper.GO.TakenCols))
				GeneratePrefabAt(helper, new MapPosition(col, row), col, col + helper.GO.TakenCols);
		}
	}

	void generateShape(GeneratedObjectGetter shape, int col, int row)
	{
		for (int i = 0; i < shape.ShapeLength; i++)
		{
			// A member that yields nothing leaves one row empty.
			if (!shape.setObjectToGenerate(helper, i))
			{
				row++;
				continue;
			}
			GeneratedObject prefab = helper.GO;
			// Placement stops at the first member that overlaps or leaves the columns; members
			// already placed stay.
			if (!cellsFree(row, prefab.TakenRows, col, col + prefab.TakenCols) || !canGenerateForRow(row, prefab.TakenRows, GeneratorController.MinColGenerated, GeneratorController.MaxColGenerated))
				return;
			GeneratePrefabAt(helper, new MapPosition(col, row), col, col + prefab.TakenCols);
			row += prefab.TakenRows;
		}
	}

	public GeneratedObject GeneratePrefabAt(GeneratorHelper help, MapPosition pos, int minC, int maxC)
	{
		GeneratedObject prefab = help.GO;
		if (prefab == null)
			return null;
		int col = pos.col;
		tmpPos.UpdatePosition(col, pos.row);
		Vector3 scenePos = GeneratorController.positionMapper.GetScenePositionFromMapped(tmpPos, ZDepth);
		GeneratedObject obj = prefab.InstantiateAsChildAtLocal(scenePos, Quaternion.identity, generatedParent) as GeneratedObject;
		obj.GeneratorParent = this;
		// an object as wide as the mine (a net) learns its width from its parent: it stays inside the columns
		col = Mathf.Min(col, GeneratorController.MaxColGenerated - obj.TakenCols);
		for (int r = pos.row; r < pos.row + obj.TakenRows; r++)
			for (int c = Mathf.Min(minC, col); c < Mathf.Max(maxC, col + obj.TakenCols); c++)
			{
				GeneratedObject old;
				if (cells.TryGetValue(key(c, r), out old))
					DestroyObjectAtMapped(old.mappedPositions[0], old, false);
			}
		OnObjectGeneratedAt(obj, col, pos.row);
		if (obj.StateInPool == PoolableObject.STATE_IN_POOL.USED)
			obj.Show();
		return obj;
	}

	public void OnObjectGeneratedAt(GeneratedObject obj, int col, int row)
	{
		obj.UpdatePosition(col, row);
		for (int r = row; r < row + obj.TakenRows; r++)
			for (int c = col; c < col + obj.TakenCols; c++)
				cells[key(c, r)] = obj;
		generated.Add(obj);
	}

	public void freeChild(GeneratedObject obj)
	{
		if (!generated.Remove(obj))
			return;
		MapPosition from = obj.mappedPositions[0], to = obj.mappedPositions[1];
		for (int r = from.row; r < to.row; r++)
			for (int c = from.col; c < to.col; c++)
			{
				GeneratedObject there;
				// Only cells still held by obj are cleared, so a newer occupant keeps its cells.
				// An object not in generated is ignored, so a second call does nothing.
				if (cells.TryGetValue(key(c, r), out there) && there == obj)
					cells.Remove(key(c, r));
			}
	}

	public void DestroyObjectAtMapped(MapPosition pos, GeneratedObject obj)
	{
		DestroyObjectAtMapped(pos, obj, true);
	}

	public void DestroyObjectAtMapped(MapPosition pos, GeneratedObject obj, bool withHide)
	{
		if (obj == null && !cells.TryGetValue(key(pos.col, pos.row), out obj))
			return;
		freeChild(obj);
		if (withHide)
			obj.PoolDestroy();
		else
			obj.MarkAsPoolFree();
	}

	public void collectItemsOnPosition(int col, int row)
	{
		GeneratedObject obj;
		if (cells.TryGetValue(key(col, row), out obj) && obj.StateInPool == PoolableObject.STATE_IN_POOL.USED)
			obj.collectItem();
	}

	void removeEnemiesInRows(int fromRow, int toRow, string enemyTag)
	{
		// The loop iterates a copy because destroying removes entries. Rows overlap when the first
		// row is at most toRow and the exclusive end row is past fromRow.
		foreach (GeneratedObject obj in generated.ToArray())
			if (obj is Enemy && obj.mappedPositions[0].row <= toRow && obj.mappedPositions[1].row > fromRow && (string.IsNullOrEmpty(enemyTag) || obj.tag == enemyTag))
				DestroyObjectAtMapped(obj.mappedPositions[0], obj, true);
	}

	public void FreeRowsBefore(int row)
	{
		foreach (GeneratedObject obj in generated.ToArray())
			if (obj.mappedPositions[1].row <= row)
			{
				freeChild(obj);
				obj.MarkAsPoolFree();
			}
	}

	void clearGenerated()
	{
		foreach (GeneratedObject obj in generated.ToArray())
			if (obj.StateInPool == PoolableObject.STATE_IN_POOL.USED)
				obj.MarkAsPoolFree();
		generated.Clear();
		cells.Clear();
	}
}
