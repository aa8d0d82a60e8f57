/*
 * Creates recipe craft buttons for a table. The shared placeholder from
 * GuiContentHandlerOwnedRecipes is treated differently and is sized and built as a pooled table
 * header. Any other content is measured by the craft button prefab and built through the base
 * instantier.
 */
using UnityEngine;

class GuiInstantierCraftingContainer : GuiInstantier
{

	public GuiRecipeCraftButton CraftingContainerPrefab;
    protected override IGuiContainable CreateContainableInstance()
    {
        return CraftingContainerPrefab.PoolInstantiate() as GuiRecipeCraftButton;
    }

    public override Vector2 getDimsForItem( object item)
    {
        // This is a reference comparison, so only the single static placeholder instance matches.
        if(item == GuiContentHandlerOwnedRecipes.fakeRecipe){
            return FunSingleton<GuiManager>.Instance.UITableHeaderPrefab.Area.Size;
        }
        return CraftingContainerPrefab.getSize(item);
    }
    public override Gui CreateGuiFromContent(object content)
    {

        if (content == GuiContentHandlerOwnedRecipes.fakeRecipe)
        {
            // The header is filled directly from the placeholder, whose name holds the localized
            // header text.
            var g = FunSingleton<GuiManager>.Instance.UITableHeaderPrefab.PoolInstantiate() as UITableHeader;
            g.LoadFromContent(content);
            return g;
        }
        return base.CreateGuiFromContent(content);
    }



}
