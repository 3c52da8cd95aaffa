/*
 * A Tower whose Start sets its name to "FlakCanon" before base initialization.
 */
using UnityEngine;

public class FlakCanon : Tower
{
	public FlakCanon()
	{

	}
	public override void Start()
	{

		name = "FlakCanon";
		base.Start();
	}
}
