// Stand-in for NGUI 2.x UIWidget (the game's locally changed build): keeps colour, depth and pivot; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth;
	public bool forceDontChangeMaterial;
	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	public GameObject cachedGameObject { get { return gameObject; } }
	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
	public virtual Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }

	// Size of the widget in units of its local scale (a plain widget covers one unit).
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	// The changed NGUI swaps the widget's material unless told not to; nothing is drawn, so there is none to swap.
	public void changeMaterial(Material m) { }

	public virtual void MakePixelPerfect()
	{
		Vector3 p = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}

	// Offset of the pivot as a fraction of the size: x 0..1 left to right, y 0..1 bottom to top.
	public Vector2 pivotOffset
	{
		get
		{
			int i = (int)mPivot;
			return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
		}
	}
}
