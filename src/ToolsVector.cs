using UnityEngine;

public static class ToolsVector {

	//lerp except that it will not clamp between val1 and val2
	public static float NonClamperLerp(float val1, float val2, float lerpValue){
		return (val2-val1) * lerpValue + val1;
	}
	public static Vector3 NonClamperLerp(Vector3 val1, Vector3 val2, float lerpValue){
		return new Vector3( NonClamperLerp(val1.x, val2.x, lerpValue),
											NonClamperLerp(val1.y, val2.y, lerpValue),
											NonClamperLerp(val1.z, val2.z, lerpValue));
	}

	public static Vector3 AddVector3AndVector2(Vector3 vector3, Vector2 vector2){
		return new Vector3(vector3.x+vector2.x, vector3.y+vector2.y, 0);
	}
	public static Vector3 SubstractVector3AndVector2(Vector3 vector3, Vector2 vector2){
		return AddVector3AndVector2(vector3, -vector2);
	}

	public static Vector3 RoundVectorAtZero(Vector3 vector){
		float x = vector.x!=0?vector.x:0.0001f;
		float y = vector.y!=0?vector.y:0.0001f;
		float z = vector.z!=0?vector.z:0.0001f;
		return new Vector3(x,y,z);
	}

	/// <summary>
	/// returns center point of two points
	/// </summary>
	public static Vector2 GetCenter(Vector2 vct1, Vector2 vct2){
		return new Vector3(
			(vct1.x+vct2.x)/2,
			(vct1.y+vct2.y)/2);
	}

	/// <summary>
	/// returns center point of two points along X axis
	/// </summary>
	public static float GetCenterX(Vector2 vct1, Vector2 vct2){
		return (vct1.x+vct2.x)/2;
	}

	/// <summary>
	/// returns center point of two points along Y axis
	/// </summary>
	public static float GetCenterY(Vector2 vct1, Vector2 vct2){
		return (vct1.y+vct2.y)/2;
	}

	/// <summary>
	/// returns size between two points
	/// </summary>
	public static Vector2 SizeBetween(Vector2 vct1, Vector2 vct2){
		return new Vector3(GetXDistance(vct1, vct2), GetYDistance(vct1, vct2));
	}

	/// <summary>
	/// returns size between two points along X axis
	/// </summary>
	public static float GetXDistance(Vector2 vct1, Vector2 vct2){
		return Mathf.Abs(vct1.x-vct2.x);
	}

	/// <summary>
	/// returns size between two points along Y axis
	/// </summary>
	public static float GetYDistance(Vector2 vct1, Vector2 vct2){
		return Mathf.Abs(vct1.y-vct2.y);
	}

	public static Vector3 ConvertFromLocalToLocal(Transform sourceSpace, Transform destinationSpace, Vector3 RelativeToSourceSpace){
		Vector3 v1 = sourceSpace.TransformPoint(RelativeToSourceSpace);//World Space
		Vector3 v2 = destinationSpace.transform.InverseTransformPoint(v1);//Destination Space
		//in tests example returned same result
		Vector3 x = destinationSpace.transform.TransformPoint(v2);
		x.Equals(v1);
		return v2;
	}

	public static Vector3 MultiplyVectors(Vector3 vct1, Vector3 vct2){
		return MultiplyVector(vct1, vct2.x, vct2.y, vct2.z);
	}
	
	public static Vector3 MultiplyVector(Vector3 vct1, float x, float y, float z){
		return new Vector3( vct1.x*x,
		                   vct1.y*y,
		                   vct1.z*z
		                   );
	}

	/// <summary>
	/// Returns the signed angle in degrees between v1 and v2.
	/// n describes the axis of rotation from v1 to v2.
	/// </summary>
	public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n){
		return Mathf.Atan2(
			Vector3.Dot(n, Vector3.Cross(v1, v2)),
			Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
	}

	public static float GetRadianAngleBetweenPoints(Vector3 pt1, Vector3 pt2){
		return Mathf.Atan2(
			pt2.y-pt1.y,
			pt2.x-pt1.x);
	}

	public static float GetDegreeAngleBetweenPoints(Vector3 pt1, Vector3 pt2){
		return GetRadianAngleBetweenPoints(pt1, pt2) * Mathf.Rad2Deg;
	}

	public static Vector3 GetRelativePoint(Vector3 src, float distance, float angle){
		return new Vector3(
			src.x+Mathf.Cos(angle)*distance, 
			src.y+Mathf.Sin(angle)*distance, 
			src.z);
	}

}
