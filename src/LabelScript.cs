/*
 * Floating text labels recycled through a pool. setLabel, called on a template, takes a pooled
 * copy and configures it. Update then counts timeInScene down from fullTransparetSeeTime +
 * growUpTime + delay. While the delay runs the label stays tiny and transparent. During growUpTime
 * it grows and fades in along curves and moves along the X and Y curves. During
 * fullTransparetSeeTime it rises. Below zero it fades out over seeTime and returns itself to the
 * pool. Optional shake and colour cycling run alongside.
 */
using UnityEngine;

public class LabelScript : PoolableObject
{
    public float fullSize = 0.15f;
    public float moveUpSpeed = 5f;
    public float growUpTime;
    public float fullTransparetSeeTime;
    public float seeTime;
    public float yOffset = 1f;
    public float xOffset = 2f;
    /// <summary>
    /// -1 for labels on the right, which mirrors the X curve and the shake angle.
    /// </summary>
    float xMult = 1f;
    public AnimationCurve curve;


    public AnimationCurve moveYCurve;
    float baseYpos;

    public AnimationCurve moveXCurve;
    float baseXpos;

    tk2dTextMesh _text;
    tk2dTextMesh text
    {
        get
        {
            if (_text == null)
            {
                _text = GetComponent<tk2dTextMesh>();
            }
            return _text;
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

    public float shakeBase = 30f;
    public AnimationCurve shakeCurve;

    bool useShake;


    public Color[] blickColor;

    public AnimationCurve alphaShowUp;
    float timeInScene;
    bool isBlicking;
    float blickInterval;

    
    /// <summary>
    /// True on the template and on freed labels, so Update ignores them.
    /// </summary>
    bool wasFreeCalled = true;
    /// <summary>
    /// Labels right of x = 0 anchor to their right edge so they grow leftward.
    /// </summary>
    public LabelScript setLabel(string txt,Vector3 position , Transform parent , Color col , float delay,float offset,bool shake , bool blick = false)
    {
        TextAnchor setAnchor = TextAnchor.LowerLeft;
        if (position.x > 0)
        {
            setAnchor = TextAnchor.LowerRight;
            xMult = -1f;
        }
        else
        {
            xMult = 1f;
        }

        

        // The delay also encodes size: above 0.01 gives 1.25, below zero gives 0.6 and uses the
        // absolute value, and anything else gives 0.85. For example, -0.2 means small with a 0.2 s
        // delay.
        float sizeMult = 0.85f;
        if(delay>0.01f)
        {
            sizeMult =1.25f;
        }
        if (delay < 0f)
        {
            sizeMult = 0.6f;
            delay = -delay;
        }

        position.x += offset;

        // z is placed 0.5 plus the delay in front of the parent.
        position.z = parent.position.z - 0.5f - delay;
        
        LabelScript newLabel = this.PoolInstantiate() as LabelScript;
        newLabel.cachedTransform.parent = parent;
        newLabel.cachedTransform.localScale = Vector3.one;
        newLabel.cachedTransform.position = position;

        // Example: 0.15 / myScale 0.5 * 1.25 = 0.375.
        newLabel.fullSize = fullSize / FunSingleton<SizeManagerForGeneratig>.Instance.myScale * sizeMult;
        newLabel.moveUpSpeed = moveUpSpeed /FunSingleton<SizeManagerForGeneratig>.Instance.myScale;
        newLabel.text.text = txt;
         newLabel._text.anchor = setAnchor;
         if (blick && blickColor != null && blickColor.Length>0)
         {
             col = blickColor[0];
        }
         // Starts fully transparent. Update raises the alpha during the grow phase.
         col.a = 0f;
         newLabel._text.color = col;
         newLabel._text.scale = Vector3.one;
        newLabel._text.Commit();
         // Kept near zero size until the grow phase begins.
         newLabel.text.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);

        newLabel.timeInScene = fullTransparetSeeTime + growUpTime+delay;
        newLabel.wasFreeCalled = false;


        newLabel.baseYpos = newLabel.cachedTransform.localPosition.y;
        newLabel.baseXpos = newLabel.cachedTransform.localPosition.x;

        newLabel.cachedTransform.localRotation = Quaternion.identity;
        newLabel.useShake = shake;


        newLabel.isBlicking = blick;
        newLabel.blickInterval = 0f;
        return newLabel;
    }

    void Update()
    {

        if (!wasFreeCalled && StateInPool ==  STATE_IN_POOL.USED)
        {

           
            if (isBlicking)
            {
                // Steps through eight colours per second and wraps. With 3 colours, an interval of
                // 3.1 becomes 0.1.
                blickInterval += Time.deltaTime * 8f;
                if(blickInterval>=blickColor.Length)
                    blickInterval-= blickColor.Length;

                _text.color =  blickColor[ Mathf.FloorToInt(blickInterval)];
            }

            timeInScene -= Time.deltaTime;
            if (timeInScene < fullTransparetSeeTime + growUpTime)
            {
                float reverseVal = 1f;
                if (timeInScene > fullTransparetSeeTime)
                {
                    // Example: growUpTime 0.5, fullTransparetSeeTime 1, timeInScene 1.25 gives
                    // 0.5.
                    reverseVal = 1f-(timeInScene - fullTransparetSeeTime) / growUpTime;
                }
                text.transform.localScale = Vector3.one * ( curve.Evaluate(reverseVal) * fullSize);
                Color localColor = _text.color;
                if (timeInScene < 0)
                {
                    // Example: seeTime 0.5, timeInScene -0.25 gives alpha 0.5. At -0.5 the label
                    // is freed.
                    float alphaTime = (1f + timeInScene/seeTime);
                    if (alphaTime <= 0)
                    {
                        this.MarkAsPoolFree();
                        wasFreeCalled = true;
                        return;
                    }
                    localColor.a = alphaTime;
                    
                    // Commit is needed for a text mesh colour change to show, so it runs only when
                    // the colour changed.
                    if (text.color != localColor)
                    {
                        _text.color = localColor;
                        _text.Commit();
                    }
                    
                }
                else
                {
                    localColor.a = alphaShowUp.Evaluate(reverseVal);
                    if (localColor.a > 1)
                        localColor.a = 1;
                    if (text.color != localColor)
                    {
                        _text.color = localColor;
                        _text.Commit();
                    }
                }
            }

            if (useShake)
            {
                // Stays 0 until timeInScene reaches 0.15, then climbs to 1 over about a third of a
                // second.
                float shakeInterval = (0.15f - timeInScene) * 3f;
                if (shakeInterval > 1f)
                    shakeInterval = 1f;
                if (shakeInterval < 0)
                    shakeInterval = 0;

                cachedTransform.localRotation = Quaternion.Euler(0f, 0f, shakeBase * shakeCurve.Evaluate(shakeInterval) * xMult);

            }

            if (timeInScene < fullTransparetSeeTime)
            {
                // Steady rise after growing, in local space.
                cachedTransform.Translate(0f, moveUpSpeed * Time.deltaTime, 0f);


            }
            else
            {
                // Negative during the delay, so the curves drive position only while growing.
                float xInterval = 1f - (timeInScene - fullTransparetSeeTime) / growUpTime;
                if (xInterval > 0)
                {

                    Vector3 basicPosition = cachedTransform.localPosition;

                    basicPosition.y = baseYpos + moveYCurve.Evaluate(xInterval);
                    basicPosition.x = baseXpos + moveXCurve.Evaluate(xInterval) * xMult;
                    cachedTransform.localPosition = basicPosition;
                }
            }

        }
    }

}
