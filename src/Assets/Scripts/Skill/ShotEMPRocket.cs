/*
 * Every cooldown seconds, launches one EMPRocket at each Tower collider within range. Each rocket
 * gets the tower's position at launch, plus chance and time for its lock effect. Between volleys
 * Update returns early.
 */
using UnityEngine;

public class ShotEMPRocket : UnitSkill {
	
	int time;
	int coolDown;
	int chance;
	int range;
	float coolDownTime;
	
	public override void Start() {
		base.Start();
		range = (int)(long)skillData["range"];
		chance = (int)(long)skillData["chance"];
		time = (int)(long)skillData["time"];
		
		coolDown = (int)(long)skillData["cooldown"];
		coolDownTime = coolDown;
	}
	
	void Update() {
		if (coolDownTime > 0) {
			coolDownTime -= Time.deltaTime;
			return;
		}
		
		Collider[] targets = Physics.OverlapSphere (transform.position, range);
		
		foreach(Collider target in targets) {
			Tower tower = target.gameObject.GetComponent<Tower>();
			
			if(tower != null)
				ShotTarget(tower);
		}

		coolDownTime = coolDown;
	}
	public void ShotTarget(Tower target) {			
		GameObject nyanCat = Instantiate (GameManager.GetPrefabs ("EMPRocket"), transform.position, Quaternion.identity) as GameObject;
		EMPRocket empRocket = nyanCat.GetComponent<EMPRocket>();
		empRocket.target = target.transform.position;
		// Rocket speed is fixed at 50 regardless of config.
		empRocket.speed = 50;

		empRocket.chance = chance;
		empRocket.time = time;
	}
}
