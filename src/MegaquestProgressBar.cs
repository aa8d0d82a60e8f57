////////////////////////////////////////////
/// /////////// - MegaquestProgressBar - /////
//////////////////////////////////////////
using UnityEngine;
using System.Collections.Generic;

public class MegaquestProgressBar : MonoBehaviour {
	/// <summary>
	/// Guards init so that both Awake and setProgress can call it safely.
	/// </summary>
	bool inicialized=false;

	List <UISprite> progress = new List<UISprite>(10);
	/// <summary>
	/// Index of the icon being animated by Update, or -1 when no icon is.
	/// </summary>
	int toUpdate;
	/// <summary>
	/// Full scale of the template icon. Update grows icons back to this size.
	/// </summary>
	Vector3 spriteSize;

	string completeSprite = "menu-quests-icon-completed";
	string uncompleteSprite = "menu-quests-icon";


	void init(){
			if (inicialized) return;
			
			// The first child is the template. Nine clones are placed 86 units apart to its right,
			// so clone 3 sits at +258 x with depth 5.
			Transform first = transform.GetChild(0);
			progress.Add(first.GetComponent<UISprite>());
			for (int i=1; i<10;i++){
				Transform ico = Instantiate(first) as Transform;
				ico.parent = first.parent;
				ico.localScale = first.localScale;
				ico.localRotation = first.localRotation;
				ico.localPosition =  first.localPosition + new Vector3(86*i,0,0);
				UISprite us = ico.GetComponent<UISprite>();
				us.depth = i+2;
				progress.Add(us);
			}
			toUpdate = -1;
			spriteSize = first.localScale;
			inicialized = true;
	
		}
	void Awake () {
		init();
	}

	public Vector3 updateProgres( int added){
		// added is a 1-based count, so added 3 animates index 2. It returns that icon's world
		// position. If added is past the last icon, the last icon's position is returned and
		// Update ignores the index.
		toUpdate = added-1;
		if (progress.Count>toUpdate)
		return progress[toUpdate].cachedTransform.position;
		else return progress[progress.Count-1].cachedTransform.position;
	
	}

	/// <summary>
	/// An index out of range gives Vector3.zero.
	/// </summary>
	public Vector3 getPosition(int id){
		if (id<0 || id>=progress.Count)
			return Vector3.zero;
		
		
			return progress[id].cachedTransform.position;
	
	}

	/// <summary>
	/// With complete 3 and max 5: icons 0 to 2 show completed, icons 3 to 4 show uncompleted, and
	/// icons 5 to 9 are disabled. Any running animation is cancelled.
	/// </summary>
	public void setProgress(int complete, int max ){
			init();
		    int i;
			for (i=0;i<complete && i<progress.Count;i++){
			NGUIManager.Instance.LoadUISpriteProportionally(progress[i],completeSprite,1);
			progress[i].enabled = i<max;
			}
			for (int j= complete;j<progress.Count;j++){
			NGUIManager.Instance.LoadUISpriteProportionally(progress[j],uncompleteSprite,1);
			progress[j].enabled = j<max;
		}
		toUpdate= -1;




	}

	void Update () {
		if (inicialized && toUpdate >=0 && toUpdate<progress.Count )
		{
			// 300 scale units per second, about 5 per frame at 60 fps.
			float deltaAdd = Time.deltaTime*300;

			// First phase: squash the icon vertically. Once the next step would bring y near 1, it
			// switches to the completed sprite, so later frames take the growing branch.
			if (progress[toUpdate].spriteName ==uncompleteSprite)
			{
				if (deltaAdd+1 > progress[toUpdate].cachedTransform.localScale.y){
						deltaAdd =spriteSize.y -1;
					NGUIManager.Instance.LoadUISpriteProportionally(progress[toUpdate],completeSprite,1);
				}

				Vector3 newScale = progress[toUpdate].cachedTransform.localScale;
				newScale.y -= deltaAdd;
				progress[toUpdate].cachedTransform.localScale = newScale;
			}
			else{
				Vector3 newScale = progress[toUpdate].cachedTransform.localScale;
				newScale.y += deltaAdd;// math y
				// Second phase ends by snapping to spriteSize and going idle.
				if (newScale.y>=spriteSize.y){
					progress[toUpdate].cachedTransform.localScale = spriteSize;
					toUpdate = -1;
					return;
				
				}
				progress[toUpdate].cachedTransform.localScale = newScale;
			
			}

		
			
		
		
		}
	}
}
