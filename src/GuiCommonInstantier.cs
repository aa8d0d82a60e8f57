/*
 * Builds table entries as pooled copies of one Gui template and sizes every item by that
 * template's area.
 */
using UnityEngine;

public class GuiCommonInstantier : GuiInstantier
{
	public Gui member;


	protected override IGuiContainable CreateContainableInstance()
	{
		return member.PoolInstantiate() as IGuiContainable ;
	}
    public  override Vector2 getDimsForItem(object item)
    {
        return member.Area.Size;
    }

}
