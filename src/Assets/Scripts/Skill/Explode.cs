/*
 * Deals a fixed area blast. Start reads damage and radius from skillData. Active, when called,
 * damages every Unit with a team above zero inside that radius and then plays the optional sound.
 */
using UnityEngine;

public class Explode : UnitSkill {

	int damage;
	int aoe;
	
	public override void Start() {
		base.Start();

		damage = (int)(long)skillData["damage"];
		aoe = (int)(long)skillData["aoe"];
	}

	public override void Update() {
	}

	public void Active() {
		Collider[] targets = Physics.OverlapSphere (transform.position, aoe);
		
		foreach(Collider target in targets) {
			Unit unit = target.gameObject.GetComponent<Unit>();
			
			if(unit != null && unit.GetTeam() > 0)
				unit.OnAttacked(damage);
		}

		if(skillData.ContainsKey("sound")) {
			string path = (string)skillData["sound"];
			gameManager.PlaySound(path, transform.position);
		}
	}
}
