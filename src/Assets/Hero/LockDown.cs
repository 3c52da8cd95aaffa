/*
 * Every cooldown, if the hero has a target and is not in SPAWING status, stuns it for time and
 * weakens it by armor for the same time; the timer restarts even when nothing is hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class LockDown : HeroSkill {
	int time;
	int armor;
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
		armor = (int)((long)data["armor"]);
		coolDown = (int)((long)data["cooldown"]);
		attackTime = coolDown;
	}

	public override void Update ()
	{
		attackTime -= Time.deltaTime;
		if (attackTime <= 0) {
			if (hero.GetStatus() != Unit.SPAWING && hero.GetTarget() != null) {
				this.Attack((Enemy)hero.GetTarget());
			}
			attackTime = coolDown;
		}
	}
	
	public void Attack(Enemy enemy) {
			enemy.SetStun(this.time);
			enemy.SetWeaken(this.time, this.armor);
	}
}
