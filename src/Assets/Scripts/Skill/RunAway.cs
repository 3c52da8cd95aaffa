/*
 * When the unit is flagged as attacked and the cooldown is over, its speed rises by speed for time
 * seconds and then drops by the same amount, and an optional sound plays.
 */
using UnityEngine;

public class RunAway : UnitSkill {

	int speed, time;
	int coolDown;
	float runTime;
	float coolDownTime;

	public override void Start() {
		base.Start();
		time = (int)(long)skillData["time"];
		speed = (int)(long)skillData["speed"];

		coolDown = (int)(long)skillData["cooldown"];
		coolDownTime = coolDown;
	}
	
	public override void Update() {
		if(coolDownTime > 0)
		{
			coolDownTime -= Time.deltaTime;
		}
		
		if(runTime > 0) {
			runTime -= Time.deltaTime;
			
			if(runTime <= 0) {
				unit.SetSpeed(unit.GetSpeed() - speed);
			}
		}
		
		if(unit.isAttacked) {
			if(coolDownTime <= 0) {
				runTime = time;
				unit.SetSpeed(unit.GetSpeed() + speed);
				coolDownTime = coolDown;

				if(skillData.ContainsKey("sound")) {
					string soundPath = (string)skillData["sound"];
					gameManager.PlaySound(soundPath, transform.position);
				}
			}

			// The flag is cleared every frame, so hits taken during cooldown don't queue a later
			// dash.
			unit.isAttacked = false;
		}
	}
}
