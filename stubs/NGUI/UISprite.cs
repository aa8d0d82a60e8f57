// Stand-in for NGUI 2.x UISprite (simple, sliced and tiled): keeps atlas, sprite name and fill; nothing is drawn.
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled }

	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] Type mType = Type.Simple;
	[SerializeField] float mFillAmount = 1f;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	public Type type { get { return mType; } set { mType = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

	public UIAtlas.Sprite GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }

	// A simple sprite takes the pixel size of its atlas rectangle.
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite s = GetAtlasSprite();
		if (s != null && mType != Type.Sliced && mType != Type.Tiled && mAtlas.coordinates == UIAtlas.Coordinates.Pixels)
		{
			float z = cachedTransform.localScale.z;
			cachedTransform.localScale = new Vector3(Mathf.Round(s.outer.width * mAtlas.pixelSize), Mathf.Round(s.outer.height * mAtlas.pixelSize), z);
		}
		base.MakePixelPerfect();
	}
}
