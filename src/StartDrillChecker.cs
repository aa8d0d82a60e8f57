/*
 * While the MinerDrill collider is inside this trigger, the miner's drillStart event lets the
 * troglodyte move. The handler is removed on exit and when this component is disabled.
 */
using UnityEngine;

public class StartDrillChecker : MonoBehaviour {

	public Troglodyte troglodyte;

	void OnTriggerEnter ( Collider  other ) {

		if ( other.tag == "Miner" && other.name == "MinerDrill" ) {
			Miner.Instance.drillStart += drillStart;
		}
	}

	void OnTriggerExit ( Collider  other ) {
			
		if ( other.tag == "Miner" && other.name =="MinerDrill" ) {
			Miner.Instance.drillStart -= drillStart;
		}
	}

	void OnDisable () {
		Miner.Instance.drillStart -= drillStart;
	}

	void drillStart (){
		troglodyte.canMove = true;
	}

}
