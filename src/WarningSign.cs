/*
 * Sign that snaps to the miner's x every frame, 2 units inside the top edge of the view with
 * isUpUpUp or inside the bottom edge otherwise. Its alpha pulses between about 0.8 and 1 at one
 * unit per second, taking about 0.2 s each way.
 */
using UnityEngine;

public class WarningSign : PoolableHideable {
    public tk2dSprite Sprite;

    protected virtual void Update() {
        float y;
        if (FunSingleton<Miner>.Instance.isUpUpUp) {
            y = Camera.main.ViewportToWorldPoint(new Vector2(1, 1)).y - 2f;
        }
        else {
            y = Camera.main.ViewportToWorldPoint(new Vector2(0, 0)).y + 2f;
        }

        transform.position = new Vector3(FunSingleton<Miner>.Instance.transform.position.x, y,
                                         transform.position.z);
        if (Sprite.color.a > 0.8f && ! rise) {
            Sprite.color = new Color(Sprite.color.r, Sprite.color.g, Sprite.color.b, Sprite.color.a - Time.deltaTime);
            if (Sprite.color.a <= 0.8) {
                rise = true;
            }
        }
        else {
            Sprite.color = new Color(Sprite.color.r, Sprite.color.g, Sprite.color.b, Sprite.color.a + Time.deltaTime);
            if (Sprite.color.a >= 1) 
            {
                rise = false;
            }
        }
    }
    /// <summary>
    /// True while alpha is climbing back toward 1.
    /// </summary>
    private bool rise = false;
}
