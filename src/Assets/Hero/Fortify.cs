/*
 * Once a second, unless the hero is in SPAWING status, adds armor and damage to allied units (team
 * above 0, not the hero) within range, tracking them in units so each gets it once; units past
 * range + 1 lose it and destroyed ones are dropped.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Fortify : HeroSkill
{
		int armor;
		int damage;
		int range;
		public float buffTime = 0;
		private int coolDown = 1;

		ArrayList units = new ArrayList ();

		public override void Start ()
		{
				base.Start ();
		}

		public override void UpdateLevelData ()
		{
				// Reverting before reading new values subtracts exactly the old amounts that were
				// added.
				UnBuff ();
				var data = levelConfig [level - 1] as Dictionary<string, object>;
				armor = (int)((long)data ["armor"]);
				damage = (int)((long)data ["damage"]);
				range = (int)((long)data ["range"]);
				buffTime = coolDown;
		}

		public override void Update ()
		{
				buffTime -= Time.deltaTime;
				if (buffTime <= 0 && hero.GetStatus() != Unit.SPAWING) {
					
						for (int i = 0; i < units.Count;) {

								var u = units [i] as Unit;
								// Destroyed Unity objects compare equal to null, so they are
								// dropped without reverting.
								if (u == null) {
										units.RemoveAt (i);
										continue;
								}

								float d = Vector3.Distance (this.transform.position, u.transform.position);
								// A unit between range and range + 1 keeps its buff: at range 5
								// one at 5.5 stays buffed, one at 6.2 loses it.
								if (d > range + 1) { 
										u.SetArmor (u.GetArmor () - armor);
										u.SetDamage (u.GetDamageMin () - damage, u.GetDamageMax () - damage);
										units.RemoveAt (i);
								} else {
										i++;
								}
						}


						var list = Physics.OverlapSphere (this.transform.position, range);
						foreach (var c in list) {
								var u = c.gameObject.GetComponent<Unit> ();
								if (u != null && u != this.hero && u.GetTeam() > 0 && !units.Contains (u)) {
										u.SetArmor (u.GetArmor () + armor);
										u.SetDamage (u.GetDamageMin () + damage, u.GetDamageMax () + damage);
										units.Add (u);
								}
						}
						buffTime = coolDown;
				}
		}

		public void UnBuff ()
		{
				foreach (Unit unit in this.units) {
						if (unit == null) {
								continue;
						}
						unit.SetArmor (unit.GetArmor () - armor);
						unit.SetDamage (unit.GetDamageMin () - damage, unit.GetDamageMax () - damage);
				}
				this.units.Clear ();
		}
}
