/*
 * Converts between grid cells and local positions in the dig. Columns go right by ColDistance;
 * rows step RowDistance from FirstRowY, upward in an up-up-up mine and downward otherwise.
 */
using UnityEngine;

// Grid cells to local positions in the dig (rows go up in an up-up-up mine).
[System.Serializable]
public class BlockPositionMapper
{
	public float ColDistance = 5f;
	public float RowDistance = 5f;
	public float FirstRowY = 0f;

	MapPosition minerPosition = new MapPosition(0, 0);

	float rowDirection
	{
		get { return FunSingleton<Miner>.Instance.isUpUpUp ? 1f : -1f; }
	}

	public float GetColsSceneX(int col)
	{
		return col * ColDistance;
	}

	public float GetRowSceneY(int row)
	{
		return FirstRowY + rowDirection * row * RowDistance;
	}

	public Vector3 GetScenePositionFromMapped(MapPosition pos, float z)
	{
		return new Vector3(GetColsSceneX(pos.col), GetRowSceneY(pos.row), z);
	}

	public int GetRowFromSceneY(float y)
	{
		// Inverts GetRowSceneY to the nearest row: with FirstRowY 0, RowDistance 5 and rows going
		// down, y −12 gives 2.4, so row 2.
		return Mathf.RoundToInt((y - FirstRowY) * rowDirection / RowDistance);
	}

	public MapPosition EstimatedMinerLocalPosition
	{
		get
		{
			Vector3 p = FunSingleton<Miner>.Instance.transform.localPosition;
			// Every call returns the same MapPosition instance, updated in place.
			minerPosition.UpdatePosition(Mathf.RoundToInt(p.x / ColDistance), GetRowFromSceneY(p.y));
			return minerPosition;
		}
	}
}
