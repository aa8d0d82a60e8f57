/*
 * Raises Triggered when a collider enters this trigger, if reactTag is empty or matches the
 * entering collider's tag.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ActionTrigger : FunBehaviour
{
    public event Action Triggered;

    public string reactTag = string.Empty;

    public void OnTriggerEnter(Collider collider)
    {
        if (Triggered != null)
        {
            if (reactTag == string.Empty || collider.tag == reactTag)
                Triggered();
        }
    }
}
