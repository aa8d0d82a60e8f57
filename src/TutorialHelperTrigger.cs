using System;
using UnityEngine;

/// <summary>
/// A trigger area for the tutorial: reports each collider that enters it.
/// </summary>
public class TutorialHelperTrigger : MonoBehaviour
{
	public Action<Collider> triggerEnterCallback;

	void OnTriggerEnter(Collider other)
	{
		if (triggerEnterCallback != null)
			triggerEnterCallback(other);
	}
}
