/// <summary>
/// Root screen for equipment that can open straight onto one item. LoadParameters keeps its first
/// parameter only when it is an EquipmentItemData that the inventory contains. The next Show then
/// switches the container to the selection view for that item's category and clears the stored
/// item, so the jump happens once. Starting to hide also hides the skill description holder.
/// </summary>
public class EquipmentScreen : GuiRoot
{
    public SkillDescriptionHolder skillHolder;

    private EquipmentItemData toShowEquipment;

    public override void HideStarted()
    {
        base.HideStarted();
        skillHolder.Hide();
    }

    public override void Show()
    {
        base.Show();
        if (toShowEquipment != null)
        {
            EquipmentSwitchingContainer.Instance.SwitchToGui(EquipmentSwitchingContainer.Instance.EquipmentSelection, toShowEquipment.Category, toShowEquipment);
        }
        toShowEquipment = null;
    }

    public override void ShowFinished()
    {
        base.ShowFinished();
        ExplanantionMarks.Instance.equipmentExplementionMark = false;
    }

    public override void LoadParameters(params object[] Parameters)
    {
        toShowEquipment = null;
        if (Parameters != null && Parameters.Length > 0 && Parameters[0] is EquipmentItemData)
        {
            toShowEquipment = Parameters[0] as EquipmentItemData;
            if (!EquipmentInventory.Instance.contain(toShowEquipment))
            {
                toShowEquipment = null;
            }
        }
    }
}
