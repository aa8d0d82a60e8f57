/*
 * A pooled positional sound that plays while the Miner is inside its sound area. It returns to the
 * pool when its destroy trigger fires, or when its owning generated object is freed or starts
 * hiding. instantinateAtGlobalPositionAndPlay takes a copy from the pool, wires it to the owner's
 * events and adds it to a static list of live sounds, which clearAllSounds empties. FreeResources
 * unhooks those events. When the owner is a TargetingEnemy that has started, the sound follows its
 * vertical position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SoundObject : PoolableObject {
	public BoxCollider soundArea;
	public BoxCollider destroyArea;
	public AudioSource audioSource;
	public ActionTrigger destroyTrigger;
	bool canMove;
	TargetingEnemy parentEnemy;

	/// <summary>
	/// inScene is shared by all instances and created on the first allowed spawn; myNode lets
	/// destroy remove this instance directly.
	/// </summary>
	static LinkedList<SoundObject> inScene;
	LinkedListNode<SoundObject> myNode;
	GeneratedObject owner;

	protected override void Awake ()
	{
		base.Awake ();
		destroyTrigger.Triggered += destroy;
	}

	public override void FreeResources ()
	{
		base.FreeResources ();
		audioSource.Stop ();
		owner.ObjectFreed -= parentDestrot;
		owner.OnHideStarted -= destroy;
		parentEnemy = null;
		owner = null;
	}

	public override void InitialiseObject ()
	{
		base.InitialiseObject ();
		var v = soundArea.center;
		// The sound area is kept on the positive-y side normally and on the negative side when
		// isUpUpUp is set. The destroy area is placed on the opposite side.
		if ( ( v.y < 0 && !Miner.Instance.isUpUpUp )
		    || ( v.y > 0 && Miner.Instance.isUpUpUp ) ) {
			v.y = -v.y;
		}
        soundArea.center = v;
        v = destroyArea.center;
        if ((v.y < 0 && Miner.Instance.isUpUpUp)
          || (v.y > 0 && !Miner.Instance.isUpUpUp))
        {
            v.y = -v.y;
        }
        destroyArea.center = v;
    }

	public void instantinateAtGlobalPositionAndPlay ( Vector3 pos , AudioClip sound , float volume , GeneratedObject parent )  {

		// Nothing is spawned when sound is disabled in Settings; volume is scaled by the global
		// sound volume.
		if ( Settings.Instance.allowedSound ) {
			
			if ( inScene == null )
				inScene = new LinkedList<SoundObject> ( );
			var newS = PoolInstantiate ( pos , Quaternion.identity ) as SoundObject;
			newS.owner = parent;
			newS.audioSource.clip = sound;
			newS.audioSource.volume = volume * Settings.Instance.soundVolume;
			newS.myNode = inScene.AddLast ( newS );
			parent.ObjectFreed += newS.parentDestrot;

			parent.OnHideStarted += newS.destroy;

			newS.canMove = parent is TargetingEnemy;
			if ( newS.canMove ) {
				newS.parentEnemy = parent as TargetingEnemy;
			}
		}
	}

	public void clearAllSounds () {
		if ( inScene != null ) {
			while ( inScene.First != null ) {
				// Live sounds are detached from their nodes and returned to the pool front to back
				// until the shared list is empty.
				inScene.First.Value.myNode = null;
				inScene.First.Value.PoolDestroy ();
				inScene.RemoveFirst ();
			}
		}
	}

	void parentDestrot( FunBehaviour fb) {
		destroy ();
	}

	
	void destroy ()  {
		inScene.Remove ( myNode );
		myNode = null;
		PoolDestroy ();
	}

	void OnTriggerEnter ( Collider other) {

		if ( other.tag == "Miner" ) {

			// Playback starts after a random delay of up to 0.1 s when the Miner enters, and stops
			// when it leaves.
			audioSource.PlayDelayed ( UnityEngine.Random.Range ( 0 , 0.1f ) );
		}
	}

	
	void OnTriggerExit ( Collider other) {
		
		if ( other.tag == "Miner" ) {
			audioSource.Stop ( );
		}
	}

	void Update () {
		if ( canMove && parentEnemy != null && parentEnemy.started ) {
			var pos = transform.position;
			pos.y = parentEnemy.transform.position.y;
			transform.position = pos;
		}
	}

}
