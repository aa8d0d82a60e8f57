/*
 * Switches the experiment screen's sub-views and keeps surrounding parts in step. The bottom panel
 * and its button show only with the recipe list, the bottom table is active for every other view,
 * and the slot selection clears unless the experiment detail opens. Instance is found lazily and
 * reset on destroy.
 */
using UnityEngine;

public class ExperimentSwitchingContainer : SwitchingGuiContainer
{
	private static ExperimentSwitchingContainer _instance;

	public GuiScreenExperimentResult ExperimentDetail;

	public Gui GeneralScreen;

	public GuiContainerCraftingRecipesExp Recipes;

	public CraftingSlots slots;

	public DownPannel BottomAnchorGui;

	public GameObject BottomTable;

	public TabContainer tabs;

	public static ExperimentSwitchingContainer Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (Object.FindObjectOfType(typeof(ExperimentSwitchingContainer)) as ExperimentSwitchingContainer);
			}
			return _instance;
		}
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	public override void SwitchToGui(Gui InstanceToBeShowedUp, params object[] Parameters)
	{
		base.SwitchToGui(InstanceToBeShowedUp, Parameters);
		if (InstanceToBeShowedUp == Recipes)
		{
			BottomAnchorGui.Show();
			BottomAnchorGui.setButtonShowed();
		}
		else
		{
			BottomAnchorGui.Hide();
			BottomAnchorGui.setButtonNearHiden();
		}
		BottomTable.SetActive(InstanceToBeShowedUp != Recipes);
		if (InstanceToBeShowedUp != ExperimentDetail)
		{
			slots.reselect(-1);
		}
	}
}
