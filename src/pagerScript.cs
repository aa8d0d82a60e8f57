/*
 * Page-dot indicator. setPages grows or shrinks the list of active dots, reusing hidden dots from
 * unusedSprite or cloning pageDot, then lays them out centred and wraps them into rows when the
 * row would exceed maxSize. selectPage colours the current dot and shows the arrows only when
 * there is a page in that direction.
 */
using System.Collections.Generic;
using UnityEngine;

public class pagerScript:MonoBehaviour
{
	public UISprite pageDot;
	public GameObject left;
	public GameObject right;
	public float offsetX = 16;
	public Color selectedColot = Color.black;
	public Color deselectedColot = Color.grey;
	public List<UISprite> usedSprite = new List<UISprite>(8);
	public List<UISprite> unusedSprite = new List<UISprite>(8);
	public int maxSize = -1;
	public void setPages(int num)
	{
		for(int i = usedSprite.Count; i < num; i++)
		{
			if(unusedSprite.Count == 0)
			{
				usedSprite.Add(Instantiate(pageDot) as UISprite);
				usedSprite[usedSprite.Count - 1].cachedTransform.parent = pageDot.cachedTransform.parent;
				usedSprite[usedSprite.Count - 1].cachedTransform.localScale = pageDot.cachedTransform.localScale;
			}
			else
			{
				usedSprite.Add(unusedSprite[unusedSprite.Count - 1]);
				unusedSprite.RemoveAt(unusedSprite.Count - 1);
			}
		}
		// Surplus dots are hidden and kept for reuse rather than destroyed.
		for(; usedSprite.Count > num; )
		{
			unusedSprite.Add(usedSprite[usedSprite.Count - 1]);
			usedSprite[usedSprite.Count - 1].gameObject.SetActive(false);
			usedSprite.RemoveAt(usedSprite.Count - 1);
		}
		float totalSize = offsetX * (usedSprite.Count - 1);
		// Without wrapping, nextCheck lies past the last index, so all dots stay on one row.
		int nextCheck = usedSprite.Count + 1;
		int numInRow = unusedSprite.Count;
		if(maxSize > 0 && totalSize > maxSize)
		{
			// Example: offsetX 16 and 20 dots give width 304; with maxSize 100 that is 4 rows of
			// (20 + 3) / 4 = 5 dots, width 64, first break after index 4.
			int numOfRows = Mathf.CeilToInt(totalSize / maxSize);
			numInRow = (usedSprite.Count + numOfRows - 1) / numOfRows;
			totalSize = offsetX * (numInRow - 1);
			nextCheck = numInRow - 1;
		}
		Vector3 pos = new Vector3(-totalSize / 2,0, 0);
		for(int i = 0; i < usedSprite.Count; i++)
		{
			usedSprite[i].gameObject.SetActive(true);
			usedSprite[i].color = deselectedColot;
			usedSprite[i].cachedTransform.localPosition = pos;
			pos.x += offsetX;
			if(i == nextCheck)
			{
				pos.y -= offsetX;
				nextCheck += numInRow;
				// The next row is centred on its own dot count: with 15 dots left the row holds 5
				// and starts at -32.
				int restRow = Mathf.Min(numInRow, usedSprite.Count - 1 - i) - 1;
				pos.x = - offsetX * restRow * 0.5f;
			}
		}
	}
	public void selectPage(int num)
	{
		for(int i = 0; i < usedSprite.Count; i++)
		{
			usedSprite[i].color = (i == num ? selectedColot : deselectedColot);
		}
		if(left != null)
		{
			left.SetActive(num > 0);
		}
		if(right != null)
		{
			// Shown only while a later page exists.
			right.SetActive(num < usedSprite.Count - 1);
		}
	}
}
