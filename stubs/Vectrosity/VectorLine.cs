// Stand-in for Vectrosity's VectorLine, LineType and Joins as the mine map uses them: the line keeps its points
// (MakeSpline fills them along a Catmull-Rom spline) and an object to hang it on; drawing is inert.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous }
	public enum Joins { Weld = 1 }

	public class VectorLine
	{
		public static int vectorLayer = 31;
		public static int vectorLayer3D;

		public Vector3[] points3;
		public GameObject vectorObject;

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType, Joins joins)
		{
			points3 = points;
			vectorObject = new GameObject(name);
			vectorObject.layer = vectorLayer;
		}

		public void SetTextureScale(float scale) { }

		// Fills points 0..segments along a spline through splinePoints.
		public void MakeSpline(Vector3[] splinePoints, int segments, bool loop)
		{
			int n = splinePoints.Length;
			if (n < 2 || segments < 1) return;
			int spans = loop ? n : n - 1;
			for (int i = 0; i <= segments && i < points3.Length; i++)
			{
				float t = (float)i / segments * spans;
				int s = Mathf.Min(Mathf.FloorToInt(t), spans - 1);
				float u = t - s;
				Vector3 p0 = At(splinePoints, s - 1, loop), p1 = At(splinePoints, s, loop);
				Vector3 p2 = At(splinePoints, s + 1, loop), p3 = At(splinePoints, s + 2, loop);
				points3[i] = 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u * u + (3f * p1 - p0 - 3f * p2 + p3) * u * u * u);
			}
		}

		static Vector3 At(Vector3[] p, int i, bool loop)
		{
			if (loop) return p[((i % p.Length) + p.Length) % p.Length];
			return p[Mathf.Clamp(i, 0, p.Length - 1)];
		}

		public void Draw3D() { }
	}
}
