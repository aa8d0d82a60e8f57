/// <summary>
/// Table that syncs its rows using a content handler and an instantiator assigned in the inspector,
/// returned as is by the two overridden properties.
/// </summary>
public class UITableDynamicUpdatedSimple : UITableDynamicUpdated
{
    public override GuiContentHandler GuiContentHandler
    {
        get
        {
            return this.GuiContentHandlerPrefab;
        }
    }

    public override GuiInstantier ContentainbleGuiInstantier
    {
        get
        {
            return this.GuiInstantierPrefab;
        }
    }
    public GuiContentHandler GuiContentHandlerPrefab;
    public GuiInstantier GuiInstantierPrefab;
}
