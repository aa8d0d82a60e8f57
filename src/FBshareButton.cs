/*
 * A button that either asks for a Facebook login or posts an Open Graph action with parameters
 * gathered through `preset`. After a successful post it switches to a "SHARED" look with press
 * scaling turned off. `Awake` wires the click handler and deactivates the object. `OnEnable`
 * resets the shared flag, subscribes `updateButton` to Facebook state changes and redraws.
 * `OnDisable` unsubscribes. `callback` receives the action result and shows either the shared
 * state or an error dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class FBshareButton : MonoBehaviour {

    public int actionId = 1;
    public bool isBig = true;
    public UILabel textLabel;
    public UISprite bg;
    public UISprite ico;
    bool isShared = false;
    public GameObject waitingObject;
    public UIButtonScale scaler;
    ByTextSizeChanger sizeChanger;

    public Color shareColor = new Color(0.6f, 0.6f, 0.6f);
    public Color shareBGColor = Color.white;
    public float baseSize = 180;
    public float strokeSize = 158;
    public string sharedBG = "menu-map-minenumber-label";

    void Awake() {
        UIEventListener.Get(gameObject).onClick += delegate(GameObject o) {
            // Clicks after a successful share do nothing until the object is re-enabled, because
            // `OnEnable` clears `isShared`.
            if (isShared) {
                return;
            }
            if (!InGameSerializedSingleton<OnlineFeatures>.Instance.isFBonline) {
                InGameSerializedSingleton<OnlineFeatures>.Instance.tryLoginFB(o);
            } else {
                // The waiting indicator stays visible until `callback` hides it, on success and on
                // failure alike.
                waitingObject.SetActive(true);
                InGameSerializedSingleton<OnlineFeatures>.Instance.commonOpengraphAction(
                    actionId,
                    paramDict,
                    true,
                    callback);
            }
        };
        sizeChanger = bg.GetComponent<ByTextSizeChanger>();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Stays null until `preset` is first called, so a click before that passes null as the
    /// parameters.
    /// </summary>
    Dictionary<string, object> paramDict;

    /// <summary>
    /// With `add` false, earlier parameters are cleared first, and an existing key is overwritten
    /// either way. Example: ("a",1,false) then ("b",2,true) gives {a:1, b:2}; a later ("c",3,false)
    /// gives {c:3}.
    /// </summary>
    public void preset(string paramName, 
    	             object paramValue, 
    	             bool add
    	             ){
    	if(paramDict==null){
    		paramDict = new Dictionary<string, object>();
    	}
    	else{
    		if(!add){
    			paramDict.Clear();
    		}
    	}
    	if(paramDict.ContainsKey(paramName)){
    		paramDict[paramName] = paramValue;
    	}
    	else{
    		paramDict.Add(paramName, paramValue);
    	}
    }

    void callback(string arg1, object arg2) {
        if (OnlineFeatures.checkOpengraphAction(arg1, arg2)) {
            isShared = true;
            updateButton();
        } else {
            DialogGui.Instance.showTextAndOneButtons(
                Language.Get("OOPS"),
                false,
                Language.Get("share_explicit_failed"),
                Language.Get("OK"),
                false);
        }
        waitingObject.SetActive(false);
    }

    void updateButton() {
        // Height is `baseSize` before sharing and `strokeSize` after. The unshared icon is drawn
        // at scale 1 on big buttons and 0.66 on small ones.
        float size = baseSize;
        if (!isShared) {
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(ico, "menu-fb-ico", 
                isBig ? 1f : 0.66f
            );
            ico.color = Color.white;
            // "SHARE" or "CONNECT" matches what a click does: post the action, or start a login.
            textLabel.text = InGameSerializedSingleton<OnlineFeatures>.Instance.isFBonline ? "SHARE" : "CONNECT";
            textLabel.color = Color.white;
            bg.spriteName = isBig ? DialogGui.bigButtonSpriteNameNoColor : DialogGui.smallButtonWhiteSpriteName;
            bg.color = BigDialog.fbColor;
            scaler.enabled = true;
        } else {
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(ico, "game-boosters-box-selected", 
                1f
            );
            ico.color = BigDialog.fbColor;
            textLabel.text = "SHARED";
            textLabel.color = shareColor;
            bg.spriteName = sharedBG;
            bg.color = shareBGColor;
            size = strokeSize;
            scaler.enabled = false;
        }
        
        if (sizeChanger != null) {
            // Re-runs the size changer's `Start` after the label text and sprite have changed.
            sizeChanger.Start();
        }
        // The height is applied after the size changer runs, so this value is the one left in
        // place.
        Vector3 scale = bg.cachedTransform.localScale;
        scale.y = size;
        bg.cachedTransform.localScale = scale;
    }

    void OnEnable() {
        isShared = false;
        InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged += updateButton;
        updateButton();
    }

    void OnDisable() {
        // Guards against the `OnlineFeatures` instance being null when unsubscribing.
        if (InGameSerializedSingleton<OnlineFeatures>.Instance != null) {
            InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged -= updateButton;
        }
    }
}
