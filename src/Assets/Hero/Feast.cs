/*
 * Holds the per-level rate value from the skill's config and exposes it through GetRate; it does
 * nothing per frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Feast : HeroSkill {
	int rate;

	public override void Start ()
	{
		base.Start();
	}
	
	public override void UpdateLevelData ()
	{
		var data = levelConfig[level -1] as Dictionary<string, object>;
		rate = (int)((long)data["rate"]);
	}

	public int GetRate() {
		return rate;
	}
}
