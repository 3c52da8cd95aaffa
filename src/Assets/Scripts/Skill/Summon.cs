/*
 * Summons a batch of units after start seconds and then every cooldown. A coroutine halts this
 * unit, spawns count units spaced delay seconds apart, restores the unit's earlier speed and plays
 * the sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Summon : UnitSkill {
	
	int coolDown;
	float coolDownTime;
	
	string unitName = "Zombie";
	int count, start;
	float delay;

	public override void Start() {
		base.Start();
		count = (int)(long)skillData["count"];
		unitName = (string)skillData["unit"];

		coolDown = (int)(long)skillData["cooldown"];
		start = (int)(long)skillData["start"];
		// Delay must be a boxed double and the other values boxed longs; any other boxed type
		// makes these unboxing casts throw.
		delay = (float)(double)skillData["delay"];

		coolDownTime = start;
	}
	
	public override void Update() {
		if (coolDownTime > 0) {
			coolDownTime -= Time.deltaTime;
		} else {
			StartCoroutine(SpawnUnits());
			coolDownTime = coolDown;
		}
	}

	IEnumerator SpawnUnits() {
		int oldSpeed = unit.GetSpeed ();
		unit.SetSpeed (0);

		for (int i = 0; i < count; i++) {
			SpawnUnit ();
			yield return new WaitForSeconds(delay);
		}

		unit.SetSpeed (oldSpeed);

		if(skillData.ContainsKey("sound")) {
			string soundPath = (string)skillData["sound"];
			gameManager.PlaySound(soundPath, transform.position);
		}
	}
	
	void SpawnUnit() {
		// A random offset from -3 to 3 on x and z scatters each spawn around the summoner.
		Vector3 offsetPos = new Vector3 (UnityEngine.Random.value * 6 - 3, 0, UnityEngine.Random.value * 6 - 3);

		GameObject en = Instantiate (GameManager.GetPrefabs(unitName), transform.position + offsetPos, Quaternion.identity) as GameObject;
		en.name = unitName;

		Enemy enemy = en.GetComponent<Enemy> ();
		// The host must be an Enemy; spawns inherit its path and current index.
		enemy.SetPath (((Enemy)unit).GetPath());
		enemy.SetPathIndex (((Enemy)unit).GetPathIndex());
		enemy.transform.parent = unit.gameManager.enemyGroup;
	}
}
