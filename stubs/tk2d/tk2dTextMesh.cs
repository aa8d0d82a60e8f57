// Stand-in for tk2d's tk2dTextMesh: keeps text, colour, scale and anchor; Commit applies nothing (nothing is drawn).
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string mText = "";
	[SerializeField] Color mColor = Color.white;
	[SerializeField] Vector3 mScale = Vector3.one;
	[SerializeField] TextAnchor mAnchor = TextAnchor.LowerLeft;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public Color color { get { return mColor; } set { mColor = value; } }
	public Vector3 scale { get { return mScale; } set { mScale = value; } }
	public TextAnchor anchor { get { return mAnchor; } set { mAnchor = value; } }

	public void Commit() { }
}
