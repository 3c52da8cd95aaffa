/*
 * A tower skill that, each reload, rolls a percent chance to snipe the game manager's last
 * non-boss enemy. On success it spawns a shot effect 10 units above the tower that flies toward
 * the target at SPEED each frame. The Kill coroutine then waits distance/SPEED seconds, kills the
 * target, reports a headshot and destroys the effect. UpdateLevel loads chance and reload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Sniper : SpecialSkill {
	const float SPEED = 100;
	private Tower tower;
	
	public int chance;
	public float attackTime;
	protected int reload;
	
	private GameManager gameManager;
	
	private Enemy target;
	
	public override void Start ()
	{				
		tower = this.GetComponent<Tower> ();
		gameManager = tower.GetGameManager ();
		
	}
	
	protected override void UpdateLevel ()
	{		
		var towerConfig = tower.GetConfig ();
		var _special = towerConfig ["special"] as Dictionary<string,object>;
		
		// retrive special skill
		var _skills = _special [skillName] as List<object>;			
		if (level > _skills.Count || level <= 0)
			return;
		
		// current dictionary skill data dictionary.
		skillConfig = _skills [level - 1] as Dictionary<string,object>;
				
		
		chance = (int)(long)skillConfig["chance"];		
		reload = (int)(long)skillConfig["reload"];
		attackTime = reload;
	}

	private GameObject particle;
	public override void Update ()
	{
		if (level == 0)
			return;
		
		if (attackTime > 0)
			attackTime -= Time.deltaTime;
		
		if (attackTime <= 0)
		{	
			// The integer range is 0 to 99, so chance is a percentage: with 25, rolls 0 to 24
			// succeed.
			int r = Random.Range(0,100);
			if(r < chance)
			{
				KillAnEnemy();
			}
			attackTime = reload;
		}		
		// The effect turns toward the target every frame while the target is set, and otherwise
		// keeps flying straight.
		if (particle != null) {
			if(target != null)
			{
				particle.transform.LookAt(target.transform.position);	
			}			
			particle.transform.position += particle.transform.forward * SPEED * Time.deltaTime;
		}
	}
	
	private void KillAnEnemy()
	{		
		Enemy enemy = gameManager.GetLastEnemyNotBoss();
		
		if(enemy!=null)
		{
			// set target
			target = enemy;
			
		 	particle = Instantiate (GameManager.GetParticlePrefabs (skillName)) as GameObject;
			particle.transform.parent = tower.transform;
			particle.transform.localPosition = new Vector3 (0, 10, 0);
			particle.transform.LookAt(target.transform.position);
			
			// The delay uses the distance at firing time. At 50 units it is 50/100 = 0.5 s, and
			// the kill happens after it regardless of where the effect is.
			float delay = Vector3.Distance (this.transform.position, enemy.transform.position) / SPEED;			
			StartCoroutine (Kill (delay));
			
				
			if(skillConfig.ContainsKey("sound")){
				gameManager.PlaySound((string) skillConfig ["sound"], transform.position);			
			}
		}
	}
	
	
	
	IEnumerator Kill(float delay)
	{		
		yield return new WaitForSeconds(delay);		
		// If the target was cleared in the meantime, no kill or headshot is counted, but the
		// effect is still destroyed.
		if(target != null)
		{
			target.Killed ();	
			gameManager.OnSniperHeadShot();
			target = null;
		}
		Destroy(particle);
	}
}
