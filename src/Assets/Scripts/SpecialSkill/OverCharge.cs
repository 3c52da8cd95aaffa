/*
 * A tower skill that, each time its reload countdown runs out, hits every non-flying, shown enemy
 * within tower range with its own random damage roll. It then plays its particle effect and
 * optional sound. Start parents the effect one unit above the tower, and UpdateLevel loads the
 * damage pair and reload and restarts the countdown. Level 0 stops Update before any countdown
 * work.
 */
using UnityEngine;
using System.Collections.Generic;

public class OverCharge : SpecialSkill {	
	private Tower tower;
	
	public int damageMin;
	public int damageMax;	
	
	float attackTime;
	protected int reload;
	
	private GameManager gameManager;
	
	public override void Start ()
	{				
		tower = this.GetComponent<Tower> ();
		gameManager = tower.GetGameManager();
	
		GameObject obj = Instantiate (GameManager.GetParticlePrefabs (skillName)) as GameObject;		
		obj.transform.parent = tower.transform;
		obj.transform.localPosition = Vector3.zero + new Vector3 (0, 1, 0);
		this.particleSystem = obj.GetComponent<ParticleSystem> ();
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
		
		// get damage
		var _damages = skillConfig ["damage"] as List<object>;	
		// "damage" is a two-element list holding the minimum then the maximum.
		damageMin = (int)(long)_damages [0];
		damageMax = (int)(long)_damages [1];
		
		reload = (int)(long)skillConfig["reload"];
		attackTime = reload;
	}
	
	public override void Update ()
	{				
		if (level == 0)
			return;
		
		if (attackTime > 0)
			attackTime -= Time.deltaTime;
		
		// The pulse fires on schedule even with no enemies in range. The effect and sound still
		// play.
		if (attackTime <= 0) {
			AttackAllEnemies();
			attackTime = reload;
		}
	}
	public void AttackAllEnemies()
	{
		Collider[] colliders = Physics.OverlapSphere(transform.position, tower.GetRange (), tower.GetGameManager ().enemyLayer.value);		
		foreach(Collider nearCollider in colliders)
		{
			
			Enemy nearUnit =  nearCollider.gameObject.GetComponent<Enemy>();
			if(nearUnit!=null && !  nearUnit.IsFly()  && nearUnit.IsShowed() )
			{
				
				// Each enemy gets its own roll. The +1 makes damageMax reachable because the
				// integer upper bound is exclusive.
				int damage = Random.Range(damageMin, damageMax+1);
				
				nearUnit.OnAttacked(damage, 1);											
			}
		}						
		
		if (this.particleSystem != null) {				
			
			this.particleSystem.Play();
		}

			if(skillConfig.ContainsKey("sound")){
				gameManager.PlaySound((string) skillConfig ["sound"], transform.position);			
			}
	}
}
