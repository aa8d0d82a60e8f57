/*
 * Shows destroyed equipment with repair totals and lets the player repair all of it or move on.
 * Awake wires the two buttons and subscribes forceUpdateContent to the inventory's repair event.
 * Each repair slides repaired rows out, shifts the rows after them up and recounts the totals.
 * When the count reaches zero, showNext clears the destroyed list and routes to the main screen,
 * first through the choose screen if the miner choice is still pending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DestroyedItemScreen : GuiRoot 
{
    public GameObject leftButton;
    public GameObject rightButton;
    public UITableDynamicUpdatedSimple itemTable;
    public UILabel repairAllCost;
    public UILabel repairAllCoins;
    public GameObject descText;
    public UIRoot root;

    public bool isSmall;
    public bool playAgain;
    public Vector3 hidePos;
    public Vector3 moveUpp;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(rightButton).onClick += new UIEventListener.VoidDelegate(showNext);

        // The result of tryRepairAll is ignored here; the screen refreshes only through the
        // someEquipmentRepaired event.
        UIEventListener.Get(leftButton).onClick += delegate(GameObject o)
        {
            if (EquipmentInventory.Instance.tryRepairAll())
            {
            }
        };

        EquipmentInventory.Instance.someEquipmentRepaired += new Action(forceUpdateContent);
        // Screens with an active height under 2000 hide the description text and move the table up
        // to make room.
        isSmall = root.activeHeight < 2000;

        descText.SetActive(!isSmall);
        if (isSmall)
            this.itemTable.transform.localPosition = new Vector3(-640, 700, 0);
    }

    private void showNext(GameObject go)
    {
        EquipmentInventory.Instance.clearDestroyed();

        InGameSerializedSingleton<EndGameProgressManager>.Instance.switchTo(EndGameProgressManager.DataToSend.SeeNextEndLevel.Complete);
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.haveMinerChoose)
            showNextGui();
        else
        {
            // The main screen opens only after the choose screen hides, because showNextGui runs
            // as its hideEvent.
            InGameSerializedSingleton<EndGameProgressManager>.Instance.chooseScreen.hideEvent = showNextGui;
            InGameSerializedSingleton<EndGameProgressManager>.Instance.chooseScreen.Show();
        }

    }

    private void showNextGui()
    {
        // With playAgain set, the selected mine data is passed to the main screen.
        if (playAgain)
            ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.MainScreenInstance, InGameSerializedSingleton<MineManager>.Instance.selectedMineData);
        else
            ScreenGuiContainer.Instance.SwitchToGui(ScreenGuiContainer.Instance.MainScreenInstance);        
    }



    public void forceUpdateContent()
    {
        // Counts repaired rows sent off screen, so each row after the first one moved also shifts
        // up by moveUpp.
        int stepsMoved = 0;
        for (int i = 0; i < itemTable.SubGuisInstantiated.Count; i++)
        {
            itemTable.SubGuisInstantiated[i].UpdateContent();
            DestroyedItemTableItem ti = itemTable.SubGuisInstantiated[i] as DestroyedItemTableItem;
            if (stepsMoved > 0)
            {
                if (ti.tp != null && ti.tp.enabled)
                {
                    // If a row is still tweening forward, the shift is added to the tween's target
                    // and not to its current position.
                    if (ti.tp.to.x >= ti.transform.localPosition.x)
                    {
                        ti.moveTo(ti.tp.to + moveUpp, true);
                    }
                } 
                else
                    ti.moveTo(itemTable.SubGuisInstantiated[i].transform.localPosition + moveUpp, true);

            }

            if (ti.isRepaired && ti.moveTo(itemTable.SubGuisInstantiated[i].transform.localPosition + hidePos, false))
                stepsMoved++;
        }
        // With nothing left to repair, the screen continues on its own, just as the right button
        // would.
        if (updateButtons() == 0)
            showNext(null);
    }

    private int updateButtons()
    {
        List<EquipmentItemData> items = EquipmentInventory.Instance.getDestroyed();
     
        // For example, repair costs of 30 and 45 show 75 as the repair-all cost.
        int sum = 0;
        int sum2 = 0;
        for (int i = 0; i < items.Count; i++)
        {
            sum += items[i].repaiCost;
            sum2 += items[i].repairCoisn;
        }
        repairAllCost.text = sum.ToString();

        repairAllCoins.text = sum2.ToString();
        // The repair-all button shows only while destroyed items remain.
        leftButton.SetActive(items.Count > 0);
        return items.Count;
    }

    public override void HideFinished()
    {
        base.HideFinished();
        itemTable.UpdateContent();
       
    }

    public override void UpdateContent()
    {
        base.UpdateContent();
        updateButtons();
    }


    public override void ShowStarted()
    {
        
        FunSingleton<GameController>.Instance.setMenu("repair screen", true);
        ScreenGuiContainer.Instance.setTopholder(ScreenGuiContainer.TopHolderState.visible); 
        base.ShowStarted();

        if (!InGameSerializedSingleton<TutorialProgressManager>.Instance.anyRepairShowed)
        {
            DialogGui.Instance.showRepariHint();
        }

        

    }

 
  

}
