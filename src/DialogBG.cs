/*
 * Keeps one shared backdrop whose z follows the smallest offset z among open dialogs. showForZ
 * records each dialog's offset z in a list sorted in descending order, so the last entry is always
 * the smallest. hide drops that last entry and then either moves the backdrop to the new last
 * entry or fades it out.
 */
using System.Collections.Generic;
using UnityEngine;


public class DialogBG : MonoBehaviour
{
	private static DialogBG _instance;
	public UIPanel myPanel;
	public List<float> zSizes;
	
	public static DialogBG instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = GameObject.FindObjectOfType( typeof( DialogBG ) ) as DialogBG;
				if( _instance == null )
					Debug.LogError( "no DialogBG instance found in scene" );
			}
			return _instance;
		}
	}
	
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	
	void Awake()
	{
		_instance = this;
		// Starts inactive so the first showForZ triggers the fade-in.
		gameObject.SetActive( false );
	}
	
	
	private Transform _cachedTransform;
	
	private Transform cachedTransform
	{
		get
		{
			if( !_cachedTransform )
				_cachedTransform = GetComponent<Transform>();
			return _cachedTransform;
		}
	}
	

	public void showForZ( float myZ )
	{
		// The BG must be the furthest from the user, so we add a bit to the given z-size.
		myZ += 5.0f;

		if( zSizes == null )
			zSizes = new List<float>();
		
		if( zSizes.Count < 1 )
		{
			// Alpha starts at zero so the first dialog's fade begins from transparent.
			myPanel.alpha = 0;
			gameObject.SetActive( true );
			TweenAlpha.Begin( gameObject, 0.2f, 1f, 0f ); // Fade in.
		}
		
		// Only set the z if it is smaller than any previous.
		if( zSizes.Count < 1 || zSizes[zSizes.Count-1] > myZ )
		{
			// If the last entry is 15, a new 10 moves the backdrop to 10, while 20 leaves it at
			// 15.
			Vector3 pos = cachedTransform.localPosition;
			pos.z = myZ;
			cachedTransform.localPosition = pos;
		}
		
		zSizes.Add( myZ );
		
		zSizes.Sort( delegate( float a, float b )
		{
			return b.CompareTo( a ); // Descending.
		});
	}
	
	
	public void hide()
	{
		// Each call must follow a showForZ, because an empty list makes RemoveAt throw.
		zSizes.RemoveAt( zSizes.Count-1 );
		
		// If we have any dialogs active, their z-size sets our z; otherwise, we fade out.
		if( zSizes.Count > 0 )
		{
			Vector3 pos = cachedTransform.localPosition;
			pos.z = zSizes[ zSizes.Count-1 ];
			cachedTransform.localPosition = pos;
		}
		else
		{
			// Deactivation waits for the fade-out to finish.
			TweenAlpha.Begin( gameObject, 0.2f, 0, 0f ).onFinished += delegate( UITweener tw )
			{
				gameObject.SetActive( false );
			};
		}
	}
	
}
