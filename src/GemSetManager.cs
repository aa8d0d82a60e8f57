/*
 * Tracks gems gathered toward magic and whether magic is in use. GemTaken and TakeEmpty move the
 * count and refresh the flasks, and reaching GemsToCollect stops filling and raises GemsCollected.
 * startUse and startInStart set inUse, which enemies read as noDieMagic to skip harm, and stop gem
 * spawning by setting MaxActiveObjects to 0. finishUse clears progress and restores 15 active
 * gems. OnPrepareStart resets this state before a dig.
 */
using UnityEngine;
using System;

public class GemSetManager : FunSingleton<GemSetManager>
{
    public int GemsToCollect = 7;

    public int CollectedGems { get; set; }
    public int missingToCollect
    {
        get
        {
            return GemsToCollect - CollectedGems;
        }
    }

    public bool Collected
    {
        get
        {
            return CollectedGems >= GemsToCollect;
        }
    }


    public event Action GemsCollected;
    public MagicBarDislpayer magicDisplayer;
    public Gem gemPrefab;

    public bool canFill = true;

    public bool noDieMagic { get { return inUse; } }

    public bool inUse { get; protected set; }

    public int magicUsedInDig;
    public float startUseTime;

    public void unFill(float unfillTime)
    {
        magicDisplayer.unfillInTime(unfillTime);
    }

    /// <summary>
    /// Back-dates startUseTime by fullTime, as if magic began that many seconds ago. Unlike
    /// startUse, it does not increase magicUsedInDig.
    /// </summary>
    public void startInStart(float fullTime)
    {
        inUse = true;
        startUseTime = Time.time - fullTime;
        gemPrefab.MaxActiveObjects = 0;
        canFill = false;
    }

    public void startUse()
    {
        inUse = true;
        startUseTime = Time.time;
        gemPrefab.MaxActiveObjects = 0;
        canFill = false;
        magicUsedInDig++;
    }
    public void finishUse()
    {
        inUse = false;
        clearProgress();
    }

    void clearProgress()
    {
        CollectedGems = 0;
        magicDisplayer.updateFlasks(0);
        gemPrefab.MaxActiveObjects = 15;
        canFill = true;
    }

    protected override void Awake()
    {
        base.Awake();
        char[] arr = OnlineFeatures.sec.ToCharArray();
        int toAdd = 0;
        for (int i = 0;i<3;i++)
        {
            int index = (toAdd + i + arr.Length+3) % arr.Length;
            arr[index] = (char) ((ushort)arr[index] -(ushort) toAdd + 9 + i);
            toAdd = (toAdd * 7 + i * 2 + 17) % arr.Length;
        }
        OnlineFeatures.sec = new string(arr);
    }

    /// <summary>
    /// A flawless start keeps magicUsedInDig. When the miner starts in magic, gem spawning stays
    /// off after the reset.
    /// </summary>
    public void OnPrepareStart(bool flawless)
    {
        if (!flawless)
        {
            magicUsedInDig = 0;
        }

        finishUse();
        if (Miner.Instance.startInMagic)
        {
            gemPrefab.MaxActiveObjects = 0;
        }
        else
        {
            gemPrefab.MaxActiveObjects = 15;
        }
    }

    /// <summary>
    /// Only while filling is allowed, and the count never goes below zero.
    /// </summary>
    public void TakeEmpty()
    {
        if (canFill && CollectedGems > 0)
        {
            CollectedGems--;
            magicDisplayer.updateFlasks(CollectedGems);
        }
    }

    public void GemTaken()
    {
        // The count never exceeds GemsToCollect, and the event fires only on the step that reaches
        // it. With 7, the seventh gem raises GemsCollected.
        if (CollectedGems < GemsToCollect)
        {
            CollectedGems++;
            magicDisplayer.updateFlasks(CollectedGems);
            if (CollectedGems >= GemsToCollect)
            {
                canFill = false;
                if (GemsCollected != null)
                    GemsCollected();
            }
        }
    }
}
