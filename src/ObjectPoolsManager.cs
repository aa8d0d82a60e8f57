/*
 * A singleton that holds the scene's object pools by use, a position-change checker and an in-game
 * sound object for other code to reach.
 */
using UnityEngine;

public class ObjectPoolsManager : FunSingleton<ObjectPoolsManager>
{
	public ObjectPool Actions;
	public ObjectPool Ingame;
	public ObjectPool Gui;
	public ObjectPool Help;

	public UpdateChecker_PositionChange Checker_WorldPosition;
	public SoundObject ingameSoundObject;
}
