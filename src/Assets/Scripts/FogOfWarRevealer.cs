/*
 * Revealers share a static list that they join on enable and leave only on destroy, so disabled
 * ones stay listed and Reveals rejects them; distance ignores height.
 */
using UnityEngine;
using System.Collections.Generic;

public class FogOfWarRevealer : MonoBehaviour
{
	public static List<FogOfWarRevealer> revealers = new List<FogOfWarRevealer>();

	public float radius = Building.RANGE_FOG;

	void OnEnable()
	{
		if (!revealers.Contains(this))
		{
			revealers.Add(this);
		}
	}

	void OnDestroy()
	{
		revealers.Remove(this);
	}

	public bool Reveals(Vector3 point)
	{
		if (!enabled || !gameObject.activeInHierarchy)
		{
			return false;
		}
		Vector3 delta = transform.position - point;
		delta.y = 0;
		return delta.magnitude <= radius;
	}
}
