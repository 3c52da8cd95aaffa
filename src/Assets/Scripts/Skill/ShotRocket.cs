/*
 * Fires a damage rocket at a random ally each cooldown. If the latest rocket's target is destroyed
 * mid-flight, the rocket gets a new random ally. Each rocket is told its target's team so its
 * blast hurts only that team.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShotRocket : UnitSkill {
	
	int damageMin, damageMax;
	int aoe;
	
	int coolDown;
	float coolDownTime;
	
	Rocket rocket;
	
	public override void Start() {
		base.Start();
		List<object> damageList = skillData ["damage"] as List<object>;
		damageMin = (int)(long)damageList [0];
		// The damage list holds min and max, and both can be rolled, because Random.Range on ints
		// excludes the upper bound and the +1 below makes up for it.
		damageMax = (int)(long)damageList [1];
		aoe = (int)(long)skillData["aoe"];

		coolDown = (int)(long)skillData["cooldown"];
		coolDownTime = coolDown;
	}
	
	public override void Update() {
		if (coolDownTime > 0) {
			coolDownTime -= Time.deltaTime;
		} else {
			Unit target = gameManager.GetRandomAlly();
			if(target != null)
				ShotTarget(target);
			
			coolDownTime = coolDown;
		}

		if (rocket != null) {
			if(rocket.target == null) {
				rocket.target = gameManager.GetRandomAlly();
				if(rocket.target != null) {
					rocket.targetPos = rocket.target.transform.position;
					// After one successful retarget the rocket is forgotten; until then,
					// retargeting is retried every frame.
					rocket = null;
				}
			}
		}
	}
	public void ShotTarget(Unit target) {			
		GameObject nyanCat = Instantiate (GameManager.GetPrefabs ("Rocket"), transform.position, Quaternion.identity) as GameObject;
		rocket = nyanCat.GetComponent<Rocket>();
		rocket.target = target;
		rocket.targetPos = target.transform.position;
		rocket.speed = 50;
		rocket.aoe = aoe;
		rocket.targetTeam = target.GetTeam();
		rocket.gameManager = gameManager;
		rocket.damage = UnityEngine.Random.Range(damageMin, damageMax + 1);
		
		if(skillData.ContainsKey("sound")) {
			string path = (string)skillData["sound"];
			gameManager.PlaySound(path, transform.position);
		}
	}
}
