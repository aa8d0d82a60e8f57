/*
 * Switches the widget, taken from this object when unassigned, to the duplicate GUI material and
 * stops later material changes.
 */
using UnityEngine;

public class MaterialChanger : MonoBehaviour {

	public UIWidget widget;

	void Awake () {
		if (this.widget == null)
			this.widget = this.GetComponent<UIWidget>();
		this.widget.changeMaterial(FunSingleton<NGUIManager>.Instance.guiDuplicateMaterial);
		this.widget.forceDontChangeMaterial=true;
	}
}
