/*
 * On start, shrinks a label's uniform scale so its drawn width fits maxWidth, but never below
 * minSize.
 */
using UnityEngine;

public class TextSizeChanger : MonoBehaviour 
{
    public UILabel labelToChange;
    public float minSize;
    public int maxWidth;
    public int maxHeight;

    public void Start()
    {
        Vector3 scale = labelToChange.cachedTransform.localScale;
        float f = labelToChange.relativeSize.x;
        Vector3 wantedScale = scale;
        // relativeSize.x times scale.x is the drawn width. For example, relativeSize 10 with
        // maxWidth 300 sets scale 30. A result below minSize logs an error and uses minSize.
        if (f * scale.x > this.maxWidth)
        {
            float x = Mathf.Floor((float)this.maxWidth / f);
            if ((float)x < this.minSize)
            {
                Debug.LogErrorFormat("Too long text" + "!"+"!"+"!"+"!"+" {0}"+"\n"+"{1}", new object[]
				{
					this.labelToChange.text,
					this.labelToChange.name
				});
                x = this.minSize;
            }
            wantedScale.x = x;
            wantedScale.y = x;
        }
        this.labelToChange.cachedTransform.localScale = wantedScale;
    }
}
