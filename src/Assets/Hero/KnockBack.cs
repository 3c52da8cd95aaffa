/*
 * Every cooldown, if the hero has a target and is not in SPAWING status, pushes it back distance
 * units along its path toward index 0, with a random offset, then clears the hero's target.
 */
using UnityEngine;
using System.Collections.Generic;

public class KnockBack : HeroSkill
{
	int coolDown;
	int distance;

	public float attackTime = 0;
	
	public override void Start ()
	{
		base.Start ();
	}
	
	public override void UpdateLevelData ()
	{
		var data = levelConfig [level - 1] as Dictionary<string, object>;
		distance = (int)((long)data ["distance"]);
		coolDown = (int)((long)data ["cooldown"]);
		attackTime = coolDown;
	}
	
	public override void Update ()
	{
		attackTime -= Time.deltaTime;
		if (attackTime <= 0) {
			if (hero.GetTarget () != null && hero.GetStatus () != Unit.SPAWING) {
				this.Attack ((Enemy)hero.GetTarget ());
			}
			attackTime = coolDown;
		}
	}
	
	public void Attack (Enemy enemy)
	{
		var offset = new Vector3 (UnityEngine.Random.Range (-enemy.GetPath ().radian / 3, enemy.GetPath ().radian / 3),
		                          0,
		                          UnityEngine.Random.Range (-enemy.GetPath ().radian / 3, enemy.GetPath ().radian / 3));
		int index = enemy.GetPathIndex ();
		int ii = index;
		float dd = 0;
		Vector3 current = enemy.transform.position;
		for (ii = index; ii >= 0; ii --) {
			var o = enemy.GetPath ().points [ii];
			var dt = Vector3.Distance (current, o);
			// Example: distance 5, enemy 2 from points[index], next segment 10 long: dd becomes 2,
			// then the spot lands 3 along that segment with ii at index - 1; running out of points
			// leaves it at points[0] with index 0.
			if (dd + dt > distance) {
				current = current + (o - current).normalized * (distance - dd);
				break;
			} else {
				dd += dt;
				current = o;
			}
		}
		enemy.SetKnockBack (current + offset, ii < 0 ? 0 : ii);
		hero.SetTarget (null);
	}
}
