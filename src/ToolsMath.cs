/*
 * Small integer helpers: rounding up to a power of two and parity tests.
 */
using System;
using UnityEngine;

public static class ToolsMath
{
   public static int GetNearestUpperPowerOfTwo(int n)
    {
        // For 5, the floor of log2 is 2, giving 4 and 8. Since 4 is below 5, 8 is returned.
        int floorLog = (int)Math.Log(n, 2);
        double pow1 = Math.Pow(2, floorLog);
        double pow2 = Math.Pow(2, floorLog + 1);
        return (pow1 >= n) ? (int)pow1 : (int)pow2;
    }

    public static bool IsOdd (int n)
    {
        return !IsEven(n);
    }

    public static bool IsEven(int n)
    {
        if (n == 0) return true;
        return (n % 2) == 0;
    }
}
