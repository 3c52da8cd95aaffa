/*
 * Periodically stops a damaged unit to heal it: at each cooldown, if health is below max, speed
 * drops to 0 for time seconds, hp is added about once per second, and the speed cached at Start is
 * restored.
 */
using UnityEngine;

public class Heal : UnitSkill {
	
	int hp, time;
	int coolDown;
	float healTime, duration;
	float coolDownTime;
	int unitSpeed;
	
	public override void Start() {
		base.Start();
		
		hp = (int)(long)skillData["hp"];
		time = (int)(long)skillData["time"];
		coolDown = (int)(long)skillData["cooldown"];
		coolDownTime = coolDown;
		// Speed is captured only once, so the value restored after every heal is the speed the
		// unit had at Start.
		unitSpeed = unit.GetSpeed();
	}
	
	public override void Update() {
		if(coolDownTime > 0)
		{
			coolDownTime -= Time.deltaTime;
		}
		
		if(duration > 0) {
			duration -= Time.deltaTime;
			
			if(duration < 0) {
				unit.SetSpeed(unitSpeed);
			}
			else if(healTime > 0) {
				healTime -= Time.deltaTime;
			}
			else {
				HealSelf();
				
				healTime = 1;
			}
		}
		
		if(coolDownTime <= 0) {
			if(unit.GetHealth() < unit.GetHealthMax()) {
				unit.SetSpeed(0);
				duration = time;
			}
			coolDownTime = coolDown;
		}
	}
	
	void HealSelf() {
		int hp = unit.GetHealth ();
		int hpMax = unit.GetHealthMax ();
		
		// The total is clamped to max, so 95 + 10 with max 100 gives 100.
		hp += this.hp;
		
		if (hp  > hpMax)
			hp = hpMax;
		
		unit.SetHealth (hp);
	}
}
