/*
 * Fires a flame every cooldown seconds and kills each AllyUnit caught by a sphere cast of radius
 * aoe ahead of the unit; the first shot waits one full cooldown.
 */
using UnityEngine;

public class FlameThrow : UnitSkill {
	
	int aoe;
	
	int coolDown;
	float coolDownTime;
	
	public override void Start() {
		base.Start();

		aoe = (int)(long)skillData["aoe"];
		
		coolDown = (int)(long)skillData["cooldown"];
		coolDownTime = coolDown;
	}
	
	void Update() {
		if (coolDownTime > 0) {
			coolDownTime -= Time.deltaTime;
		} else {
			Fire();
			coolDownTime = coolDown;
		}
	}
	
	void Fire() {
		if(skillData.ContainsKey("sound")) {
			string path = (string)skillData["sound"];
			gameManager.PlaySound(path, transform.position);
		}
		
		// The cast starts half of ten times the unit size ahead, so size 2 puts it 10 units
		// forward, and it sweeps aoe further.
		Vector3 center = transform.position + transform.forward * unit.GetSize() * 10 / 2;
		RaycastHit[] targets = Physics.SphereCastAll (center, aoe, transform.forward, aoe);

		if (targets.Length > 0) {
			foreach(RaycastHit hit in targets) {
				AllyUnit target = hit.transform.GetComponent<AllyUnit>();
				
				if(target != null) {
					target.SetDie();
				}
			}
		}
	}
}
