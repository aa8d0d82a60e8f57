/*
 * Debug checks that log an error instead of throwing, so execution goes on. A null list counts as
 * empty, and EqualsObj uses object.Equals, so two nulls pass.
 */
using System.Collections;
using UnityEngine;

public static class MyAssert
{
	public static void IsEmptyList(ICollection list, string listName)
	{
		if (list != null && list.Count > 0)
		{
			Debug.LogError("Assert failed: " + listName + " is not empty (" + list.Count + " items)");
		}
	}

	public static void EqualsObj(object expected, object actual, string message)
	{
		if (!object.Equals(expected, actual))
		{
			Debug.LogError("Assert failed: " + message + " (expected " + expected + ", got " + actual + ")");
		}
	}
}
