using UnityEngine;

/// <summary>
/// Holds the object pools (actions, in-game objects, gui, helpers) and the pooled prefabs
/// that several objects share.
/// </summary>
public class ObjectPoolsManager : FunSingleton<ObjectPoolsManager>
{
	public ObjectPool Actions;
	public ObjectPool Ingame;
	public ObjectPool Gui;
	public ObjectPool Help;

	public UpdateChecker_PositionChange Checker_WorldPosition;
	public SoundObject ingameSoundObject;
}
