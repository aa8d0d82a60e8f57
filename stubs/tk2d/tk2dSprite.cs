// Stand-ins for tk2d's tk2dBaseSprite and tk2dSprite (with the game's setScaleSafety): a sprite of a collection,
// kept by id, colour and scale; nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] tk2dSpriteCollectionData mCollection;
	[SerializeField] int mSpriteId;
	[SerializeField] Color mColor = Color.white;
	[SerializeField] Vector3 mScale = Vector3.one;

	public tk2dSpriteCollectionData collection { get { return mCollection; } set { mCollection = value; } }
	public int spriteId { get { return mSpriteId; } set { mSpriteId = value; } }
	public Color color { get { return mColor; } set { mColor = value; } }
	public Vector3 scale { get { return mScale; } set { mScale = value; } }

	// Sets the scale only when it changes, so an unchanged sprite is not rebuilt.
	public Vector3 setScaleSafety { set { if (mScale != value) scale = value; } }

	public int GetSpriteIdByName(string name) { return mCollection != null ? mCollection.GetSpriteIdByName(name) : -1; }
}

public class tk2dSprite : tk2dBaseSprite { }
