/*
 * Reports the first trigger contact with an object tagged Miner to its EndMineLine, passing the
 * index given to prepara; later contacts are ignored until prepara runs again.
 */
using UnityEngine;

public class LineCollider : MonoBehaviour {
	
	bool HasCollidedSinceInstatiation;
	EndMineLine parent;
	int myNum;
	
	public void prepara ( int num , EndMineLine p ) {
		
		HasCollidedSinceInstatiation = false;
		myNum = num;
		parent = p;
	}
	
	void OnTriggerEnter ( Collider other ) {
		
		if ( other.tag == "Miner" && !HasCollidedSinceInstatiation ) {
			
			HasCollidedSinceInstatiation = true;
			parent.onCollide ( myNum );
		}
	}
}
