/*
 * Category filter bar above a pooled table. Each button's tag maps to a category 0–6, and a click
 * sets that category on the content handler, refreshes the table and recolours the buttons. The
 * handler calls reloadButtons when counts change, and those counts and unseen counts feed the
 * button states. Awake wires the handler, Start wires the buttons and sizes the count arrays. A
 * reloadButtons call that arrives before Start only updates the header and is replayed at the end
 * of Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecipeFilter : MonoBehaviour
{
	public string[] titleText = new string[]{"online_market", "Ingredients"};
	public FilterButton[] filterButtons;
	public UITableWithPooledContent pooledTable;
	public filteredGuicontentHandler contentHandler;
	public UILabel title;
	private int[] availableCout;
	private int[] unseenCount;
	private bool reloadAfterStart = false;
	public string[] tableNames;
	/// <summary>
	/// Starts at 6, which getFilterNumFromTag maps to "Ingredient".
	/// </summary>
	int _selectedNum = 6;
	public Transform left;
	public Transform right;

	public LineWithSprites sumLabel;
	private string[] txts;
	public string[] spriteNames;

	/// <summary>
	/// Channels are given in 0–255 and divided down to Unity's 0–1 range.
	/// </summary>
	public static UnityEngine.Color selectedColor = new UnityEngine.Color(255f / 255, 228f / 255, 0f);
	public static UnityEngine.Color availableColor = UnityEngine.Color.white;
	public static UnityEngine.Color notAvailableColor = new UnityEngine.Color(164f / 255, 164f / 255, 164f / 255, 0.3137255f);

	public int numToSet
	{ 
		set 
		{	
			// Negative values, such as the -1 for an unknown tag, leave the selection unchanged.
			if(value < 0)
			{
				return;
			}
			_selectedNum = value;
			if(contentHandler != null)
			{
				contentHandler.setCategoryForItems(_selectedNum);
			}
		}
		get
		{
			return _selectedNum;
		}
	}


	// Use this for initialization
	void Awake () 
	{
		if(pooledTable != null)
		{
			// Without a pooled table, contentHandler has to be set in the inspector.
			contentHandler = pooledTable.contentHandler as filteredGuicontentHandler;
		}
		contentHandler.setCategoryForItems(numToSet);
		contentHandler.registerUpdateCountEvent(reloadButtons);
	}
	void OnDestroy()
	{
		contentHandler.unRegisterUpdateCountEvent(reloadButtons);
	}
	void Start ()
	{
		for(int i = 0; i < filterButtons.Length; i ++)
		{
			var tag = gameObject.name;
			// On the object named "offerFilter" only the last button stays active and clickable.
			if (tag == "offerFilter")
			{
				if (i == filterButtons.Length - 1)
				{
					UIEventListener.Get(filterButtons[i].gameObject).onClick += filterButtonClick;				
				}
				else
				{
					filterButtons[i].gameObject.SetActive(false);
				}
			}
			else
			{
				UIEventListener.Get(filterButtons[i].gameObject).onClick += filterButtonClick;
			}
		}
		// Sized to the button count; selectButton indexes both arrays by button.
		availableCout = new int[filterButtons.Length];
		unseenCount = new int[filterButtons.Length];
		for(int i = 0; i < availableCout.Length; i ++)
		{
			availableCout[i] = 0;
			unseenCount[i] = 0;
		}
		if(reloadAfterStart)
		{
			reloadButtons();
		}
	}
	public void reloadButtons()
	{
		reloadAfterStart = true;
		// Before Start has built the arrays, only the header is set and the flag makes Start
		// repeat this call.
		if(availableCout == null || availableCout.Length == 0)
		{
			if(pooledTable != null && tableNames != null && tableNames.Length > 1)
			{
				pooledTable.headerText = Language.Get(tableNames[contentHandler.getSelectedCategory()]);
			}
			return;
		}
		List<int> contCount = contentHandler.getContentCounts();
		// Copies only as many counts as both sides hold. Missing unseen entries are treated as
		// zero.
		for(int i = 0; i < availableCout.Length && i < contCount.Count; i ++)
		{
			availableCout[i] = contCount[i];
		}
		List<int> unseen = contentHandler.getUnseenCount();
		for(int i = 0; i < unseenCount.Length; i ++)
		{
			if(unseen != null && unseen.Count > i)
			{
				unseenCount[i] = unseen[i];
			}
			else
			{
				unseenCount[i] = 0;
			}
		}
		selectButton(contentHandler.getSelectedCategory());
		if(pooledTable != null && tableNames != null && tableNames.Length > 1)
		{
			pooledTable.headerText = Language.Get(tableNames[contentHandler.getSelectedCategory()]);
		}
	}
	public static int getFilterNumFromTag(string tag)
	{
		// Any tag not listed yields -1.
		int val = -1;
		switch (tag)
		{
		case "Helm":
			val = 0;
			break;
		case "PickAxe":
			val = 1;
			break;
		case "Clothes":
			val = 2;
			break;
		case "Magic":
			val = 3;
			break;
		case "Ring":
			val = 4;
			break;
		case "Lantern":
			val = 5;
			break;
		case "Ingredient":
			val = 6;
			break;
		}
		return val;
	}

	public void changeFilterCondition(bool cond)
	{
		contentHandler.setCondition(cond);
		if(pooledTable != null)
		{
			pooledTable.UpdateContent();
			pooledTable.dragPanel.AlignToPos(true, true);
		}
	}
	
	public void filterButtonClick(GameObject go)
	{
		int val =  go != null? getFilterNumFromTag(go.tag) :	numToSet;
		numToSet = val;
		contentHandler.setCategoryForItems(val);

		if(pooledTable != null)
		{
			pooledTable.UpdateContent();
			pooledTable.dragPanel.AlignToPos(true, true);
		}

		selectButton(val);
	}
	private static Dictionary<string, int> jd;

	public void selectButton(int num)
	{
		if(title != null)
		{
			// Title 0 for the equipment categories below 6, title 1 otherwise.
			title.text = titleText[numToSet < 6 ? 0 : 1];
		}
		if(sumLabel != null)
		{
			if (num >= 0 && num < 6)
			{
				int hp = 0;
				int magic = 0;
				// Categories 0–5 are cast straight to equipment slots. An empty slot shows zero
				// modifiers.
				EquipmentItemData eq = EquipmentInventory.Instance.GetEquippedItem((EquipmentInventory.CATEGORIES)num);
				if (eq != null)
				{
					hp = eq.HealthModifier;
					magic = eq.MagicModifier;
				}
				if (txts == null)
				{
					// The localised label is fetched once and cached for later selections.
					txts = new string[3];
					txts[0] = Language.Get("Equipped_sum");
				}
				// Custom format with quoted literals: 12 gives "+12 [999999]/[-]" and magic 3
				// gives "+3".
				txts[1] = hp.ToString("'+'0' [999999]/[-]'");
				txts[2] = magic.ToString("'+'0");
				sumLabel.setByText(txts, spriteNames, Vector3.zero, UIWidget.Pivot.Right);
				sumLabel.gameObject.SetActive(true);
			}
			else
			{
				sumLabel.gameObject.SetActive(false);
			}
		}
		for(int i = 0; i < filterButtons.Length; i ++)
		{
			// Colour priority: selected first, then available when the count is nonzero, else the
			// faded grey. The unseen marker is shown for any positive count.
			filterButtons[i].setAll(availableCout[i], num == i ? selectedColor : (availableCout[i] != 0) ? availableColor : notAvailableColor, num == i, unseenCount[i] > 0);
		}
		if (left != null && right != null)
		{
			// The two bars meet at the selected button: at x = 300 the left one is 322 long and
			// the right 742, always summing to 1064.
			left.localScale = new Vector3(22 + filterButtons[num].transform.localPosition.x, 10, 1);
			right.localScale = new Vector3(1042 - filterButtons[num].transform.localPosition.x, 10, 1);
		}
	}
}
