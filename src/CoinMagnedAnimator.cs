/*
 * Animates two rings that shrink from maxSize toward baseSize at sps units per second and fade as
 * they go. When the front ring passes baseSize, the rings swap roles, so one always leads and one
 * trails. With the defaults, one pass takes (4 - 0.5) / 0.5 = 7 seconds.
 */
using UnityEngine;

public class CoinMagnedAnimator : MonoBehaviour
{
	public tk2dSprite[] sprite;
	public float baseSize = 0.5f;
	public float maxSize = 4f;
	float diff = 3.5f;
	public float seeLimit = 1.75f;
	public float sps = 0.5f;
	public Color baseColor = Color.white;
	
	void OnEnable()
	{
		sprite[1].GetComponent<MeshRenderer>().enabled = false;
		sprite[0].setScaleSafety = new Vector3(maxSize, maxSize, 1);
		sprite[0].color = baseColor = Color.white;
		diff =  maxSize - baseSize;
	}
	
	// Update is called once per frame
	void Update ()
	{ 
		float scale = sprite[0].scale.x - Time.deltaTime * sps;
		if (scale < baseSize)
		{
			var t = sprite[0];
			sprite[0] = sprite[1];
			sprite[1] = t;
			scale = sprite[0].scale.x - Time.deltaTime * sps;
			t.GetComponent<MeshRenderer>().enabled = false;
			t.scale = new Vector3(maxSize, maxSize, 1);
		}
		sprite[0].scale = new Vector3(scale, scale, 1);
		Color cc = baseColor;
		// Alpha follows scale in a straight line: 1 at maxSize and 0.05 at baseSize.
		cc.a = 0.05f + 0.95f * ((scale - baseSize) / diff);
		sprite[0].color = cc;
		// The back ring starts shrinking only once the front ring is below seeLimit, which is 4.5
		// s into a default pass. Until then it is held at maxSize.
		if (scale < seeLimit)
		{
			scale = sprite[1].scale.x - Time.deltaTime * sps;
			cc.a = 0.05f + 0.95f *((scale - baseSize) / diff);
			sprite[1].scale = new Vector3(scale, scale, 1);
			sprite[1].color = cc;
			sprite[1].GetComponent<MeshRenderer>().enabled = true;
		}
		else
		{
			sprite[1].scale = new Vector3(maxSize, maxSize, 1);
		}
	}
}
