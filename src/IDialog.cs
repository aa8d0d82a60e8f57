using UnityEngine;

/// <summary>
/// An open dialog the DialogManager keeps track of; the nearest one is closed by the back key.
/// </summary>
public interface IDialog
{
	Transform transform { get; }

	GameObject gameObject { get; }

	void DoClose();
}
