using UnityEngine;

public class Ulti
{
	//projection of point on the line through a and b
	public static Vector3 GetProject(Vector3 point, Vector3 a, Vector3 b)
	{
		Vector3 ab = b - a;
		float length = Vector3.Dot(ab, ab);
		if (length == 0)
		{
			return a;
		}
		return a + ab * (Vector3.Dot(point - a, ab) / length);
	}

	//closest point of the segment ab
	public static Vector3 GetClosestPoint(Vector3 point, Vector3 a, Vector3 b)
	{
		Vector3 ab = b - a;
		float length = Vector3.Dot(ab, ab);
		if (length == 0)
		{
			return a;
		}
		return a + ab * Mathf.Clamp01(Vector3.Dot(point - a, ab) / length);
	}

	//closest point of the polyline
	public static Vector3 GetClosestPoint(Vector3 point, Vector3[] points)
	{
		Vector3 closest = points[0];
		float min = Vector3.Distance(point, closest);
		for (int i = 0; i < points.Length - 1; i++)
		{
			Vector3 p = GetClosestPoint(point, points[i], points[i + 1]);
			float d = Vector3.Distance(point, p);
			if (d < min)
			{
				min = d;
				closest = p;
			}
		}
		return closest;
	}
}
