/*
 * A generated object that, when shown, spawns one child from prefab at each offset, mirrored
 * vertically when Miner.Instance.isUpUpUp is set. It returns those children to the pool when it is
 * freed itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoGridContainer : GeneratedObject , GeneratedObjectContainer {
	public Vector3[] offsets;
	public GeneratedObject prefab;
	public bool setLastAsSpecial;

	List<GeneratedObject> myObjects = new List<GeneratedObject>();
	
	#region GeneratedObjectContainer implementation

	public void freeChild (GeneratedObject obj)  {
	}

	public override void ShowStarted ()  {

		for ( int i =0 ; i < offsets.Length ; i++ ) {
			Vector3 pos = offsets[i];
			if ( Miner.Instance.isUpUpUp ) {
				pos.y = -pos.y;
			}
			var obj = (GeneratedObject)prefab.InstantiateAsChildAtLocal ( pos , Quaternion.identity , transform );

			// Each child gets this container as its parent and shares its generator; only the last
			// child can be marked special.
			obj.ParentGeneratedObject = this;
			obj.GeneratorParent = GeneratorParent;
			if ( setLastAsSpecial && i == offsets.Length -1 ) {
				obj.setSpecial ( obj.getSpecialNumber );
			}
			obj.Show (); 

			// Any Enemy child has its near-miss checker switched off.
			if ( ( obj is Enemy ) ) {
				var e = obj as Enemy;
				if ( e.nearMissChecker != null ){
					e.nearMissChecker.gameObject.SetActive ( false );
				}
			}

			myObjects.Add ( obj );
		}
		base.ShowStarted ();
	}
	
	public override void MarkAsPoolFree ()  {

		for ( int i = 0 ; i < myObjects.Count ; i++ ){
			// Only children still pointing to this container are freed, with the parent link
			// cleared first. The list is emptied either way.
			if ( myObjects[i].ParentGeneratedObject == this ) {
				myObjects[i].ParentGeneratedObject = null;
				myObjects[i].MarkAsPoolFree ();
			}
		}
		myObjects.Clear ();
		base.MarkAsPoolFree ();
	}

	#endregion


}
