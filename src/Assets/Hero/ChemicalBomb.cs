/*
 * Every cooldown, unless the hero is in SPAWING status, slows each negative-team unit within
 * radius of the hero for time by slow, and plays the skill's particle system if the hero has a
 * matching child; no target is needed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChemicalBomb : HeroSkill {
	int time;
	int slow;
	int radius;
	int coolDown;
	public float attackTime = 0;


	public override void Start ()
	{
		base.Start();
	}

	public override void UpdateLevelData ()
	{
		var data = levelConfig[level -1] as Dictionary<string, object>;
		time = (int)((long)data["time"]);
		slow = (int)((long)data["slow"]);
		radius = (int)((long)data["radius"]);
		coolDown = (int)((long)data["cooldown"]);
		// A full cooldown passes before the first cast.
		attackTime = coolDown;
	}

	public override void Update ()
	{
		attackTime -= Time.deltaTime;
		if (attackTime <= 0) {
			if (hero.GetStatus() != Unit.SPAWING) {
				Attack ();
			}
			attackTime = coolDown;
		}
	}

	public void Attack() {
		var list = Physics.OverlapSphere (this.transform.position, radius);
		foreach (var c in list) {
			var u = c.gameObject.GetComponent<Unit>();
			if (u != null && u.GetTeam() < 0) {
				u.SetSlow(time, slow);
			}
		}

		if (particleSystem != null) {
			particleSystem.Play (true);
		}
	}
}
