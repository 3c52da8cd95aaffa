/*
 * Periodically shields listed allies. At each cooldown, enemies on the enemy layer within aoe
 * whose object name is in the units list and that have no protector are marked as protected by
 * this, and after time seconds all of them are released together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Protect : UnitSkill {
	
	int aoe;
	int time, coolDown;
	float protectTime;
	float coolDownTime;
	
	ArrayList unitNames = new ArrayList();
	ArrayList units = new ArrayList();
	
	public override void Start() {
		base.Start();

		aoe = (int)(long)skillData["aoe"];
		time = (int)(long)skillData["time"];
		coolDown = (int)(long)skillData["cooldown"];
		// Integer division makes the first check come early; cooldown 25 gives 2 seconds.
		coolDownTime = coolDown / 10;

		List<object> unitList = skillData ["units"] as List<object>;
		
		for (int i = 0; i < unitList.Count; i++) {
			unitNames.Add ((string)unitList [i]);
		}
	}
	
	public override void Update() {
		if (coolDownTime > 0) {
			coolDownTime -= Time.deltaTime;
		}
		
		if (protectTime > 0) {
			protectTime -= Time.deltaTime;
			if(protectTime <= 0) {
				UnProtectUnits();
			}
		}
		
		if (coolDownTime <= 0) {
			Collider[] targets = Physics.OverlapSphere (transform.position, aoe, gameManager.enemyLayer.value);
			
			foreach(Collider target in targets) {
				Enemy unit = target.gameObject.GetComponent<Enemy>();
				if(unit != null && unitNames.Contains(unit.name) && unit.GetProtectUnit() == null) {
					unit.SetProtectUnit(this);
					units.Add(unit);
					// Each new recruit restarts the shared timer, so earlier recruits stay
					// protected until the latest addition expires.
					protectTime = time;
				}
			}
			coolDownTime = coolDown;
		}
	}
	
	public void UnProtectUnits() {
		foreach (Unit unit in units) {
			if(unit != null)
				unit.SetProtectUnit(null);
		}

		units.Clear();
	}
}
