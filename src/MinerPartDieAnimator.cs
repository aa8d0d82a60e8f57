/*
 * Runs the fly-apart and return motion of one miner part. Enabling the part picks a random
 * direction and spin and moves it outward for up to maxAnimTime seconds. moveBack reverses the
 * motion, counting animTime down to zero, then disables the part and calls finishOne on the
 * animator. OnDisable snaps the part back to its base position and clears its rotation.
 */
using UnityEngine;

public class MinerPartDieAnimator : MonoBehaviour
{
    public const float maxAnimTime = 1f;

    public tk2dSprite[] allSprites;
    public bool onlyTop = false;
     float animTime;

    public void setAlpha(float a)
    {
        for (int k = 0; k < allSprites.Length; ++k)
        {
            Color cl = allSprites[k].color;
            cl.a = a;
            allSprites[k].color = cl;
        }
    }

     Vector3 basePosition;
     Transform cachedtransform;

     Vector3 moveTarget;

     float rotate;
     bool dir = true;
     MinerAnimator animator;

    private void Awake()
    {
        cachedtransform = transform;
        basePosition = cachedtransform.localPosition;
    }

    /// <summary>
    /// Called after the part has been moved into a new rest pose, so later disables restore that
    /// pose instead of the one captured in Awake.
    /// </summary>
    public void updateBasePosition()
    {
        if(cachedtransform != null)
            basePosition = cachedtransform.localPosition;
    }

    private void OnEnable()
    {
        if (cachedtransform == null)
            cachedtransform = transform;
        dir = true;
        animTime = 0;
        moveTarget = UnityEngine.Random.insideUnitCircle;
        // A random point very near the center would normalize badly, so it is pushed 0.1 up first.
        if (moveTarget.sqrMagnitude < 0.01f)
        {
            moveTarget.y += 0.1f;
        }
        // With onlyTop, the direction points down when Miner.Instance.isUpUpUp is set and up
        // otherwise.
        if (onlyTop)
        {
            if (Miner.Instance.isUpUpUp)
            {
                if (moveTarget.y > 0)
                    moveTarget.y = -moveTarget.y;
            }
            else if (moveTarget.y < 0)
                moveTarget.y = -moveTarget.y;
        }
        moveTarget.Normalize();

		// Range(150, 300) gives an integer from 150 to 299; divided by 5 that is 30 to 59.8, and
		// the sign is chosen at random. Update multiplies it by 25, so the spin is 750 to 1495
		// degrees per second.
		rotate = UnityEngine.Random.Range(150,300)/5f;
		int side = UnityEngine.Random.Range(0,2);
		if (side == 0)
			rotate = -rotate;
    }

    public bool moveBack(MinerAnimator anim)
    {
        this.dir = false;
        this.animator = anim;
        if (!gameObject.activeInHierarchy)
            enabled = false;
       // An inactive part is disabled at once and returns false, so the animator does not count it
       // or wait for it.
       return  gameObject.activeInHierarchy;
    }

    private void OnDisable()
    {
        cachedtransform.localPosition = basePosition;
        cachedtransform.localRotation = Quaternion.identity;
    }
    void Update()
    {
        if (dir)
        {
            if (animTime < maxAnimTime)
            {
                // Speed is 30 units per second divided by
                // SizeManagerForGeneratig.Instance.myScale. The outward motion stops once animTime
                // reaches maxAnimTime, but the part stays enabled.
                Vector3 move = moveTarget * Time.deltaTime * 30 / SizeManagerForGeneratig.Instance.myScale;
                cachedtransform.Translate(move);
                cachedtransform.Rotate(0, 0, rotate * Time.deltaTime * 25);

                animTime += Time.deltaTime;
            }
        }
        else {
            // The return retraces the outward motion over the time that was actually spent, and
            // OnDisable snaps the part exactly home once animTime drops below zero.
            animTime -= Time.deltaTime;
            if (animTime < 0)
            {
                enabled = false;
                animator.finishOne();
            }
            else
            {
                Vector3 move = moveTarget * Time.deltaTime * 30 / SizeManagerForGeneratig.Instance.myScale;
                cachedtransform.Translate(-move);
                cachedtransform.Rotate(0, 0, -rotate * Time.deltaTime * 25);
            }
        }
    }
}
