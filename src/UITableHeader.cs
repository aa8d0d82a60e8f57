/*
 * Table header row whose label text serves as its content, positioned by pivot with a 15-unit
 * inset from the area's edge. It is pooled: FreeResources resets the label's layout and
 * returnToPool marks it free.
 */
using UnityEngine;

public class UITableHeader : GuiElement, IGuiContainable
{
    public void SetHeaderText(string newHeader, UIWidget.Pivot headerPivot = UIWidget.Pivot.Center)
    {
        this.UILabel_Header.text = newHeader;
        this.UILabel_Header.pivot = headerPivot;
        float x = Area.Size.x;
        Vector3 localPosition = this.UILabel_Header.cachedTransform.localPosition;
        // With an area 200 wide, a left pivot puts the label at x -85, a right pivot at 85, and
        // center or any other pivot at 0.
        if (headerPivot == UIWidget.Pivot.Left || headerPivot == UIWidget.Pivot.BottomLeft || headerPivot == UIWidget.Pivot.TopLeft)
            localPosition.x = -x * 0.5f + 15f;
        else if (headerPivot == UIWidget.Pivot.Right || headerPivot == UIWidget.Pivot.TopRight || headerPivot == UIWidget.Pivot.BottomRight)
            localPosition.x = x * 0.5f - 15f;
        else
            localPosition.x = 0f;
        this.UILabel_Header.cachedTransform.localPosition = localPosition;
    }

    public override void FreeResources()
    {
        base.FreeResources();
        // Resets the label's line settings when resources are freed, so the next user from the
        // pool starts with zero values.
        this.UILabel_Header.lineWidth = 0;
        this.UILabel_Header.lineSpacig = 0;
    }

    public override void PoolDestroy()
    {
        base.PoolDestroy();
    }
    public object GetContent()
    {
        return this.UILabel_Header.text;
    }

    public void LoadFromContent(object content)
    {
        // Responds only to the shared fake recipe object, matched by reference; any other content
        // leaves the header unchanged.
        if (content == (object)GuiContentHandlerOwnedRecipes.fakeRecipe)
            this.SetHeaderText(GuiContentHandlerOwnedRecipes.fakeRecipe.name);
    }

    public void returnToPool()
    {
        this.MarkAsPoolFree();
    }

    public Vector2 getMySize()
    {
        return this.Area.Size;
    }

    public void setRolledUp()
    {
    }
    public UILabel UILabel_Header;
}
