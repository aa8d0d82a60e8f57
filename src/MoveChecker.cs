/*
 * Makes one panel follow another at a reduced rate, a parallax effect. Awake copies the followed
 * transform's local position and clip range as the baseline, then shows the pooled tables. Each
 * frame, the followed panel's offset from that baseline is scaled by diffMult and applied to this
 * transform and to the clip x and y. When the mirrored y moves more than 1 unit, every pooled
 * table rechecks which items are displayed.
 */
using UnityEngine;

public class MoveChecker : MonoBehaviour {
	public Transform checkedTransform;
	public UIPanel checkedPanel;
	/// <summary>
	/// With 0.02, a 100-unit scroll of the followed panel moves this one by 2.
	/// </summary>
	public float diffMult = 0.02f;

	public Transform myTransform;
	public UIPanel myPanel;

	Vector3 basePos;
	Vector4 baseClip;

	float lastYpos;


	public UITableWithPooledContent[] pooledTable;
	// Use this for initialization
	void Awake () {
		basePos = checkedTransform.localPosition;

		basePos.z = myTransform.localPosition.z;
		myTransform.localPosition = basePos;
		baseClip = checkedPanel.clipRange;
		myPanel.clipRange = baseClip;
		lastYpos = basePos.y;

		for (int i=0;i<pooledTable.Length;i++){
				pooledTable[i].Show();
		}

	}
	// Update is called once per frame
	void Update () {

		Vector3 diffP = basePos - checkedTransform.localPosition;
		Vector3 newPos = basePos - diffP*diffMult;
		newPos.z =  basePos.z;
		myTransform.localPosition = newPos;


		Vector4 diffClip = baseClip - checkedPanel.clipRange;
		Vector4 newClip = baseClip;

		newClip.x -= diffClip.x*diffMult;
		newClip.y -= diffClip.y*diffMult;

		myPanel.clipRange = newClip;

		if (Mathf.Abs(newPos.y - lastYpos)>1){
			for (int i=0;i<pooledTable.Length;i++){
				pooledTable[i].checkDisplayed(false);
			}
			lastYpos = newPos.y;
		}
	



	
	
	}
}
