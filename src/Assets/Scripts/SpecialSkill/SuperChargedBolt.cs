/*
 * Writes the level's "target" and "percent" config values into the tower's targetCount and
 * multiTargetDamage. It does no per-frame work.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuperChargedBolt : SpecialSkill {	
	private Tower tower;	

	public override void Start ()
	{				
		tower = this.GetComponent<Tower> ();
	}
	
	protected override void UpdateLevel ()
	{		
		var towerConfig = tower.GetConfig ();
		// A tower config without "special" keeps the tower's current values.
		if (towerConfig.ContainsKey ("special")) {	
			var _special = towerConfig ["special"] as Dictionary<string,object>;
			
			// retrive special skill
			var _skills = _special [skillName] as List<object>;			
			if (level > _skills.Count || level <= 0)
				return;
			
			// current dictionary skill data dictionary.
			var _skill = _skills [level - 1] as Dictionary<string,object>;
			
			
			// get target
			tower.targetCount = (int)(long)_skill ["target"];		
			tower.multiTargetDamage = (int)(long)_skill ["percent"];
		}
	}
	
	public override void Update ()
	{		
	}
	
	
}
