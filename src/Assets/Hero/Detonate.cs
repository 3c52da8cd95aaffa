/*
 * Lays a mine near the hero each cooldown while fewer than max are live; each Mine takes this
 * skill's aoe, damage and fuse time and decrements count when it explodes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Detonate : HeroSkill {
	public int coolDown;
	public int max;
	public int time;
	public int aoe;
	public int damage;
	public int count;

	public float attackTime = 0;

	public override void Start ()
	{
		base.Start();
	}

	public override void UpdateLevelData ()
	{
		var data = levelConfig[level -1] as Dictionary<string, object>;
		coolDown = (int)((long)data["cooldown"]);
		max = (int)((long)data["max"]);
		time = (int)((long)data["time"]);
		aoe = (int)((long)data["aoe"]);
		damage = (int)((long)data["damage"]);
		attackTime = coolDown;
	}

	public override void Update ()
	{
		// The timer holds at zero while capped, so a mine appears on the first frame a slot frees.
		if (attackTime > 0) {
			attackTime -= Time.deltaTime;
		}
		if (hero.GetStatus() != Unit.SPAWING && attackTime <= 0 && count < max) {
			this.CreateMine();
			count ++;
			attackTime = coolDown;
		}
	}

	void CreateMine() {
		// Integer Range excludes the max, so offsets are -2 to 1 on x and z.
		var point = this.transform.position + new Vector3(UnityEngine.Random.Range(-2,2), 0, UnityEngine.Random.Range(-2,2));
		var go = Instantiate (GameManager.GetPrefabs("Mine"), 
		                               point, 
		                               Quaternion.identity) as GameObject;
		go.name = "Mine";
		var mine = go.GetComponent<Mine> ();
		mine.SetAoe (this.aoe);
		mine.SetDamage (this.damage);
		mine.SetTime (this.time);
		mine.SetDetonate(this);
	}
}
