/*
 * Clicking this object opens the slot machine when the tutorial allows it, or otherwise shows a
 * one-button locked notice.
 */
using UnityEngine;

public class SlotMachineIco : MonoBehaviour {
	void Awake () {
		UIEventListener.Get(this.gameObject).onClick += delegate(GameObject go) {
			if (TutorialProgressManager.Instance.isSlotmachineAllowed){
				spinnMachine.Instance.Show();
			}else{
				DialogGui.Instance.showTextAndOneButtons(Language.Get ("tutorial_locked"),false, Language.Get("tutorial_locked_content"),Language.Get ("OK"),false);
			}
		};
	}
}
