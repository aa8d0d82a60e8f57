/*
 * Shows one experiment slot: the assembled recipe, plus a subscreen that tracks that slot's
 * crafting progress. LoadParameters stores the recipe, the slot and an optional equipment result.
 * If the screen is visible, it then calls DisplayProperSubscreen at once, and UpdateContent calls
 * it as well. DisplayProperSubscreen shows the subscreen with the stored values. If the subscreen
 * is showing a different slot, it hides it and runs again once hiding finishes. A handler on the
 * experiment manager refreshes the subscreen when its slot's experiment finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiScreenExperimentResult : GuiRoot
{
    public GuiSubScreenExperimentInProgress CraftingProgressSubscreen;
    public GuiRecipe GuiAssembledRecipe;

    public Transform recipePlus;

    private InventoryItemRecipe _recipe;
    private EquipmentItemData _equipmentResult;
    private int slot;

    public override void InitialiseObject()
    {
        base.InitialiseObject();
        // Removing the handler before adding it keeps a single subscription even if
        // InitialiseObject runs more than once, so ProgressFinished fires only once per event.
        InGameSerializedSingleton<ExperimentProgressManager>.Instance.someExperimentFinish -= ProgressFinished;
        InGameSerializedSingleton<ExperimentProgressManager>.Instance.someExperimentFinish += ProgressFinished;
    }

    private void ProgressFinished(int slotId)
    {
        if (IsShowed)
            StartCoroutine(NotifyAboutFinishedExperiment(slotId));
    }

    IEnumerator NotifyAboutFinishedExperiment(int slotId)
    {
        // After the 0.1 s wait, the subscreen is refreshed only if it is still showing the slot
        // that finished.
        yield return new WaitForSeconds(0.1f);
        if (CraftingProgressSubscreen.IsShowed && CraftingProgressSubscreen.slotId == slotId)
        {
            CraftingProgressSubscreen.UpdateContent();
        }
    }

    public override void HideStarted()
    {
        base.HideStarted();

        // Dropping a pending slot-switch subscription stops the subscreen from being shown again
        // after this screen starts hiding.
        CraftingProgressSubscreen.OnHideFinished -= DisplayProperSubscreen;
        CraftingProgressSubscreen.Hide();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        DisplayProperSubscreen();
    }

    public override void ShowStarted()
    {
        FunSingleton<GameController>.Instance.setMenu("menu - experiment/crafting detail", true);
        base.ShowStarted();
    }

    /// <summary>
    /// When special is true, the items go to holderPos entries 2 and 3 with top-pivoted names 320
    /// wide. Otherwise they use entries 0 and 1, with names pivoted right and left toward each
    /// other and 270 wide.
    /// </summary>
    private void alignRecipe(bool special)
    {
        if(special)
        {
            recipePlus.localPosition = GuiScreen_TreasureChestItemFound.plusPosSpecial;
            GuiAssembledRecipe.GuiItem1.transform.localPosition = GuiScreen_TreasureChestItemFound.holderPos[2];
            GuiAssembledRecipe.GuiItem2.transform.localPosition = GuiScreen_TreasureChestItemFound.holderPos[3];
            GuiAssembledRecipe.GuiItem1.UILabelName.pivot = UIWidget.Pivot.Top;
            GuiAssembledRecipe.GuiItem1.UILabelName.cachedTransform.localPosition = GuiScreen_TreasureChestItemFound.nameSpecialPos;
            GuiAssembledRecipe.GuiItem1.UILabelName.lineWidth = 320;
            GuiAssembledRecipe.GuiItem2.UILabelName.pivot = UIWidget.Pivot.Top;
            GuiAssembledRecipe.GuiItem2.UILabelName.cachedTransform.localPosition = GuiScreen_TreasureChestItemFound.nameSpecialPos;
            GuiAssembledRecipe.GuiItem2.UILabelName.lineWidth = 320;
        }
        else
        {
            recipePlus.localPosition = GuiScreen_TreasureChestItemFound.plusPosBase;
            GuiAssembledRecipe.GuiItem1.transform.localPosition = GuiScreen_TreasureChestItemFound.holderPos[0];
            GuiAssembledRecipe.GuiItem2.transform.localPosition = GuiScreen_TreasureChestItemFound.holderPos[1];
            GuiAssembledRecipe.GuiItem1.UILabelName.pivot = UIWidget.Pivot.Right;
            GuiAssembledRecipe.GuiItem1.UILabelName.cachedTransform.localPosition = GuiScreen_TreasureChestItemFound.nameBasePos1;
            GuiAssembledRecipe.GuiItem1.UILabelName.lineWidth = 270;
            GuiAssembledRecipe.GuiItem2.UILabelName.pivot = UIWidget.Pivot.Left;
            GuiAssembledRecipe.GuiItem2.UILabelName.cachedTransform.localPosition = GuiScreen_TreasureChestItemFound.nameBasePos2;
            GuiAssembledRecipe.GuiItem2.UILabelName.lineWidth = 270;
        }
    }

    private void DisplayProperSubscreen()
    {
        // This removes the one-shot subscription added on a slot switch, so each hide triggers
        // this method once.
        CraftingProgressSubscreen.OnHideFinished -= DisplayProperSubscreen;

        if(!CraftingProgressSubscreen.IsShowed)
        {
            CraftingProgressSubscreen.LoadParameters( _recipe, slot, _equipmentResult);
            CraftingProgressSubscreen.Show();
            GuiAssembledRecipe.LoadFromContent(_recipe);
            alignRecipe(_recipe is InventoryItemSpecialRecipe);
            GuiAssembledRecipe.UpdateContent();
        }
        else if(CraftingProgressSubscreen.slotId != slot)
        {
            // The subscreen is showing another slot, so it is hidden first. When hiding finishes,
            // this method runs again, finds the subscreen not showing and takes the first branch
            // with the new slot.
            CraftingProgressSubscreen.OnHideFinished += DisplayProperSubscreen;
            CraftingProgressSubscreen.Hide();
        }
        else
        {
            Debug.LogWarning("Showing now showed screen!");
        }
    }

    public override void LoadParameters(params object[] Parameters)
    {
        base.LoadParameters(Parameters);
        // Parameter 0 is the recipe, 1 is the slot as an int (it becomes -1 if missing), and 2 is
        // the equipment result (it becomes null if missing).
        if (Parameters.Length > 0)
        {
            _recipe = Parameters[0] as InventoryItemRecipe;
        }
        if (Parameters.Length > 1)
        {
            slot = (int)Parameters[1];
        }
        else
            slot = -1;
        if (Parameters.Length > 2)
        {
            _equipmentResult = Parameters[2] as EquipmentItemData;
        }
        else
            _equipmentResult = null;

        // A first argument that is not an InventoryItemRecipe leaves _recipe null, so this throws.
        if (_recipe == null)
            throw new UnityException("You didn't pass the recipe");

        // While the screen is hidden, the subscreen is left alone, and UpdateContent applies the
        // stored values later.
        if (IsShowed)
        {
            DisplayProperSubscreen();
        }
    }
}
