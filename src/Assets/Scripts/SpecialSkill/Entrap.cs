/*
 * A tower skill that slows every nearby non-boss, non-flying enemy whenever its reload countdown
 * runs out, then reports the count and plays an effect and an optional sound. Start caches the
 * tower and game manager, applies the current level, and parents a particle effect one unit above
 * the tower. UpdateLevel reads time, reload and damage from the tower's "special" entry for the
 * level and restarts the countdown. Level 0 stops Update before any countdown work.
 */
using UnityEngine;
using System.Collections.Generic;

public class Entrap : SpecialSkill {	
	private Tower tower;
	
	public int time;
	public int reload;
	public int damage;
	
	private GameManager gameManager;
	
	public float attackTime;
	
	public override void Start ()
	{				
		tower = this.GetComponent<Tower> ();
		gameManager = tower.GetGameManager();
		// UpdateLevel sets the countdown again when the level is valid.
		attackTime = reload;
		UpdateLevel ();	


		GameObject obj = Instantiate (GameManager.GetParticlePrefabs (skillName)) as GameObject;		
		obj.transform.parent = tower.transform;
		obj.transform.localPosition = new Vector3 (0, 1, 0);
		this.particleSystem = obj.GetComponent<ParticleSystem> ();

	}
	
	public override void Update ()
	{		
		if (level == 0)
			return;
		// The countdown runs in seconds of frame time, and the skill fires on the first frame it
		// reaches zero or below.
		if (attackTime > 0)
			attackTime -= Time.deltaTime;
		if (attackTime <= 0) {			
			Collider[] colliders = Physics.OverlapSphere(transform.position, tower.GetRange (), tower.GetGameManager ().enemyLayer.value);
			int randCount=0;
			foreach(Collider nearCollider in colliders)
			{
				
				Enemy nearUnit =  nearCollider.gameObject.GetComponent<Enemy>();
				if(nearUnit!=null)
				{
					if(!   nearUnit.IsBoss() && ! nearUnit.IsFly())					{
						// Enemies whose y is below -1 are not caught.
						if(nearUnit.transform.position.y >= -1)
						{
							nearUnit.SetSlow(time,0);		
							randCount++;
						}						
					}
				}
			}
			// The game manager is told only when at least one enemy was slowed.
			if(randCount>0)
			{
				gameManager.OnEntrapEnemies(randCount);
			}
	
			// The countdown restarts even when nothing was in range, so an empty sweep still costs
			// a full reload.
			attackTime = reload;
			if (this.particleSystem != null) {								
				this.particleSystem.Play();
			}
			if(skillConfig.ContainsKey("sound")){
				gameManager.PlaySound((string) skillConfig ["sound"], transform.position);			
			}
		}
	}
	
	protected override void UpdateLevel ()
	{
		
		var towerConfig = tower.GetConfig ();
		// A tower config without "special" leaves the previous values in place.
		if (towerConfig.ContainsKey ("special")) {		
			var _special = towerConfig ["special"] as Dictionary<string,object>;	
			var _skills = _special [skillName] as List<object>;			
			if (level > _skills.Count || level <= 0)
				return;
			this.skillConfig = _skills [level - 1] as Dictionary<string,object>;
			damage = (int)(long)skillConfig["damage"];
			time = (int) (long) skillConfig ["time"];
			reload = (int)(long)skillConfig["reload"];			
			attackTime = reload;
		}
	}
}
