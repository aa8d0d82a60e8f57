/// <summary>
/// Holds references to six subscreens and, on each switch, calls checkDate on the spinnMachine
/// singleton before the base container performs the switch.
/// </summary>
public class EndScreenMainContainer : SwitchingGuiContainer
{
    public ExperimentScreen GuiSubscreen_Crafting;
    public MarketScreen GuiSubscreen_Market;
    public EquipmentScreen GuiSubscreen_Inventory;

    public GuiContainerMain_Missions GuiSubscreen_Missions;
    public GuiRoot GuiSubscreen_MineMap;
    public ClanScreen clanScreen;

    public override void SwitchToGui(Gui InstanceToBeShowedUp, params object[] Parameters)
    {
        InGameSerializedSingleton<spinnMachine>.Instance.checkDate();
        base.SwitchToGui(InstanceToBeShowedUp, Parameters);
    }
}
