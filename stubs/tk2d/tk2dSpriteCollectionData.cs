// Stand-in for tk2d's tk2dSpriteCollectionData and tk2dSpriteDefinition, with the game's containSprite: a list of
// named sprite definitions and the textures/materials they sit on.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	// [0] centre and [1] size of the sprite before trimming.
	public Vector3[] untrimmedBoundsData = new Vector3[] { Vector3.zero, Vector3.one };
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Texture[] textures = new Texture[0];
	public Material[] materials = new Material[0];

	// Index of the named definition, -1 when there is none.
	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
		return -1;
	}

	public bool containSprite(string name) { return GetSpriteIdByName(name) >= 0; }
}
