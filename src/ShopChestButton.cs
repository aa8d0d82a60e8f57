/*
 * Extends the offer button for treasure chests: the cost line is anchored to the right and a row
 * of possible chest contents is shown under the button. Content items are created from
 * shop.inChestItemPrefab and reused across redraws. Items that are no longer needed go back to the
 * pool, and the button and background are moved and stretched to fit the tallest item name.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopChestButton : ShopButton
{
	public Transform bg;

    public UILabel chestName;

    private List<ItemToFoundInChest> itemsToFound;

	protected override void Awake ()
	{
		base.Awake();
		// Set after base.Awake so that reDraw uses these values for the cost line.
		pivot =  UIWidget.Pivot.Right;
        pivotPoin = new Vector3(465f, 12f, 0);
	}

    public override void reDraw()
    {
        base.reDraw();
        chestName.text = myDesc.id;
        if (itemsToFound == null)
            itemsToFound = new List<ItemToFoundInChest>(4);
        // The shop maps the in-app id to a chest type, and the handler is asked for up to 4
        // entries.
        var chance = TreasurechestChanceToGetContentHandler.GetContentByChestQuality(shop.getTreasurechestTypeByInappId(myDesc.id), 4);
        // Items step right by their own width from -1.5 widths, so four items of width w start at
        // -1.5w, -0.5w, 0.5w and 1.5w.
        Vector3 position = new Vector3(-shop.inChestItemPrefab.Area.Size.x * 1.5f, -520f, 0);
        float maxNameHeigth = 0;
        for (int i = 0; i < chance.Count; i++)
        {
            if (itemsToFound.Count <= i)
                itemsToFound.Add(shop.inChestItemPrefab.InstantiateGui(this.transform) as ItemToFoundInChest);
            itemsToFound[i].LoadFromContent(chance[i]);
            itemsToFound[i].transform.localPosition = position;
            position.x += itemsToFound[i].Area.Size.x;
            if (itemsToFound[i].showName.relativeSize.y > maxNameHeigth)
                maxNameHeigth = itemsToFound[i].showName.relativeSize.y;
        }

        // Extra items are returned to the pool from the end of the list, so the kept items match
        // chance by index.
        while (itemsToFound.Count > chance.Count)
        {
            int lastIndex = itemsToFound.Count - 1;
            itemsToFound[lastIndex].MarkAsPoolFree();
            itemsToFound.RemoveAt(lastIndex);
        }
        // At least one content entry is needed here. A name height of 2 with a label scale of 24
        // gives 48, which moves the button to y = -536 and makes the background 538 tall.
        float scaleFactorForOneRow = Mathf.Ceil(maxNameHeigth * itemsToFound[0].showName.cachedTransform.localScale.y);
        var lPosition = button.transform.localPosition;
        lPosition.y = -488f - scaleFactorForOneRow;
        button.transform.localPosition = lPosition;
        var lScale = bg.localScale;
        lScale.y = 490f + scaleFactorForOneRow;
        bg.localScale = lScale;
    }

	public float ySize
	{
		get
		{
			// The height used for layout is the background height plus a 100-unit margin.
			return bg.localScale.y + 100;
		}
	}

    public override void FreeResources()
    {
        base.FreeResources();
        if (itemsToFound != null)
        {
            for (int i = 0; i < itemsToFound.Count; i++)
            {
                itemsToFound[i].MarkAsPoolFree();
            }
            itemsToFound.Clear();
        }
    }
}
