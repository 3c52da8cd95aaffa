/*
 * Keeps a roster of nearby units on teams below zero and marks each with this skill as its healer.
 * Every frame it drops destroyed or out-of-range members, then enrolls unmarked units inside aoe,
 * skipping its own unit.
 */
using System;
using System.Collections;
using UnityEngine;

public class HealBuff : UnitSkill {
	public int hp;
	public int aoe;
	public int time = 1;

	ArrayList healUnits = new ArrayList();
	
	public override void Start() {
		base.Start();
		hp = (int)(long)skillData["hp"];
		aoe = (int)(long)skillData["aoe"];
	}
	
	public override void Update() {
		int i = 0;
		while (i < healUnits.Count) {
			Unit unit = healUnits [i] as Unit;
			// Destroyed Unity objects compare equal to null, so removed members are pruned here
			// without being touched.
			if (unit == null) {
				healUnits.RemoveAt(i);
			} else {
				float distance = Vector3.Distance (transform.position, unit.transform.position);
				if (distance > aoe) {
					unit.SetHealUnit(null);
					healUnits.RemoveAt(i);
					continue;
				}
				
				i ++;
			}
		}

		Collider[] cols = Physics.OverlapSphere(transform.position, aoe);
		
		foreach(Collider col in cols) {
			Unit unit = col.gameObject.GetComponent<Unit>();
			
			if(unit != null && unit != this.unit && unit.GetTeam() < 0 && !healUnits.Contains(unit) && unit.GetHealUnit() == null) {
				unit.SetHealUnit(this);
				healUnits.Add(unit);
			}
		}
	}
}
