/*
 * Miscellaneous helpers: bool-to-int conversion and delayed calls run as coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ToolsMisc
{
    public static int BoolToInt(bool val)
    {
        return val ? 1 : 0;
    }

    public static void InvokeAfter(MonoBehaviour o, Action a, float seconds)
    {
        // The coroutine belongs to o, so the action is dropped if o's GameObject is deactivated or
        // destroyed first. The wait uses scaled time.
        o.StartCoroutine(WaitAndCall(a, seconds));
    }

    private static IEnumerator WaitAndCall(Action a, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        a();
    }
}
