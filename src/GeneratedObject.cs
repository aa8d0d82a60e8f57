using System;
using UnityEngine;

/// <summary>
/// Base of everything the mine generator places: pickups, enemies and composed shapes. It knows
/// the generator that placed it, the grid cells it covers (mappedPositions[0] is its first cell,
/// mappedPositions[1] the cell just past its last column and row) and, for a part of a composed
/// object, that parent.
/// </summary>
public class GeneratedObject : PoolableHideable
{
	/// <summary>
	/// Marks an enemy whose sprite has a big variant and which may be turned.
	/// </summary>
	[Serializable]
	public class VariableSprite
	{
		public bool useBig;
		public bool allowRotation = true;
	}

	/// <summary>
	/// Local offset of the particles that shiny pickups carry.
	/// </summary>
	public static Vector3 particlePos = new Vector3(0f, 0f, -0.5f);

	public int TakenCols = 1;
	public int TakenRows = 1;
	public VariableSprite variableSprite;

	[NonSerialized]
	public MapPosition[] mappedPositions;

	[NonSerialized]
	protected Generator _GeneratorParent;

	public virtual Generator GeneratorParent
	{
		get { return _GeneratorParent; }
		set { _GeneratorParent = value; }
	}

	/// <summary>
	/// The composed object this one is a part of; null for objects the generator placed itself.
	/// </summary>
	public GeneratedObject ParentGeneratedObject { get; set; }

	public override void InitialiseObject()
	{
		base.InitialiseObject();
		mappedPositions = new MapPosition[] { new MapPosition(-123, -123), new MapPosition(-123, -123) };
	}

	public override void FreeResources()
	{
		if (ParentGeneratedObject is GeneratedObjectContainer)
			(ParentGeneratedObject as GeneratedObjectContainer).freeChild(this);
		else if (_GeneratorParent != null)
			_GeneratorParent.freeChild(this);
		ParentGeneratedObject = null;
		_GeneratorParent = null;
		base.FreeResources();
	}

	/// <summary>
	/// Asked on the prefab before an instance is placed; inShape is 0 for a lone object and 1 or
	/// more inside a shape. Allowed while fewer instances are in use than MaxActiveObjects.
	/// </summary>
	public virtual bool canGenerate(int inShape)
	{
		ObjectPool pool = GetPoolOfObject();
		PooledObjectManager manager;
		int used = pool != null && pool.poolManagers.TryGetValue(this, out manager) ? manager.UsedCount : 0;
		return used < MaxActiveObjects;
	}

	/// <summary>
	/// Taken without touching the miner (a blast or magnet collects it).
	/// </summary>
	public virtual void collectItem()
	{
		if (mappedPositions[0].isUndefined || GeneratorParent == null)
			PoolDestroy();
		else
			GeneratorParent.DestroyObjectAtMapped(mappedPositions[0], this);
	}

	/// <summary>
	/// Records the cells from (col,row) over TakenCols x TakenRows and moves the object onto them.
	/// </summary>
	public virtual void UpdatePosition(int col, int row)
	{
		mappedPositions[0].UpdatePosition(col, row);
		mappedPositions[1].UpdatePosition(col + TakenCols, row + TakenRows);
		if (GeneratorParent != null && GeneratorParent.GeneratorController != null)
			transform.localPosition = GeneratorParent.GeneratorController.positionMapper.GetScenePositionFromMapped(mappedPositions[0], transform.localPosition.z);
	}

	/// <summary>
	/// The variant number this object turns into when it is the special one of a shape.
	/// </summary>
	public virtual int getSpecialNumber
	{
		get { return 0; }
	}

	public virtual void setSpecial(int num)
	{
	}
}
