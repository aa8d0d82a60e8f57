/*
 * A mission-complete banner: the giver's head and helmet, the mission text and a check mark.
 * showInGame picks the head sprite and helmet offset from the giver ID, drops the head and main
 * panels down from y = 250, and plays the sound. When the main panel lands, inPosition pops in the
 * check mark with an explosion effect and, after a 2 s hold, slides both panels back up, then
 * calls the callback the caller passed in.
 */
using UnityEngine;


public class MissionInGame : MonoBehaviour
{
    public Transform headGO;
    public Transform mainGO;
    public UISprite giver;
    public UILabel missionText;
    public UISprite checker;

    /// <summary>
    /// Kept from showInGame so it can be attached to the exit tween in inPosition; the caller is
    /// told only once the banner has left.
    /// </summary>
    UITweener.OnFinished cb;
    public UISprite headSprite;
    public UISprite helmetSprite;
    public AudioClip completedSound;

    private void inPosition(UITweener tw)
    {
        // The 2 s delay is how long the banner stays on screen before both panels slide back up.
        TweenPosition.Begin(headGO.gameObject, 0.5f, new Vector3(-450, 250, 0), 2);
        TweenPosition posTw = TweenPosition.Begin(mainGO.gameObject, 0.5f, new Vector3(0, 250, 0), 2);
        posTw.onFinished = this.cb;
        // The pixel-perfect scale is the tween target. The scale is set to 5 times that before the
        // tween begins, then to 0.001 so the check mark is near-invisible until it shows up at the
        // end of the 0.2 s delay.
        this.checker.MakePixelPerfect();
        var checkerScale = checker.cachedTransform.localScale;
        checker.cachedTransform.localScale = checkerScale * 5;
        TweenScale.Begin(checker.gameObject, 0.25f, checkerScale, 0.2f);
        checker.cachedTransform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        ScreenGuiContainer.Instance.playExplosionOnPos(checker.cachedTransform.position, checker.cachedTransform.parent, 0.35f, 2);
        checker.gameObject.SetActive(true);
    }

    public void showInGame(MissionManager.Mission mission, UITweener.OnFinished completeCallback)
    {
        
        this.cb = completeCallback;
        missionText.text = mission.desc;
        string spriteName = "miner-head";
        Vector3 helmPoition = new Vector3(4, 61, 0);
        // Negative IDs are negated and 0 stays 0. The low three bits choose the head: 2 is the
        // girl head and 3 the alien head, with their own helmet offsets; any other value keeps the
        // miner head. Example: -10 becomes 10, and 10 & 7 = 2 gives the girl head.
        int giverWithoutPrefix = mission.missionGiverID;
        if (giverWithoutPrefix < 1) {
            giverWithoutPrefix = -giverWithoutPrefix;
        }
        switch (giverWithoutPrefix & 7)
        {
            case 2:
                spriteName = "miner-head-girl";
                helmPoition.y = helmPoition.y + MinerEquipmentSetter.girlHelmOffsetY;
                helmPoition.x = helmPoition.x - 7f;
                break;
            case 3:
                spriteName = "alien-head";
                helmPoition.y -= MinerEquipmentSetter.girlHelmOffsetY;
                helmPoition.x = helmPoition.x - 2f;
                break;
        }

        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(headSprite, spriteName, 1);
        if (giverWithoutPrefix >= 0) {
            if (this.helmetSprite != null) {
                FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(this.helmetSprite, ResourcesManager.Instance.getHelmetSpriteForGiver(giverWithoutPrefix), 1);
                this.helmetSprite.cachedTransform.localPosition = helmPoition;
            }
        }
        else
        {
            if (this.helmetSprite != null) {
                FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(this.helmetSprite, ResourcesManager.Instance.getHelmetSpriteForGiver(0), 1);
                this.helmetSprite.cachedTransform.localPosition = helmPoition;
            }
        }

        // Both panels start above at y = 250. The main panel's entry tween starts 0.15 s after the
        // head's, and inPosition runs when it finishes.
        headGO.localPosition = new Vector3(-450, 250, 0);
        mainGO.localPosition = new Vector3(0, 250, 0);

        TweenPosition.Begin(headGO.gameObject, 0.5f, new Vector3(-450, 0, 0), 0);
        TweenPosition posTw = TweenPosition.Begin(mainGO.gameObject, 0.5f, Vector3.zero, 0.15f);
        posTw.onFinished = inPosition;
        checker.gameObject.SetActive(false);
        gameObject.SetActive(true);
        ParticlesPlayer.particlePlayer.playSound(completedSound, 0.85f);
    }
    

}
