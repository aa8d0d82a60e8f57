/*
 * Turns the object by negative degreesPerSecond about z, scaled by frame time. Setting color sets
 * it on every sprite, and reading it uses the first sprite, or col when there are none.
 */
using UnityEngine;

public class RotateBG : MonoBehaviour
{
	public Color col = Color.white;
	public UISprite[] sprites;
	public float degreesPerSecond = 30f;

	public Color color
	{
		get
		{
			return (sprites != null && sprites.Length > 0) ? sprites[0].color : col;
		}
		set
		{
			if (sprites == null)
			{
				return;
			}
			foreach (UISprite sprite in sprites)
			{
				sprite.color = value;
			}
		}
	}

	private void Update()
	{
		transform.Rotate(0f, 0f, -degreesPerSecond * Time.deltaTime);
	}
}
