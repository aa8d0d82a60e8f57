/*
 * Creates leaderboard rows from pooled LeaderboardGui instances. A null item, which is the login
 * slot from LeaderboardContentHandler, gets zero size and no Gui from this class.
 */
using UnityEngine;

public class LeaderboardInstantier : GuiInstantier
{
    public LeaderboardGui ldbGuiPrefab;
    public LoginTableButton loginButton;
    
    #region implemented abstract members of GuiInstantier
    public override Vector2 getDimsForItem (object item)
    {
        if (item == null)
            return Vector2.zero;
        return ldbGuiPrefab.Area.Size;
    }
    protected override IGuiContainable CreateContainableInstance ()
    {
        return ldbGuiPrefab.PoolInstantiate() as IGuiContainable;
    }
    #endregion
    
    public override Gui CreateGuiFromContent (object content)
    {
        if (content == null)
        {
            return null;
        }
        return base.CreateGuiFromContent (content);
    }
    
}
