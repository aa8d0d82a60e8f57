/*
 * Sprite version of the pooled floating labels. It uses the same countdown of delay, grow, rise
 * and fade-out, then returns itself to the pool. It has no shake, blinking or X/Y curves, and its
 * alpha simply follows grow progress.
 */
using UnityEngine;

public class LabelSpriteScript : PoolableObject
{
    public float fullSize = 0.15f;
    public float moveUpSpeed = 5f;
    public float growUpTime;
    public float fullTransparetSeeTime;
    public float seeTime;
    public AnimationCurve curve;

    tk2dSprite _sprite;
    tk2dSprite sprite
    {
        get
        {
            if (_sprite == null)
            {
                _sprite = GetComponent<tk2dSprite>();
            }
            return _sprite;
        }
    }

    Transform _cachedTransform;
    Transform cachedTransform
    {
        get
        {
            if (_cachedTransform == null)
                _cachedTransform = transform;
            return _cachedTransform;

        }
    }

    float timeInScene;




    bool wasFreeCalled = true;
    public LabelSpriteScript setLabel(string itemName,Vector3 position , Transform parent , float delay)
    {

        LabelSpriteScript newLabel = this.PoolInstantiate() as LabelSpriteScript;

        // The sprite is chosen by item name from the label's own sprite collection.
        newLabel.sprite.spriteId = newLabel._sprite.GetSpriteIdByName(itemName);

        // Same depth rule as the text labels: 0.5 plus the delay in front of the parent.
        position.z = parent.position.z - 0.5f -delay;
        newLabel.transform.localScale = Vector3.one;
        newLabel.cachedTransform.parent = parent;


         newLabel.cachedTransform.position = position;



        newLabel.fullSize = fullSize / FunSingleton<SizeManagerForGeneratig>.Instance.myScale;
        newLabel.moveUpSpeed = moveUpSpeed/FunSingleton<SizeManagerForGeneratig>.Instance.myScale;
        // Kept near zero size until the grow phase begins.
        newLabel._sprite.scale =  new Vector3(0.001f, 0.001f, 0.001f);

        newLabel.timeInScene = fullTransparetSeeTime + growUpTime + delay;
        newLabel.wasFreeCalled = false;
        return newLabel;
    }



    void Update()
    {
        if (!wasFreeCalled && StateInPool == STATE_IN_POOL.USED)
        {
            timeInScene -= Time.deltaTime;
            if (timeInScene < fullTransparetSeeTime + growUpTime)
            {
                float reverseVal = 1f;
                if (timeInScene > fullTransparetSeeTime)
                {
                    reverseVal = 1f-(timeInScene - fullTransparetSeeTime) / growUpTime;
                }
                // Scale follows the curve of grow progress times fullSize.
                sprite.scale = Vector3.one * ( curve.Evaluate(reverseVal) * fullSize);
                Color localColor = _sprite.color ;
                if (timeInScene < 0)
                {
                    // Fades linearly to zero over seeTime and is then freed.
                    float alphaTime = (1f + timeInScene/seeTime);
                    if (alphaTime <= 0)
                    {
                        this.MarkAsPoolFree();
                        wasFreeCalled = true;
                        return;
                    }
                    localColor.a = alphaTime;
                    _sprite.color = localColor;
                }
                else
                {
                    // Alpha rises linearly with grow progress and stays 1 once fully grown.
                    localColor.a = reverseVal;
                    _sprite.color = localColor;
                }
            }
            if (timeInScene < fullTransparetSeeTime)
            {
                cachedTransform.Translate(0f, moveUpSpeed * Time.deltaTime, 0f);
            }


        }
    }

}
