/*
 * Same pattern as Fortify but for rate of fire: allies within range get rof multiplied by 1 +
 * rof/100 once a second, and divided by the same factor when they pass range + 1 or on UnBuff.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Frenzy : HeroSkill
{
	int rof;
	int range;
	public float buffTime = 0;
	private int coolDown = 1;
	
	ArrayList units = new ArrayList ();
	
	public override void Start ()
	{
		base.Start ();
	}
	
	public override void UpdateLevelData ()
	{
		UnBuff();
		var data = levelConfig [level - 1] as Dictionary<string, object>;
		rof = (int)((long)data ["rof"]);
		range = (int)((long)data ["range"]);
		// Zero rather than the cooldown, so the new level applies on the next frame.
		buffTime = 0;
	}
	
	public override void Update ()
	{
		buffTime -= Time.deltaTime;
		if (buffTime <= 0 && hero.GetStatus() != Unit.SPAWING) {
			for (int i = 0; i < units.Count;) {
				
				var u = units [i] as Unit;
				if (u == null) {
					units.RemoveAt (i);
					continue;
				}
				
				float d = Vector3.Distance (this.transform.position, u.transform.position);
				if (d > range + 1) { 
					// With rof 50 the factor is 1.5: a rate of 2 becomes 3 on entry and returns to
					// 2 on exit.
					u.SetRof (u.GetRof () / (1 + rof / 100f));
					units.RemoveAt (i);
				} else {
					i++;
				}
			}
			var list = Physics.OverlapSphere (this.transform.position, range);
			foreach (var c in list) {
				var u = c.gameObject.GetComponent<Unit> ();
				if (u != null && u != this.hero && u.GetTeam() > 0 && !units.Contains (u)) {
					u.SetRof (u.GetRof () * (1 + rof / 100f));
					units.Add (u);
				}
			}
			buffTime = coolDown;
		}
	}
	
	public void UnBuff ()
	{
		foreach (Unit unit in this.units) {
			if (unit == null) {
				continue;
			}
			unit.SetRof (unit.GetRof () / (1 + rof / 100f));
		}
		this.units.Clear ();
	}
}
