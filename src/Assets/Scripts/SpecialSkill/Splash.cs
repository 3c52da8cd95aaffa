/*
 * Loads a per-level damage pair, chance and aoe from the barrack's "special" config. On level 1 it
 * passes itself to every non-null unit through SetSplash. Start must first cache the barrack and
 * its units, and Update does nothing.
 */
using System.Collections.Generic;

public class Splash : SpecialSkill {
	protected Barrack barrack;
	protected AllyUnit[] units;
	public int damageMin;	
	public int damageMax;
	public int chance;	
	public int aoe;	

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
		// "damage" is a two-element list holding the minimum then the maximum.
		var _damages = _skill ["damage"] as List<object>;	
		this.damageMin = (int)(long)_damages [0];
		this.damageMax = (int)(long)_damages [1];
		this.chance = (int)(long)_skill ["chance"];
		this.aoe = (int)(long)_skill ["aoe"];
		
		// Only the first level hands the object to the units. Later levels just overwrite its
		// fields.
		if (level == 1) {
			// apply special for all units
			foreach (AllyUnit unit in units) {
				if (unit != null) {
					
					unit.SetSplash (this);					
				}
			}
		}
	}
}
