/*
 * A pickup coin whose tier is an index into parallel sprite, value and score arrays. Each time a
 * base-tier coin is shown it may be upgraded at random from chanceToSpecial, and freeing it resets
 * it to tier 0. On miner contact it raises CoinTaked. Only when that event has subscribers does it
 * launch a pooled coin toward a point above the camera, and that coin's arrival adds the score.
 */
using System;
using UnityEngine;

public class Coin : TakeableObject
{
    public CoinInMineMap coinPrefab;
    private Vector3 tarPos;
    public int value = 1;
    private GameObject minerCamera;
    private CoinInMineMap coinCache;
    private float cameraSize = 17;

    public int[] coinSpriteIDs = new int[]{136,135};
    public int[] coinValues = new int[]{1,5};
    public int[] coinScore = new int[]{10, 20};

    public static event Action<Coin> CoinTaked;
    private tk2dSprite mySprite;

    public static int chanceToSpecial = 0;

    public override int getSpecialNumber
    {
        get
        {
            // Tier is derived from whole thousands: chanceToSpecial 1500 gives 2, and 500 gives 1.
            int result = 1 + chanceToSpecial / 1000;
            return result;
        }
    }

    public override void setSpecial(int num)
    {
        if (num < 0)
        {
            Debug.LogError("try set coin for special < 0");
            num = 0;
        }
        // Clamps to the shortest of the three arrays, so with two entries each a request for tier
        // 2 becomes tier 1.
        int min = Mathf.Min(coinSpriteIDs.Length, coinValues.Length,coinScore.Length) ;
        if (num >= min)
        {
            num = min - 1;
        }

        value = coinValues[num];
        takenScore = coinScore[num];

        canShowLabel = value > 2;

        if (mySprite == null)
            mySprite = GetComponent<tk2dSprite>();
        if (mySprite != null)
        {
            mySprite.spriteId = coinSpriteIDs[num];
        }
    }

    public override void ShowStarted()
    {
        base.ShowStarted();

        if (value == coinValues[0])
        {
            int currSpecial = getSpecialNumber;

            // Upgrade roll within the current thousand: with chanceToSpecial 500, a
            // Random.Range(0, 1000) result below 500 picks tier 1, and anything else picks tier 0.
            if (UnityEngine.Random.Range((currSpecial - 1) * 1000, currSpecial * 1000) < chanceToSpecial)
            {
                setSpecial(currSpecial);
            }
            else
            {
                setSpecial(currSpecial - 1);
            }
        }
    }

    public override void FreeResources()
    {
        // Resets to tier 0 so a pooled coin comes back as the base coin.
        setSpecial(0);
        base.FreeResources();
    }

    public override void OnMinerCollision()
    {
        if (CoinTaked != null)
        {
            CoinTaked.Invoke(this);
            playAnimation();
        }

        base.OnMinerCollision();
    }

    public void playAnimation()
    {
        // Allows only one flying copy per coin at a time, because animationEnd is what clears
        // coinCache.
        if (coinCache == null)
        {
            coinCache = coinPrefab.PoolInstantiate() as CoinInMineMap;

            Transform coinTransform = coinCache.transform;

            // Target x stays as it was set in Awake, while y follows the camera's current height
            // plus cameraSize.
            tarPos.y = minerCamera.GetComponent<Camera>().transform.localPosition.y + cameraSize;

            // Reparents the flying copy to the object named GameContainer-scaled when that object
            // is the coin's parent or grandparent; otherwise the copy's parent is left unchanged.
            if (transform.parent.gameObject.name == "GameContainer-scaled")
            {
                coinTransform.parent = transform.parent;
            }
            else if (transform.parent.parent.name == "GameContainer-scaled")
            {
                coinTransform.parent = transform.parent.parent;
            }
            coinTransform.position = transform.position;

            coinCache.setFor(0);

            Vector3 vecWithDirection = tarPos - coinTransform.localPosition;
            vecWithDirection.z = 0;

            coinCache.moveTo(vecWithDirection.normalized, 30, 1f, animationEnd);
        }
    }

    public void animationEnd()
    {
        // Score is credited only when the flight finishes, and then the copy goes back to its
        // pool.
        ScoreManager.Instance.addCoins(takenScore,itemTypeForScore);
        coinCache.MarkAsPoolFree();
        coinCache = null;
    }

    public override void OnMinerCoinMagnetCollision()
    {
        OnMinerCollision();
        // Sets the flag so that EndMineLine.onCollide does not collect this coin again.
        HasCollidedSinceInstatiation = true;
    }

    protected override void Awake()
    {
        // Needs an object tagged MainCamera with a Camera component when the coin wakes.
        minerCamera = GameObject.FindGameObjectWithTag("MainCamera");

        Transform t = minerCamera.GetComponent<Camera>().transform;
        tarPos = new Vector3(t.localPosition.x + 2, t.localPosition.y + cameraSize, 0);
        setSpecial(0);
        base.Awake();
    }
}
