/*
 * Fills a single line with the next leaderboard entry above the current score, the gap to it, and
 * that entry's name and photo, then centers the line horizontally.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardLine : MonoBehaviour
{
    public UILabel text;
    public UILabel playerName;
    public FotoLoader foto;
    
    public void preset()
    {
        // Passing false reads the cached leaderboard without starting a reload.
        List<LeaderBoardData> ldb = FunSingleton<LeaderboardControler>.Instance.getDataForSelectedMine(false);
        
        LeaderBoardData beated = null;
        
        int score =  InGameSerializedSingleton<SpecialOfferManager>.Instance.aktualScore;
        
        // The list is sorted highest first and the loop stops at the first score not above the
        // current one, so the last match is the closest entry above. For example, with scores 900,
        // 600, 400 and score 500, the entry is 600 and diff is 100.
        for (int i=0;i<ldb.Count && ldb[i].score > score; i++)
        {
            if (ldb[i].isMe == false && ldb[i].score > score)
            {
                beated = ldb[i];
            }
        }
        if (beated == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            int diff = beated.score - score;
            text.text = string.Format(InGameSerializedSingleton<SpecialOfferManager>.Instance.toBeatString, diff);
            playerName.lineWidth = 2000;
            playerName.text = beated.playerName;
            foto.loadTextureFromPath(beated.photoPath);
            
            Vector3 lpos = text.cachedTransform.localPosition;
            // The photo goes 70 units after the text's scaled width and the name 70 after that.
            // against tracks the total width.
            float against = text.cachedTransform.localScale.x * text.relativeSize.x + 70;
            lpos.x += against;
            foto.transform.localPosition = lpos;
            against += 70;
            lpos.x += 70;
            playerName.cachedTransform.localPosition = lpos;
            float tmpAg = playerName.cachedTransform.localScale.x * playerName.relativeSize.x;
            if (against + tmpAg > 1000)
            {
                // The name is clipped so the line ends at 1000 units; for example, against = 400
                // gives a lineWidth of 600.
                playerName.lineWidth = Mathf.FloorToInt(1000 - against);
                against += playerName.cachedTransform.localScale.x * playerName.relativeSize.x;
            }
            else
            {
                against += tmpAg;
            }
            // Shifting left by half the total width centers the line; y sits at -512 + 67.
            transform.localPosition = new Vector3(-against * 0.5f, -512 + 67, 0);
            
            gameObject.SetActive(true);
        }
    }
}
