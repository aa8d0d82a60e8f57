/*
 * Grid cell stored as column and row. The value -123 in both fields marks an undefined cell, and
 * the methods check for equal cells or for equality after adding an offset.
 */
using UnityEngine;

[System.Serializable]
public class MapPosition
{
	public int col,row;
	
	public MapPosition(int col, int row)
	{
		this.col = col;
		this.row =row;
	}
	public override string ToString ()
	{
		return "ROW:" +row + " COL:"+ col;
	}
	
	public void UpdatePosition(MapPosition otherPosition)
	{
		UpdatePosition(otherPosition.col, otherPosition.row);
	}
	
	public void UpdateToUndefined()
	{
		UpdatePosition(-123, -123);
	}
	
	public bool isUndefined{get{return col == row && col == -123;}}
	
	public void UpdatePosition(int col,int row)
	{
		this.col = col;
		this.row = row;
	}
	
	public bool IsColliding(MapPosition mappedPosition)
	{
		return mappedPosition.row == row && mappedPosition.col == col;
	}
	
	/// <summary>
	/// This cell at col 2, row 3 with an offset of col 1, row -1 collides with the cell at col 3,
	/// row 2.
	/// </summary>
	public bool IsCollidingByOffset(MapPosition offset,MapPosition mappedPosition)
	{
		return row + offset.row == mappedPosition.row && col + offset.col == mappedPosition.col;
	} 
}
