/*
 * Shows a level-requirement notice with an optional background stretched to fit the text, and
 * hides both once the current level reaches the requirement. setLabel returns the horizontal space
 * the notice takes, so callers can lay out around it. setPositionForCenterText lines the notice up
 * with the start of a centered label's first line.
 */
using UnityEngine;

public class LevelRequiredLabel : MonoBehaviour
{
    public UISprite bgSprite;
    UILabel mLabel;
    UILabel cachedLabel
    {
        get
        {
            if (mLabel == null) mLabel = GetComponent<UILabel>();
            return mLabel;
        }
    }

    public string labelFormatText = "LevelRequire";

    /// <summary>
    /// Returns 0 when hidden. Otherwise it returns the text width plus 50, and the background gets
    /// the width plus 30; a text width of 80 gives a background of 110 and a return of 130. The
    /// shown number is forLevel + 1.
    /// </summary>
    public float setLabel(int forLevel)
    {
        if (InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel >= forLevel)
        {
            this.gameObject.SetActive(false);
            if (this.bgSprite != null)
            {
                this.bgSprite.gameObject.SetActive(false);
            }
            return 0;
        }
        cachedLabel.text = string.Format(Language.Get(this.labelFormatText), forLevel + 1);
        this.gameObject.SetActive(true);
        // mLabel is set by the cachedLabel call just above.
        float finalWidth = (this.mLabel.relativeSize.x) * (this.mLabel.cachedTransform.localScale.x);
        if (this.bgSprite != null)
        {
            Vector3 dummyScale = this.bgSprite.cachedTransform.localScale;
            dummyScale.x = finalWidth + 30;
            this.bgSprite.cachedTransform.localScale = dummyScale;
            this.bgSprite.gameObject.SetActive(true);
        }
        return finalWidth + 50;
    }



    public void setPositionForCenterText(UILabel centeredText)
    {
        Vector3 labelPos = centeredText.cachedTransform.localPosition;
        labelPos.x -= centeredText.getFirstLineOffset();
        Vector3 ownPos = this.cachedLabel.cachedTransform.localPosition;
        ownPos.x = labelPos.x;
        if (this.bgSprite != null)
        {
            Vector3 bgPos = this.bgSprite.cachedTransform.localPosition;
            bgPos.x = labelPos.x;
            this.bgSprite.cachedTransform.localPosition = bgPos;
            // With a background, the text is inset by 15, half of the 30 units of padding that
            // setLabel adds to the background.
            ownPos.x += 15;
        }
        this.cachedLabel.cachedTransform.localPosition = ownPos;
    }
}
