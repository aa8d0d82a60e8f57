/*
 * Contract for a closable dialog exposing its transform and game object.
 */
using UnityEngine;

public interface IDialog
{
	Transform transform { get; }

	GameObject gameObject { get; }

	void DoClose();
}
