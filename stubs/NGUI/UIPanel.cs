// Stand-in for NGUI 2.x UIPanel: keeps the alpha and the clip range (centre x, y and size z, w) of its widgets.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public enum Clipping { None, SoftClip = 3 }

	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	public Clipping clipping = Clipping.None;
	public Vector2 clipSoftness = new Vector2(40f, 40f);

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }
}
