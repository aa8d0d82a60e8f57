/*
 * Supplies clouds sprite names, with spriteNameA at even indexes and spriteNameB at odd ones.
 */
using System.Collections.Generic;

public class CloudContenthandler : GuiContentHandler
{
	public string spriteNameA;

	public string spriteNameB;

	public int clouds = 10;

	private List<object> cachedNames;

	public override List<object> GetContentToBeDisplayed()
	{
		// The list is built once, so later changes to clouds or to the names are ignored.
		if (cachedNames == null)
		{
			cachedNames = new List<object>(clouds);
			for (int i = 0; i < clouds; i++)
			{
				cachedNames.Add((i % 2 != 0) ? spriteNameB : spriteNameA);
			}
		}
		return cachedNames;
	}
}
