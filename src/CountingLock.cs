/*
 * Reference-counted lock: each Lock raises the level and each Unlock lowers it. GotLocked is
 * raised only on the step from 0 to 1, and GotUnlocked only when an Unlock lands on 0.
 */
using System;
using UnityEngine;

[Serializable]
public class CountingLock
{
    public int LockLevel;

    public event Action GotUnlocked;
    public event Action GotLocked;

    public void Lock()
    {
        int levelBeforeLock = LockLevel;

        LockLevel++;

        if (levelBeforeLock == 0 && GotLocked != null)
        {
            GotLocked();
        }
    }

    public void Unlock()
    {
        // Going below zero is only logged and the value is kept. IsLocked treats any nonzero level
        // as locked, negative ones too.
        LockLevel--;

        if (LockLevel < 0)
        {
            Debug.LogError("ERROR: counting lock reached negative number. You Unlocked more times than Locked");
        }

        if (LockLevel == 0 && GotUnlocked != null)
        {
            GotUnlocked();
        }
    }

    public bool IsLocked()
    {
        return LockLevel != 0;
    }
}
