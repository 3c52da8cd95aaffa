/*
 * Gives nearby units a temporary stat bonus on a repeating cooldown. Start reads the radius,
 * duration, cooldown, bonus amounts and allowed unit names from skillData. Update counts down both
 * timers, and once the cooldown reaches zero it adds the bonuses to each eligible Unit inside the
 * sphere. It records those units in units and marks them through SetBuffUnit. When the buff timer
 * runs out, UnBuffUnits subtracts speed, armor, resist and damage again and clears both the marks
 * and the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Buff : UnitSkill
{
int aoe;
int speed;
int time;
int health;
int damage;
int armor;
int coolDown;
float buffTime;
float coolDownTime;
int resist;
ArrayList unitNames = new ArrayList();
ArrayList units = new ArrayList();

public override void Start()
{
	base.Start();
	// Values are unboxed as long first because a boxed long cannot be unboxed straight to int.
	// Optional stats that are absent stay 0 and add nothing.
	aoe = (int)(long)(skillData["aoe"]);
	time = (int)(long)(skillData["time"]);
	if (skillData.ContainsKey("speed"))
	{
		speed = (int)(long)(skillData["speed"]);
	}
	
	if (skillData.ContainsKey("health"))
	{
		health = (int)(long)(skillData["health"]);
	}
	
	if (skillData.ContainsKey("damage"))
	{
		damage = (int)(long)(skillData["damage"]);
	}
	
	if (skillData.ContainsKey("armor"))
	{
		armor = (int)(long)(skillData["armor"]);
	}
	
	if (skillData.ContainsKey("resist"))
	{
		resist = (int)(long)(skillData["resist"]);
	}
	
	coolDown = (int)(long)(skillData["cooldown"]);
	// Starting at the full cooldown delays the first pulse by coolDown seconds.
	coolDownTime = coolDown;
	List<object> us = skillData["units"] as List<object>;
	for (int i = 0; i < us.Count; i++)
	{
		unitNames.Add((string)us[i]);
	}
}

public override void Update()
{
	if (coolDownTime > 0)
	{
		coolDownTime -= Time.deltaTime;
	}
	
	if (buffTime > 0)
	{
		buffTime -= Time.deltaTime;
		if (buffTime <= 0)
		{
			UnBuffUnits();
		}
	}
	
	if (coolDownTime <= 0)
	{
		Collider[] colliders = Physics.OverlapSphere(transform.position, aoe);
		foreach (Collider collider in colliders)
		{
			Unit unit = (collider.gameObject.GetComponent(typeof(Unit)) as Unit);
			if (unit != null)
			{
				// An empty name list lets every Unit in range qualify.
				if (unitNames.Contains(unit.name) || unitNames.Count == 0)
				{
					// Units already marked by any Buff are skipped, so bonuses from several buffs
					// never stack on one unit.
					if (unit.GetBuffUnit() == null)
					{
						units.Add(unit);
						unit.SetSpeed(unit.GetSpeed() + speed);
						unit.SetArmor(unit.GetArmor() + armor);
						unit.SetResist(unit.GetResist() + resist);
						
						int min = unit.GetDamageMin() + damage;
						int max = unit.GetDamageMax() + damage;
						unit.SetDamage(min, max);
						
						// Health is topped up but capped at healthMax. For example, 80 of 100 plus
						// 30 gives 100.
						int unitHealth = unit.GetHealth() + health;
						if (unitHealth > unit.GetHealthMax())
						{
							unitHealth = unit.GetHealthMax();
						}
						unit.SetHealth(unitHealth);
						
						unit.SetBuffUnit(this);
						// Both timers restart for each unit that is newly buffed in this pass.
						buffTime = time;
						coolDownTime = coolDown;
					}
				}
			}
		}
	}
}

public void UnBuffUnits()
{
	foreach (Unit unit in units)
	{
		if (unit != null)
		{
			unit.SetSpeed(unit.GetSpeed() - speed);
			unit.SetArmor(unit.GetArmor() - armor);
			unit.SetResist(unit.GetResist() - resist);
			
			int min = unit.GetDamageMin() - damage;
			int max = unit.GetDamageMax() - damage;
			unit.SetDamage(min, max);
			
			unit.SetBuffUnit(null);
		}
	}
	// Clearing the list lets the next pulse start fresh, so a unit is never unbuffed twice.
	units.Clear();
}
}
