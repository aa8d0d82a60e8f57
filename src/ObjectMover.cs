/*
 * Moves TransformToMove by speed each frame once StartMoveAfterSeconds of counted time have
 * passed. It raises MoveStarted once, and raises MoveEnded when the position has passed Target.
 */
using UnityEngine;

public class ObjectMover : FunBehaviour {
	
	private float _timeSinceInstantiation;

	public event System.Action MoveStarted;
	public event System.Action MoveEnded;

	/// <summary>
	/// Delay in seconds before the object starts moving.
	/// </summary>
	public float StartMoveAfterSeconds = 1.0f;

	public bool moveOnlyWithMiner = true;

	public bool IsMoving;
	public Transform TransformToMove;
	public Vector3 Target;
	public Vector3 speed = new Vector3 ( 0 , 1.0f , 0);
	
	public override void InitialiseObject ()  {
		base.InitialiseObject ();
		// Resetting the timer and the moving flag makes a pooled object wait out the delay again
		// before moving.
		_timeSinceInstantiation = 0;
		IsMoving = false;
		
	}

	protected virtual void Update () {

		// With moveOnlyWithMiner set, no time is counted while the miner is stopped or has no
		// positive destination speed, so the delay pauses with the miner.
		if ( moveOnlyWithMiner && ( Miner.Instance.CurrentDestinationSpeed <= 0 || !Miner.Instance.IsMinerMoving ) )
		{
			return;
		}
		
		_timeSinceInstantiation += Time.deltaTime;

		bool end = false;
		if (_timeSinceInstantiation > StartMoveAfterSeconds)
		{
			if ( !IsMoving ) {
				IsMoving = true;
				if ( MoveStarted != null ) {
					MoveStarted ();
				}
			}
			Vector3 pos = TransformToMove.localPosition;

			pos += speed * Time.deltaTime;
			TransformToMove.localPosition = pos;
			// The end test checks each axis only in its direction of travel; an axis with zero
			// speed is never checked.
			if ( ( speed.x < 0 && pos.x < Target.x )
			    || ( speed.x > 0 && pos.x > Target.x ) 
			    || ( speed.y < 0 && pos.y < Target.y )
			    || ( speed.y > 0 && pos.y > Target.y ) ) {

				end = true;
			} 

		}
		if ( MoveEnded != null && end ) {
			MoveEnded ();
		}

	}
}
