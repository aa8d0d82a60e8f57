/*
 * Draws star progress: for a value v, star i is lit once v reaches i + 2, and its filler gets v −
 * i − 1, so v 2.5 lights star 0 (filler 1.5) but not star 1 (filler 0.5).
 */
using UnityEngine;

public class StarProgresDisplayer : MonoBehaviour
{

    public UISprite[] stars;

    public UISprite[] filler;

    public void clear()
    {
        this.updateProgress(0f);
    }

    public void updateProgress(float starsNumber)
    {
        for (int i = 0; i < this.stars.Length; i++)
        {
            this.stars[i].spriteName = ((starsNumber >= (float)(i + 2)) ? MineQuestDisplayer.completedStar : MineQuestDisplayer.uncompletedStart);
            this.filler[i].fillAmount = starsNumber - (float)i - 1f;
        }
    }
}
