// Stand-in for NGUI 2.x UITexture: a widget showing a whole texture; keeps the texture, nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;

	public override void MakePixelPerfect()
	{
		if (mainTexture != null) cachedTransform.localScale = new Vector3(mainTexture.width, mainTexture.height, 1f);
		base.MakePixelPerfect();
	}
}
