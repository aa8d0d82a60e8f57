/*
 * A pooled object placed on the mine grid that records the cells it covers and the generator or
 * container that owns it. UpdatePosition stores the covered span in mappedPositions and moves the
 * transform through the controller's position mapper. FreeResources hands the object back to its
 * owner before pooling, and a container parent is preferred over the generator.
 */
using System;
using UnityEngine;

// mappedPositions[0] is the first cell covered, mappedPositions[1] the cell just past the last column and row.
public class GeneratedObject : PoolableHideable
{
	[Serializable]
	public class VariableSprite
	{
		public bool useBig;
		public bool allowRotation = true;
	}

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
		// Both owner links are cleared after release, so a reused pooled instance starts with no
		// owner.
		ParentGeneratedObject = null;
		_GeneratorParent = null;
		base.FreeResources();
	}

	// inShape: 0 for a lone object, 1 or more inside a shape.
	public virtual bool canGenerate(int inShape)
	{
		ObjectPool pool = GetPoolOfObject();
		PooledObjectManager manager;
		// A prefab with no manager in its pool counts zero in use. For example, MaxActiveObjects 3
		// with 3 in use returns false.
		int used = pool != null && pool.poolManagers.TryGetValue(this, out manager) ? manager.UsedCount : 0;
		return used < MaxActiveObjects;
	}

	public virtual void collectItem()
	{
		// An unplaced object, or one with no generator, is destroyed at once; otherwise the
		// generator removes it from its cells first.
		if (mappedPositions[0].isUndefined || GeneratorParent == null)
			PoolDestroy();
		else
			GeneratorParent.DestroyObjectAtMapped(mappedPositions[0], this);
	}

	public virtual void UpdatePosition(int col, int row)
	{
		mappedPositions[0].UpdatePosition(col, row);
		// The second corner is exclusive: placing at (2,5) with TakenCols 2 and TakenRows 1 gives
		// (4,6).
		mappedPositions[1].UpdatePosition(col + TakenCols, row + TakenRows);
		if (GeneratorParent != null && GeneratorParent.GeneratorController != null)
			transform.localPosition = GeneratorParent.GeneratorController.positionMapper.GetScenePositionFromMapped(mappedPositions[0], transform.localPosition.z);
	}

	public virtual int getSpecialNumber
	{
		get { return 0; }
	}

	public virtual void setSpecial(int num)
	{
	}
}
