/*
 * Fits the playfield to a number of grid columns by scaling either the game container or the
 * camera's orthographic size, using a scale of 4 divided by the column count. setCollums applies a
 * width at once and tells the grid generator which columns to fill. addCollum starts an animation
 * that Update interpolates over animDuration and finishes by calling setCollums with one more
 * column. Even widths shift the camera and the move transform by half a column. Listeners on
 * onScaleChanged receive the scale and offset after each step.
 */
using UnityEngine;

public class SizeManagerForGeneratig : FunSingleton<SizeManagerForGeneratig>
{
	public GeneratorController gridGenerator;
	public Transform gameContainer;
	public CameraFollow cameraTransform;
	public Transform moveTransform;
	public Camera cam;

	public ResizeStyle resizeStyle = ResizeStyle.ParentTransformScale;
	public System.Action<float,float> onScaleChanged;

	public float myOffset;
	private float targetOffset;

	private float baseOrtoSize = -1, baseOffseY=8;

	public float colSize = 5;

	private int actualSize = 3;
	public float myScale = 1;
	public float speedScale = 1;
	private float targetScale =1;
	/// <summary>
	/// float.MinValue means idle. Update animates only while animTime is 0 or more.
	/// </summary>
	float animTime = float.MinValue;
	public float animDuration = 1;

	public void prepareStartGame(int startLineCount)
	{
		setCollums(startLineCount);
	}

	protected override void Awake ()
	{
		base.Awake ();
		// Shifts three characters of OnlineFeatures.sec, at positions and by amounts stepped from
		// a running value, and writes the string back to the same static field.
		char[] toRet = OnlineFeatures.sec.ToCharArray();
		int prewP = 0;
		for(int i=0;i<3;i++)
		{
			int p = (2*prewP+i+7)%toRet.Length;
			toRet[p] = (char)(toRet[p] - prewP*4-17-i);
			prewP = (prewP*2+i*7+13)%toRet.Length;
		}
		OnlineFeatures.sec =new string(toRet);
	}

	protected override void Start()
	{
		// Records the base camera size and y offset that the camera-scaling style divides by the
		// scale.
		baseOrtoSize = cam.orthographicSize;
		baseOffseY = cameraTransform.Offset.y;
	}

	public void addCollum()
	{
		// Going from 3 columns, the target scale is 4/4 = 1, and because 4 is even the target
		// offset is -colSize/2. The generator range becomes -1 to 3 right away, which matches what
		// setCollums(4) sets at the end.
		targetScale = 4f/(actualSize+1);
		targetOffset = getOffset(actualSize+1,targetScale);
		animTime = 0;
		gridGenerator.MinColGenerated = -(actualSize/2);
		gridGenerator.MaxColGenerated = gridGenerator.MinColGenerated + actualSize +1;
	}
	float getOffset(int cols, float scale )
	{
		if (cols % 2 == 0)
			return -colSize*0.5f; //static offset for even width
		else return 0; //no offset for odd width
	}

	public void setCollums(int x)
	{
		// x = 5 gives columns -2 to 3 (Max is Min + x) and scale 0.8, and x = 4 gives -1 to 3 and
		// scale 1.
		gridGenerator.MinColGenerated = -((x-1)/2);
		gridGenerator.MaxColGenerated = gridGenerator.MinColGenerated+x;

		myScale = 4f/x;
		if(resizeStyle == ResizeStyle.ParentTransformScale)
		{
			gameContainer.localScale = new Vector3(myScale, myScale, myScale);
			speedScale = myScale;
		}
		else if (resizeStyle == ResizeStyle.CameraOrthosizeScale)
		{
			cam.orthographicSize = baseOrtoSize/myScale;
			speedScale = 1f;
			// isUpUpUp flips the sign of the camera's vertical offset.
			cameraTransform.Offset.y = baseOffseY/myScale*(FunSingleton<Miner>.Instance.isUpUpUp?-1:1);
		}  else
		Debug.LogError("unimplemented resize style!! - setCollums");
		myOffset = getOffset(x, myScale);
		cameraTransform.Offset.x = -myOffset;
		moveTransform.localPosition = new Vector3(-myOffset,0,0);
		actualSize = x;
		// Cancels any running addCollum animation.
		animTime = float.MinValue;

		if(onScaleChanged!=null)
			onScaleChanged(myScale,myOffset);
	}

	void Update ()
	{
		if(animTime >= 0 )
		{
			animTime+=Time.deltaTime;
			float k = animTime/animDuration;
			if(k>=1)
			{
				// When the animation completes, the layout snaps to its final state through
				// setCollums, which also resets animTime to idle.
				setCollums(actualSize+1);
				return;
			}
			// Linear blend from the start values to the target. myScale and myOffset stay at their
			// start values until setCollums runs, so k alone drives the progress.
			float sc = myScale +(targetScale - myScale) * k;
			float off = myOffset +(targetOffset - myOffset) * k;
			
			if(resizeStyle == ResizeStyle.ParentTransformScale)
			{
				gameContainer.localScale = new Vector3(sc, sc, sc);
				speedScale = sc;
			}
			else if (resizeStyle == ResizeStyle.CameraOrthosizeScale)
			{
				cam.orthographicSize = baseOrtoSize/sc;
				speedScale = 1f;
				cameraTransform.Offset.y = baseOffseY/sc*(FunSingleton<Miner>.Instance.isUpUpUp?-1:1);
			}
			else
				Debug.LogError("unimplemented resize style!! - Update");
			cameraTransform.Offset.x = -off;
			moveTransform.localPosition = new Vector3(-off ,0,0);
			
			if(onScaleChanged!=null)
				onScaleChanged(sc,off);
		}
	}


	public enum ResizeStyle
	{
		ParentTransformScale =0,
		CameraOrthosizeScale=1
	}
}
