/*
 * Loads a per-level entry from the barrack's "special" config into time, range, reload and slow,
 * and on level 1 passes itself to every non-null unit of the barrack. Start must run first,
 * because it caches the barrack and its units. Update does nothing.
 */
using System.Collections.Generic;

public class Entanglement : SpecialSkill {
	protected Barrack barrack;
	protected AllyUnit[] units;
	public int time;
	public int range;
	public int reload;
	public int slow;
	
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
		// Levels are 1-based: with three entries, level 3 reads index 2. Level 0 or a level past
		// the list returns early and keeps the old values.
		if (level > _skills.Count || level <= 0)
			return;
		var _skill = _skills [level - 1] as Dictionary<string,object>;
		// Config numbers come boxed as long, so they are unboxed as long before being narrowed to
		// int.
		reload = (int)(long)_skill ["reload"];
		range = (int)(long)_skill ["range"];
		time = (int)(long)_skill ["time"];
		slow = (int)(long)_skill ["slow"];
		
		// Units are handed this object only on the first level. Higher levels just overwrite its
		// fields.
		if (level == 1) {
			// apply special for all units
			foreach (AllyUnit unit in units) {
				if (unit != null) {					
					unit.SetEntanglement (this);				
				}
			}
		}
	}
}
