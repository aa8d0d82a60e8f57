/*
 * Pooled object that activates its GameObject on each InitialiseObject and logs an error when it
 * is instantiated as a STATIC scene object.
 */
using UnityEngine;

public class PoolableObjectActive : PoolableObject
{
    public override void InitialiseObject()
    {
        base.InitialiseObject();
        gameObject.SetActive(true);
    }

    public override void OnStaticInstatiation()
    {
        base.OnStaticInstatiation();
        Debug.LogError("STATIC INSTATIATION IN OBJECT WHICH IS NOT GUI " + name + ". You sure ?");
    }
}
