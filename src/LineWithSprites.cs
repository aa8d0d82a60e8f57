/*
 * Lays out a row of labels and sprites on x, where slot i holds label i followed by sprite i.
 * setByText hides every widget, then shows and measures each slot that has text or a sprite name,
 * adding the configured gaps. It then places the widgets relative to the point for the chosen
 * pivot: centred on it, ending at it for Right, or starting at it for Left.
 */
using System;
using UnityEngine;

public class LineWithSprites : MonoBehaviour {

	public UILabel[] label;
	public UISprite[] sprites;
	public float spaceBeforeLabel = 25;
	public float spaceBeforeSprite = 15;
	public float spriteScale = 0.5f;

	private void disableAll(){
		for(int i = 0; i < label.Length; i++){
			if(label[i] != null){
				label[i].enabled = false;
			}
		}
		for(int i = 0; i < sprites.Length; i++){
			if(sprites[i] != null){
				sprites[i].enabled = false;
			}
		}
	}

	public void setByText(string[] text, string[] spriteNames, Vector3 point = default(Vector3), UIWidget.Pivot pivot = UIWidget.Pivot.Center){
		disableAll();
		float[] singleSizesLab = new float[text.Length];
		float[] singleSizesSpr = new float[spriteNames.Length];
		float totalSize = 0;
		// first ends as the lowest index whose label was shown, and it decides which sprites need
		// a gap in front of them.
		int first = int.MaxValue;
		for(int i = 0; i < text.Length; i++){	
			if(text[i] != null){
				if(label.Length > i && label[i] != null){
					if(i < first){first = i;}
					label[i].text = text[i];
					label[i].enabled = true;
					// Width is x scale times relativeSize.x, rounded up, so 20 × 3.1 gives 62.
					singleSizesLab[i] = Mathf.Ceil(label[i].cachedTransform.localScale.x * label[i].relativeSize.x);
					totalSize += singleSizesLab[i];
					if(i > 0){
						totalSize+=spaceBeforeLabel;
					}
				}else{
					singleSizesLab[i] = 0;
					Debug.LogError("Not enought lables");
				}
			}
		}
		for(int i = 0; i < spriteNames.Length; i++){
			if(!String.IsNullOrEmpty(spriteNames[i])){
				if(sprites.Length > i && sprites[i] != null){
					// "-" keeps the sprite's current image and still shows and measures it.
					if(spriteNames[i] != "-"){
						FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprites[i], spriteNames[i], spriteScale);
					}
					sprites[i].enabled = true;
					singleSizesSpr[i] = sprites[i].cachedTransform.localScale.x;
					// A mirrored sprite has a negative x scale, so its absolute width is used.
					if(singleSizesSpr[i] < 0){singleSizesSpr[i] = -singleSizesSpr[i];}
					totalSize += singleSizesSpr[i];
					// A sprite gets spaceBeforeSprite only when a label at the same or a lower
					// index is shown.
					if(first <= i){
						totalSize+=spaceBeforeSprite;
					}
				}else{
					singleSizesSpr[i] = 0;
					Debug.LogError("Not enought sprites");
				}
			}
		}
		// first is reused as a flag that becomes 0 once any label has been placed. After that,
		// every sprite gets the gap.
		first = int.MaxValue;
		Vector3 pos = point;

		switch(pivot){
		case UIWidget.Pivot.Center:
			// Labels of 40 and 30 give a total of 95, so label 0 starts at -47.5 and label 1 at
			// -47.5 + 40 + 25 = 17.5.
			float startFrom = - totalSize * 0.5f;
			for(int i = 0; i < text.Length || i < spriteNames.Length; i++){
				if(text.Length > i && label.Length > i && text[i] != null && label[i] != null){
					first = 0;
					if(i > 0){
						startFrom+=spaceBeforeLabel;
					}
					label[i].pivot = UIWidget.Pivot.Left;
					pos = label[i].cachedTransform.localPosition;
					pos.x = point.x + startFrom;
					label[i].cachedTransform.localPosition = pos;
					startFrom += singleSizesLab[i];
				}
				if(sprites.Length > i && spriteNames.Length > i && sprites[i] != null && !String.IsNullOrEmpty(spriteNames[i])){
					if(first == 0){
						startFrom+=spaceBeforeSprite;
					}
					// A mirrored sprite is pivoted right so it still covers its slot.
					if(sprites[i].cachedTransform.localScale.x < 0){
						sprites[i].pivot = UIWidget.Pivot.Right;
					}else{
						sprites[i].pivot = UIWidget.Pivot.Left;
					}
					pos = sprites[i].cachedTransform.localPosition;
					pos.x = point.x + startFrom;
					sprites[i].cachedTransform.localPosition = pos;
					startFrom += singleSizesSpr[i];
				}
			}
			break;
		case UIWidget.Pivot.Right:
			float rightPos = 0;
			// Walks from the highest index down, so the last slot ends at the point. Within each
			// slot the sprite comes before the label, because placement runs right to left.
			for(int i = Math.Max(text.Length,spriteNames.Length); i >= 0; i--){
				if(sprites.Length > i && spriteNames.Length > i && sprites[i] != null && !String.IsNullOrEmpty(spriteNames[i])){
					sprites[i].pivot = UIWidget.Pivot.Right;
					pos = sprites[i].cachedTransform.localPosition;
					pos.x = point.x + rightPos;
					sprites[i].cachedTransform.localPosition = pos;
					rightPos -= singleSizesSpr[i];
					rightPos-=spaceBeforeSprite;
				}
				if(text.Length > i && label.Length > i && text[i] != null && label[i] != null){
					label[i].pivot = UIWidget.Pivot.Right;
					pos = label[i].cachedTransform.localPosition;
					pos.x = point.x + rightPos;
					label[i].cachedTransform.localPosition = pos;
					rightPos -= spaceBeforeLabel;
					rightPos -= singleSizesLab[i];
				}
			}
			break;
		case UIWidget.Pivot.Left:
			float leftAcc = 0;
			for(int i = 0; i < text.Length || i < spriteNames.Length; i++){
				if(text.Length > i && label.Length > i && text[i] != null && label[i] != null){
					first = 0;
					if(i > 0){
						leftAcc+=spaceBeforeLabel;
					}
					label[i].pivot = UIWidget.Pivot.Left;
					pos = label[i].cachedTransform.localPosition;
					pos.x = point.x + leftAcc;
					label[i].cachedTransform.localPosition = pos;
					leftAcc += singleSizesLab[i];
				}
				if(sprites.Length > i && spriteNames.Length > i && sprites[i] != null && !String.IsNullOrEmpty(spriteNames[i])){
					if(first == 0){
						leftAcc+=spaceBeforeSprite;
					}

					sprites[i].pivot = UIWidget.Pivot.Left;
					pos = sprites[i].cachedTransform.localPosition;
					pos.x = point.x + leftAcc;
					sprites[i].cachedTransform.localPosition = pos;
					leftAcc += singleSizesSpr[i];
				}
			}
			break;
		// With any other pivot, the shown widgets stay enabled at their previous positions.
		default: Debug.LogError("NOT IMPLEMENTET ALIGN: "+pivot);
			break;
		}
	}
}
