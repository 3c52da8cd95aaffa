/*
 * A barrack skill that, every reload seconds, heals each damaged unit by a random amount capped at
 * its maximum HP. Each healed unit gets a repair effect that is removed after 2 seconds, and the
 * total healing is reported to the game manager. Start caches the barrack, game manager and units.
 * UpdateLevel loads the "health" pair and reload and restarts the countdown.
 */
using UnityEngine;
using System.Collections.Generic;

public class Repair : SpecialSkill {
	protected Barrack barrack;
	protected int hpMin;
	protected int hpMax;
	protected int reload;
	protected float attackTime;
	protected AllyUnit[] units;
	
	private GameManager gameManager;
	
	public override void Start ()
	{
		barrack = this.GetComponent <Barrack> ();
		gameManager = barrack.GetGameManager();
		units = barrack.GetUnits ();
	}

	public override void Update ()
	{
		if (level == 0)
			return;
		
		if (attackTime > 0)
			attackTime -= Time.deltaTime;
		if (attackTime <= 0) {
			RepairUnits ();
			attackTime = reload;
		}
	}
	protected void RepairUnits ()
	{
		// heal adds up the HP actually restored, not the rolled amount. For example, a unit at 90
		// of 100 that rolls 25 is set to 100 and adds 10.
		int heal = 0;
		foreach (Unit unit in units) {
			if (unit != null) {
				int currHP = unit.GetHealth ();
				int maxHP = unit.GetHealthMax ();
				// Units at full health get no roll and no effect.
				if (currHP < maxHP) {
					int plusHP = Random.Range (hpMin, hpMax + 1);
					currHP += plusHP;
					if (currHP > maxHP) {
						currHP = maxHP;
					}
					heal += currHP - unit.GetHealth ();
					unit.SetHealth (currHP);
					
					GameObject obj = Instantiate (GameManager.GetParticlePrefabs ("Repair")) as GameObject;
					obj.transform.position = unit.transform.position;
					Destroy (obj, 2);
				}
			}			
		}
		// Healing is reported only if some HP was restored.
		if (heal > 0) {
			barrack.GetGameManager ().OnUseRepair (heal);
		}
				
		// The sound plays on every cycle, even when no unit was healed.
		if(skillConfig.ContainsKey("sound")){
			gameManager.PlaySound((string) skillConfig ["sound"], transform.position);			
		}
	}

	protected override void UpdateLevel ()
	{
		var barrackConfig = barrack.GetConfig ();
		var _special = barrackConfig ["special"] as Dictionary<string,object>;
		var _skills = _special [skillName] as List<object>;
		
		if (level > _skills.Count || level <= 0)
			return;
		
		this.skillConfig = _skills [level - 1] as Dictionary<string,object>;
		
		// "health" is a two-element list holding the minimum then the maximum heal.
		var _healths = skillConfig ["health"] as List<object>;		
		
		hpMin = (int)(long)_healths [0];
		hpMax = (int)(long)_healths [1];		
		
		reload = (int)(long)skillConfig["reload"];
		attackTime = reload;
	}

}
