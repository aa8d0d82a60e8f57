/*
 * Passes each trigger entry on this object to an assignable callback, if one is set.
 */
using System;
using UnityEngine;

public class TutorialHelperTrigger : MonoBehaviour
{
	public Action<Collider> triggerEnterCallback;

	void OnTriggerEnter(Collider other)
	{
		if (triggerEnterCallback != null)
			triggerEnterCallback(other);
	}
}
