/*
 * Static list helpers: set differences for syncing two collections, an in-place swap extension and
 * a debug print.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ToolsCollections
{
    public static List<object> GetObjectsToRemove(List<object> OldCollection, List<object> NewCollection)
    {
        List<object> ObjectsToRemove = new List<object>(OldCollection);
        // Keeps the items of old that are absent from new, compared with Equals, with duplicates
        // kept. For old {a, b} and new {b, c} this gives {a}, and GetObjectsToAdd gives {c}.
        ObjectsToRemove.RemoveAll(e => NewCollection.Contains(e));

        return ObjectsToRemove;
    }

    public static List<object> GetObjectsToAdd(List<object> OldCollection, List<object> NewCollection)
    {
        List<object> ObjectsToAdd = new List<object>(NewCollection);
        ObjectsToAdd.RemoveAll(e => OldCollection.Contains(e));

        return ObjectsToAdd;
    }
    public static void Swap<T>(this List<T> list, int index1, int index2)
    {
        T value = list[index1];
        list[index1] = list[index2];
        list[index2] = value;
    }

    public static void PrintList<T>(IEnumerable<T> list,string name)
    {
        string text = string.Empty;
        int i = 0;
        foreach (T o in list)
        {
            // Builds one line such as name[0]=x,  name[1]=y, with a trailing separator.
            text += name + "[" + i + "]=" + o.ToString() + ",  ";
            i++;
        }

        Debug.Log(text);
    }
}
