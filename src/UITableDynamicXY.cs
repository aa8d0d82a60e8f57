/*
 * Table that hands layout to an attached UIRepositionerForTable and only logs an error when none
 * is assigned.
 */
using UnityEngine;

public class UITableDynamicXY : UITableDynamic
{
    protected override void Reposition()
    {
        if (repositioner == null)
        {
            Debug.LogError("missing repositioner for table " + base.name);
        }
        else
        {
            repositioner.reposition(SubGuisInstantiated);
        }
    }
    public UIRepositionerForTable repositioner;
}
