/*
 * Lists a pack's contents as pooled lines under contentLines, each line one step further along
 * lineStep. reDraw frees the old lines first, then adds a magic dust line when the pack has any
 * and one line per content item. The lines are freed again when the button itself is freed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopPackButton : ShopButton
{
	public GameObject detailsButton;

	public Transform contentLines;

	public Vector3 lineStep = new Vector3(0f, -40f, 0f);

	private List<ShopPackContentLine> lines = new List<ShopPackContentLine>();

	protected override void Awake()
	{
		base.Awake();
		if (detailsButton != null)
		{
			UIEventListener.Get(detailsButton).onClick += delegate(GameObject go)
			{
				shop.showDetails(this);
			};
		}
	}

	public override void reDraw()
	{
		base.reDraw();
		freeLines();
		if (myDesc.magicDust > 0)
		{
			// N0 with the used culture groups thousands, so 12500 shows as 12,500 in English.
			addLine(SpecialInvetory.magicDustName, myDesc.magicDust.ToString("N0", Language.usedCultureInfo));
		}
		for (int i = 0; i < myDesc.content.Count; i++)
		{
			InventoryItem item = myDesc.content[i] as InventoryItem;
			int count = myDesc.getContentCount(i);
			string name = Language.Get(item.IngameName);
			// Example: a count of 3 gives 3x before the name, and a count of 1 shows the name
			// alone.
			addLine(item.SpriteName, count > 1 ? string.Format("{0}x {1}", count, name) : name);
		}
	}

	private void addLine(string spriteName, string text)
	{
		ShopPackContentLine line = shop.packContentLine.InstantiateGui(contentLines) as ShopPackContentLine;
		// Placed by the count before adding, so the first line sits at zero and the third at twice
		// lineStep, 80 units down by default.
		line.transform.localPosition = lineStep * lines.Count;
		line.set(spriteName, text);
		lines.Add(line);
	}

	private void freeLines()
	{
		for (int i = 0; i < lines.Count; i++)
		{
			lines[i].MarkAsPoolFree();
		}
		lines.Clear();
	}

	public override void FreeResources()
	{
		base.FreeResources();
		freeLines();
	}
}
