/*
 * Every cooldown, unless the hero is in SPAWING status, starts hero attacks on up to count
 * negative-team units found within the hero's range.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiShot : HeroSkill {
	int coolDown;
	int count;
	public float attackTime = 0;
	
	public override void Start ()
	{
		base.Start();
	}
	
	public override void UpdateLevelData ()
	{
		var data = levelConfig[level -1] as Dictionary<string, object>;
		count = (int)((long)data["count"]);
		coolDown = (int)((long)data["cooldown"]);
		attackTime = coolDown;
	}

	public override void Update ()
	{
		attackTime -= Time.deltaTime;
		if (attackTime <= 0 && hero.GetStatus() != Unit.SPAWING) {
			var list = Physics.OverlapSphere (this.transform.position, hero.GetRange ());
			int attacked = 0;
			Unit u = null, target = null;
			foreach (var c in list) {
				u = c.gameObject.GetComponent<Unit> ();
				if (u != null && u.GetTeam() < 0) {
					target = u;
					StartCoroutine (hero.Attack (u));
					attacked ++;
					if (attacked == count) {
						break;
					}
				}
			}
			// Unused shots go to the last unit found: count 3 with one enemy gives three attacks
			// on it; with none, nothing fires.
			if (target != null && attacked < count) {
				for (int i = attacked; i < count; i ++) {
					StartCoroutine (hero.Attack (target));
				}
			}
			attackTime = coolDown;
		}
	}
}
