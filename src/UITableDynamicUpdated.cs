/*
 * Table that syncs its rows with a content list. UpdateContent reads the content objects behind
 * the current rows, compares them with what GuiContentHandler wants shown, removes rows for
 * dropped content, and asks ContentainbleGuiInstantier for rows for new content. It then gives
 * every row parentPanel, if one is set, and, when sorted is on and every row is comparable, sorts
 * and re-lays out the rows.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UITableDynamicUpdated : UITableDynamic
{
    public abstract GuiContentHandler GuiContentHandler
    {
        get;
    }

    public abstract GuiInstantier ContentainbleGuiInstantier
    {
        get;
    }

    public List<object> GetContent(List<IGuiContainable> containables)
    {
        List<object> list = new List<object>();
        foreach (IGuiContainable current in containables)
        {
            list.Add(current.GetContent());
        }
        return list;
    }

    public List<Gui> GetRemovedInstances(List<IGuiContainable> ExistingContainbableInstances, List<object> RemovedContent)
    {
        List<Gui> list = new List<Gui>();
        foreach (object current in RemovedContent)
        {
            foreach (IGuiContainable current2 in ExistingContainbableInstances)
            {
                // Content is matched by reference identity through the object operator, and a row
                // is added once for each match, so content appearing twice in the removal list
                // yields that row twice.
                if (current == current2.GetContent())
                {
                    list.Add(current2 as Gui);
                }
            }
        }
        return list;
    }

    public override void UpdateContent()
    {
        base.UpdateContent();
        // Creates the header here as well, for tables where UseHeader was turned on after
        // initialisation.
        if (UseHeader && !headerCreated)
        {
            CreateHeader();
        }
        List<IGuiContainable> allSubGuisWithTableInterface = GetAllSubGuisWithTableInterface();
        List<object> content = GetContent(allSubGuisWithTableInterface);
        List<object> contentToBeDisplayed = this.GuiContentHandler.GetContentToBeDisplayed();
        List<object> objectsToRemove = ToolsCollections.GetObjectsToRemove(content, contentToBeDisplayed);
        List<object> objectsToAdd = ToolsCollections.GetObjectsToAdd(content, contentToBeDisplayed);
        List<Gui> removedInstances = GetRemovedInstances(allSubGuisWithTableInterface, objectsToRemove);
        for (int i = 0; i < removedInstances.Count; i++)
        {
            if (removedInstances[i] is GuiElement)
            {
                (removedInstances[i] as GuiElement).panel = null;
            }
        }
        RemoveSubGuis(removedInstances);
        List<Gui> loadedInstances = ContentainbleGuiInstantier.GetLoadedInstances(objectsToAdd);
        AddSubGuis(loadedInstances);
        bool flag = sorted;
        // Sorting needs sorted set and every instantiated row to implement IComparable; one
        // non-comparable row turns sorting off for the whole pass.
        if (parentPanel != null || flag)
        {
            for (int j = 0; j < SubGuisInstantiated.Count; j++)
            {
                if (parentPanel != null && SubGuisInstantiated[j] is GuiElement)
                {
                    (SubGuisInstantiated[j] as GuiElement).panel = parentPanel;
                }
                if (!(SubGuisInstantiated[j] is System.IComparable))
                {
                    flag = false;
                }
            }
        }
        if (flag)
        {
            SubGuisInstantiated.Sort();
            // Repositions only after sorting, so row positions follow the sorted order.
            RepositionNow();
        }
    }
    public UIDraggablePanel parentPanel;

    public bool sorted;
}
