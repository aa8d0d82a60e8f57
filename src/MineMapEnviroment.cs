/*
 * Pooled decoration sprite whose preset reads extra data from position.z: a negative z mirrors the
 * sprite horizontally, and the absolute z sets its draw depth.
 */
using UnityEngine;

public class MineMapEnviroment : PoolableObject
{
	private Transform _cachedTransform;
	
	public UISprite sprite;
	
	public Transform cachedTransform
	{
		get
		{
			if (_cachedTransform==null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}
	
	
	public override void FreeResources ()
	{
		base.FreeResources ();
		sprite.enabled = false;
	}
	
	public void preset(string spriteName, Vector3 position, Transform parent) 
	{
		sprite.spriteName = spriteName;
		
		name = spriteName;
		
		
		bool flipX = position.z< 0;
		if(flipX)
		{
			position.z *= -1;
			cachedTransform.localScale = new Vector3(-10,10,1);
		}
		else
		{
			cachedTransform.localScale = new Vector3(10,10,1);
		}
		
		// For example z = -2.5 is flipped to 2.5, giving depth floor(3.5) = 3, and z is then
		// cleared so the sprite lies flat on its parent.
		sprite.depth = Mathf.FloorToInt(position.z + 1);
		position.z =0;
		
		
		_cachedTransform.parent = parent;
		_cachedTransform.localPosition = position;
		sprite.MakePixelPerfect();
		sprite.enabled = true;
	}
}
