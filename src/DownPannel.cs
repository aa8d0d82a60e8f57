/*
 * Slides itemShowHide between three local positions with eased one-shot position tweens. Before
 * the first slide of any kind, it widens the button background to fit the dig label. That fit
 * moves the icon and label left, and moves both hidden positions right, by the same amount.
 */
using UnityEngine;

public class DownPannel : GuiRoot
{
    /// <summary>
    /// The background width is the label width plus textBgSizeDiff, capped at buttonMaxSize.
    /// </summary>
    const int buttonMaxSize = 560;
    const int textIcoPosDiff = 38;
    const int textBgSizeDiff = 265;


    public GameObject itemShowHide;
    public UILabel digText;
    public Transform digIco;
    public Transform buttonBG;

    bool started;

    public Vector3 showPos = new Vector3(-274, 110, 0);
    public Vector3 hidePos = new Vector3(70, 110, 0);
    public Vector3 fullHidePos = new Vector3(270, 110, 0);


    public void setButtonShowed()
    {
        updateButtonSize();

        var tp = TweenPosition.Begin(itemShowHide, 0.5f, showPos, 0.2f);
        tp.style = UITweener.Style.Once;
        tp.method = UITweener.Method.EaseIn;

        ScreenGuiContainer.Instance.MainScreenInstance.checkBlickLetsDig(true);
    }

    public void setButtonNearHiden()
    {
        updateButtonSize();
        var tp = TweenPosition.Begin(itemShowHide, 0.35f, hidePos, 0);
        tp.style = UITweener.Style.Once;
        tp.method = UITweener.Method.EaseIn;
    }

    public void setButtonAllHiden()
    {
        updateButtonSize();
        var tp = TweenPosition.Begin(itemShowHide, 0.35f, fullHidePos, 0);
        tp.style = UITweener.Style.Once;
        tp.method = UITweener.Method.EaseIn;
    }

    void updateButtonSize()
    {
        // This runs only once, so the label width is read at the first show or hide and later text
        // changes don't re-fit the background.
        if (started) return;
        started = true;

        float strSiz = Mathf.Ceil(digText.relativeSize.x * digText.cachedTransform.localScale.x);
        float nextSize = strSiz + textBgSizeDiff;

        if (nextSize > buttonMaxSize)
        {
            nextSize = buttonMaxSize;
        }

        // Example: a label 200 wide gives nextSize 465; with the background at 400, diff is 65 and
        // hidePos.x goes from 70 to 135. The background only grows.
        if (buttonBG.localScale.x < nextSize) //need resize
        {
            Vector3 vv = buttonBG.localScale;

            float diff = nextSize - vv.x;

            vv.x = nextSize;
            buttonBG.localScale = vv;

            vv = digIco.localPosition;
            vv.x -= diff;
            digIco.localPosition = vv;

            vv = digText.cachedTransform.localPosition;
            vv.x -= diff;
            digText.cachedTransform.localPosition = vv;

            float storekaSize=nextSize-textBgSizeDiff;

            // When the cap applies, e.g. a label 350 wide gives 615 capped to 560, only 295 is
            // left, so the label is scaled uniformly to floor(295 / relativeSize.x).
            if (storekaSize < strSiz)
            {
                vv = digText.cachedTransform.localScale;

                vv.x = Mathf.Floor(storekaSize / digText.relativeSize.x);

                vv.y=vv.x;

                digText.cachedTransform.localScale = vv;
            }


            hidePos.x += diff;
            fullHidePos.x += diff;
        }

    }
}
