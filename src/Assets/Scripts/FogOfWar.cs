/*
 * A point is visible when any live revealer covers it within its radius, with height ignored.
 */
using UnityEngine;

public class FogOfWar : MonoBehaviour
{
	public bool UpdateFog = true;

	public bool IsVisible(Vector3 point)
	{
		foreach (FogOfWarRevealer revealer in FogOfWarRevealer.revealers)
		{
			if (revealer != null && revealer.Reveals(point))
			{
				return true;
			}
		}
		return false;
	}
}
