/*
 * Adds the level's configured armor to every non-null unit of the barrack whenever a valid level
 * is set. Start must first cache the barrack and its units.
 */
using System.Collections.Generic;

public class Shield : SpecialSkill {	
	protected Barrack barrack;
	protected AllyUnit[] units;
	public int armor;

	public override void Start ()
	{
		barrack = this.GetComponent <Barrack> ();
		units = barrack.GetUnits ();
	}


	public override void Update ()
	{
	}
	

	protected override void UpdateLevel ()
	{
		var barrackConfig = barrack.GetConfig ();
		var _special = barrackConfig ["special"] as Dictionary<string,object>;
		var _skills = _special [skillName] as List<object>;
		if (level > _skills.Count || level <= 0)
			return;
		
		var _skill = _skills [level - 1] as Dictionary<string,object>;								
		this.armor = (int)(long)_skill ["armor"];
		
		// Armor is added on top of each unit's current value every time this runs. Level 1 giving
		// 2 followed by level 2 giving 3 adds 5 in all.
		foreach (AllyUnit unit in units) {
			if (unit != null) {
				unit.SetArmor(unit.GetArmor() + armor);
			}
		}
	}

	
}
