/*
 * A pooled row that shows one effect as a plus or minus icon plus a label, tinting both by a
 * numeric code. setContent picks the icon and colours, setBlack restyles the label for a light
 * background, and FreeResources puts the label back to its default look before the row goes back
 * to the pool.
 */
using UnityEngine;

public class EffectLine : PoolableObject {
    public UISprite ico;

    public UILabel text;

    public string goodIcoName = "menu-equipment-plus-ico";

    public string badIcoName = "menu-equipment-minus-ico";

    public Color goodColor = Color.green;

    public Color badColor = Color.red;
    
    /// <summary>
    /// Any positive good shows the plus icon: 1 tints the icon goodColor, 3 tints it yellow, and
    /// any other positive value (for example 2) greys both icon and text. Zero or negative shows
    /// the minus icon in badColor, with white text.
    /// </summary>
    public void setContent(int good, string txt) {
        text.text = txt;
        if (good > 0) {
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(ico, goodIcoName, 1);
            if (good == 1) {
                ico.color = goodColor;
                text.color = Color.white;
            }
            else if (good == 3)
            {
                ico.color = DialogGui.yellow;
                text.color = Color.white;
            }
            else
            {
                ico.color = ClanNameInserter.lightGrey;
                text.color = ClanNameInserter.lightGrey;
            }
        } else {
            FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(ico, badIcoName, 1);
            ico.color = badColor;
            text.color = Color.white;
        }
    }

    /// <summary>
    /// The lasting changes here (colour, effect, width and scale) are the ones FreeResources
    /// resets, so a pooled row does not keep this style on its next use.
    /// </summary>
    public void setBlack() {
        text.color = Color.black;
        text.effectStyle = UILabel.Effect.None;
        text.lineWidth = 700;
        text.cachedTransform.localScale = DialogGui.smallTextSize;
    }

    /// <summary>
    /// Restores the label defaults, a 2,2 shadow and a 50,50 scale, in case setBlack or setContent
    /// changed them, and stops any TweenPosition so a reused row does not keep sliding.
    /// </summary>
    public override void FreeResources()
    {
        base.FreeResources();
        text.color = Color.white;
        text.effectStyle = UILabel.Effect.Shadow;
        
        text.effectDistance = new Vector2(2, 2);
        text.lineWidth = 0;
        text.cachedTransform.localScale = new Vector3(50f, 50f, 1);
        var tw = GetComponent<TweenPosition>();
        if (tw != null) {
            tw.enabled = false;
        }
    }
}
