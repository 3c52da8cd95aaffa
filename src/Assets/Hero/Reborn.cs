/*
 * Holds the per-level chance value; Hero.SetDie treats it as a percent chance to set respawnTime
 * to 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class Reborn : HeroSkill {
	int chance;

	public override void Start ()
	{
		base.Start();
	}

	public override void UpdateLevelData ()
	{
		var data = levelConfig[level -1] as Dictionary<string, object>;
		chance = (int)((long)data["chance"]);
	}

	public int GetChance() {
		return chance;
	}
}
