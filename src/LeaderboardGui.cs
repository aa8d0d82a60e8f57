/*
 * Pooled leaderboard row that displays one LeaderBoardData: name, score formatted with the current
 * language's culture, photo, a highlight for the player's own row and an optional heroic icon.
 * LoadFromContent sets those fields. The rank text is written only in UpdateContent, from num,
 * which getDataForSelectedMine assigns after sorting.
 */
using UnityEngine;

public class LeaderboardGui : Gui, IGuiContainable
{
    public UILabel playerName;
    public UILabel playerPos;
    
    public UILabel playerScore;
    
    public FotoLoader fotoloader;
    
    public UISprite bg;
    public UISprite meBG;
    public Color meColor = new Color(255f/255f, 235f/255f, 58f/255f);
    public Color commonColor = Color.white;
    
    public GameObject heroicIco;
    public bool repositionheroic;
    
    LeaderBoardData myData;
    
    public override void FreeResources ()
    {
        myData = null;
        base.FreeResources ();
        fotoloader.setFree();
    }
    #region IGuiContainable implementation
    public object GetContent ()
    {
        return myData;
    }
    
    /// <summary>
    /// Content that is not a LeaderBoardData clears myData and leaves the labels as they were.
    /// </summary>
    public void LoadFromContent (object content)
    {
        if (content is LeaderBoardData)
        {
            myData = content as LeaderBoardData;
            
        }
        else
        {
            myData = null;
            return;
        }
        playerName.text = myData.playerName;
        // A negative score is shown as "-" instead of a number.
        if (myData.score < 0)
        {
            playerScore.text = "-";
        }
        else
        {
            playerScore.text = myData.score.ToString("N0", Language.usedCultureInfo); 
        }
        fotoloader.loadTextureFromPath(myData.photoPath);
        // With a meBG sprite, the player's row is marked by enabling it while bg keeps the common
        // colour. Without one, bg itself is tinted meColor.
        if (myData.isMe)
        {
            if (meBG != null)
            {
                meBG.enabled = true;
                bg.color = commonColor;
            }
            else
                bg.color = meColor;
        }
        else
        {
            if (meBG != null)
            {
                meBG.enabled = false;
            }
            bg.color = commonColor;
        }
        if (heroicIco != null)
        {
            heroicIco.SetActive(myData.isHeroic);
            // Lifts the score label 10 units while the heroic icon shows and returns it to 0
            // otherwise.
            if (repositionheroic)
            {
                Vector3 lpos = playerScore.cachedTransform.localPosition;
                lpos.y = myData.isHeroic ? 10 : 0;
                playerScore.cachedTransform.localPosition = lpos;
            }
        }
    }
    #endregion
    public override void UpdateContent ()
    {
        base.UpdateContent ();
        playerPos.text = myData.num.ToString();
    }
    #region IGuiContainable implementation
    public void returnToPool()
    {
        this.MarkAsPoolFree();
    }
    
    public Vector2 getMySize ()
    {
        return Area.Size;
    }
    
    public void setRolledUp ()
    {
        
    }
    #endregion
}
