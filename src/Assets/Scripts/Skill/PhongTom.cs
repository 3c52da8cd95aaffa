/*
 * Every cooldown seconds, sphere-casts forward with the unit size as radius up to range and kills
 * the first AllyUnit hit. The sound plays only on a kill, and the cooldown restarts whether or not
 * anything is hit.
 */
using UnityEngine;

public class PhongTom : UnitSkill {
	
	int coolDown;
	float coolDownTime;
	
	int range;
	
	public override void Start() {
		base.Start();
		
		range = (int)(long)skillData["range"];
		
		coolDown = (int)(long)skillData["cooldown"];
		coolDownTime = coolDown;
	}
	
	void Update() {
		if (coolDownTime > 0) {
			coolDownTime -= Time.deltaTime;
		} else {
			RaycastHit hit;
			if (Physics.SphereCast (transform.position, unit.GetSize(), transform.forward, out hit, range)) {
				AllyUnit target = hit.transform.GetComponent<AllyUnit>();

				if(target != null) {
					target.SetDie();
					
					if(skillData.ContainsKey("sound")) {
						string path = (string)skillData["sound"];
						gameManager.PlaySound(path, transform.position);
					}
				}
			}
			coolDownTime = coolDown;
		}
	}
}
