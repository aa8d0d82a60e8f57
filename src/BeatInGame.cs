/*
 * Shows a banner with a player's name, a title and a photo. The banner slides in from the right,
 * pauses for `delay`, then slides out to the left. `setBeated` starts it at once, or queues the
 * request if a banner is already running, and only the latest queued request is kept. `preset`
 * lays out the widgets and chains the two tweens. `finished` either hides the object or plays the
 * queued request. `setHidden` clears the queue and hides everything at any point.
 */
using UnityEngine;


public class BeatInGame : MonoBehaviour {
    public UILabel playerName;
    public UILabel title;
    public FotoLoader fotoLoader;

    public UISprite bg;

    bool inProgress = false;
    string nextBeatName;
    string nextBeatPath;
    bool showNext = false;

    public AudioClip bestedSound;


    TweenPosition tp;


    public float timeIn;
    public float timeOut;
    public float delay;


    public void setBeated(string pName, string path) {

        // A second request during a run overwrites any earlier queued one, so at most one waits.
        if (inProgress) {
            nextBeatName = pName;
            nextBeatPath = path;
            showNext = true;
        } else {
            preset(pName, path);
        }
    }

    public void setHidden() {
        showNext = false;
        inProgress = false;
        fotoLoader.setFree();
        gameObject.SetActive(false);
        // `tp` is null until `preset` has run once; otherwise this disables the most recently
        // started tween.
        if (tp != null) {
            tp.enabled = false;
        }
    }

    void finished(UITweener tw) {
        inProgress = false;
        if (!showNext) {
            fotoLoader.setFree();
            gameObject.SetActive(false);
        } else {
            preset(nextBeatName, nextBeatPath);
            showNext = false;
        }
    }

    void preset(string pName, string path) {
        inProgress = true;

        playerName.text = pName;
        fotoLoader.loadTextureFromPath(path);

        // The width of the text block is the wider of the name and title labels, each measured as
        // scale times relative size.
        float labelSize = playerName.cachedTransform.localScale.x*playerName.relativeSize.x;
        float fotoSize = fotoLoader.transform.localScale.x;
        float titleSize = title.cachedTransform.localScale.x*title.relativeSize.x;
        if (titleSize > labelSize) {
            labelSize = titleSize;
        }

        // Example: label width 200 and photo width 100 give wholeSize 330. The photo goes to x =
        // -115, the labels to x = 100+30-165 = -35, and the background width to 420, which centres
        // the group.
        float wholeSize = labelSize+fotoSize+30;

        Vector3 pos = fotoLoader.transform.localPosition;
        pos.x = (fotoSize - wholeSize)*0.5f;
        fotoLoader.transform.localPosition = pos;

        pos = playerName.cachedTransform.localPosition; 
        pos.x = fotoSize+30 - wholeSize*0.5f;
        playerName.cachedTransform.localPosition = pos;
        // The title shares the name label's x and keeps its own y.
        pos.y=title.cachedTransform.localPosition.y;
        title.cachedTransform.localPosition = pos;

        Vector3 scale = bg.cachedTransform.localScale;
        scale.x = wholeSize+90;
        bg.cachedTransform.localScale = scale;

        gameObject.SetActive(true);

        transform.localPosition = new Vector3(2000, -315,0);
        tp = TweenPosition.Begin(gameObject, timeIn, new Vector3(0, -315,0), 0f);

        // When the slide-in ends, the slide-out starts after `delay`; the slide-out's end calls
        // `finished`.
        tp.onFinished = delegate(UITweener o) {
            tp =TweenPosition.Begin(gameObject, timeOut, new Vector3(-2000, -315,0),delay);
            tp.onFinished = finished;
        };

        ParticlesPlayer.particlePlayer.playSound(bestedSound, 1);
    }
}
