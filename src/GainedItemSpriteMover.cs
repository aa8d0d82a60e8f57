/*
 * A pooled sprite that flies from a world position to a target on the front panel and then returns
 * itself to the pool. setAndMove moves it linearly while shrinking it to 2% of its size, and
 * releases it when the shrink ends. setAndMoveWithoutScale turns off any scale tween left on the
 * object and releases the sprite when the move ends. InitialiseObject resets the colour to white
 * for each reuse.
 */
using UnityEngine;

public class GainedItemSpriteMover : PoolableObject {

    public UISprite sprite;

    private Transform _cachedTransform;
    /// <summary>
    /// Looked up once on first use; both move methods read it before touching _cachedTransform
    /// directly, so the field is filled by then.
    /// </summary>
    private Transform cachedTransform
    {
        get
        {
            if (this._cachedTransform == null)
            {
                this._cachedTransform = this.transform;
            }
            return this._cachedTransform;
        }
    }

    public override void InitialiseObject()
    {
        base.InitialiseObject();
        sprite.color = Color.white;
    }

    public void setAndMove(string spriteName, Vector3 fromPosition,Vector3 targetPosition,float inTime,float startSpriteScale,float delay=0)
    {
        this.cachedTransform.parent = ScreenGuiContainer.Instance.frontPanel;
        this.cachedTransform.localScale=Vector3.one;
        this.gameObject.SetActive(true);
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(this.sprite, spriteName, startSpriteScale);
        this.cachedTransform.position = fromPosition;
        // Zeroing the local z after placing by world position puts the sprite on the panel plane;
        // the target then takes that world z so the move stays in the plane.
        Vector3 dummyPos = this._cachedTransform.localPosition;
        dummyPos.z = 0;
        this._cachedTransform.localPosition = dummyPos;
        targetPosition.z = this._cachedTransform.position.z;
        TweenPositionGlobal tween= TweenPositionGlobal.Begin(this.gameObject, inTime, targetPosition,delay);
        tween.method = UITweener.Method.Linear;
        tween.style = UITweener.Style.Once;
        // The shrink runs 1.2 times as long as the move (inTime 1 gives 1.2 s), so the sprite is
        // released only after it has arrived.
        TweenScale scaleTween= TweenScale.Begin(this.gameObject, inTime*1.2f, Vector3.one * 0.02f,delay);
        scaleTween.onFinished=
            delegate(UITweener finishedTween)
            {
                this.sprite.color = Color.white;
                this.MarkAsPoolFree();
        };
    }

	public void setAndMoveWithoutScale(string spriteName, Vector3 fromPosition,Vector3 targetPosition,float inTime,float startSpriteScale,float delay){

        cachedTransform.parent = ScreenGuiContainer.Instance.frontPanel;
        cachedTransform.localScale=Vector3.one;
		gameObject.SetActive(true);
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(this.sprite, spriteName, startSpriteScale);
		this.cachedTransform.position = fromPosition;
		Vector3 dummyPos = this._cachedTransform.localPosition;
		dummyPos.z = 0;
		this._cachedTransform.localPosition = dummyPos;
		targetPosition.z = this._cachedTransform.position.z;
		// A TweenScale added by an earlier setAndMove stays on the pooled object; disabling it
		// keeps the sprite at the size it was loaded with.
		TweenScale scaleTween = this.GetComponent<TweenScale>();
		if (scaleTween != null) {
			scaleTween.enabled=false;
		}
		TweenPositionGlobal positionTween= TweenPositionGlobal.Begin(this.gameObject, inTime, targetPosition,delay);
		positionTween.method = UITweener.Method.Linear;
		positionTween.style = UITweener.Style.Once;
	
		positionTween.onFinished=
			delegate(UITweener tween)
		{
			this.sprite.color = Color.white;
			this.MarkAsPoolFree();
		};

	}
}
