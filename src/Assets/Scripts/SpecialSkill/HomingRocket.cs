/*
 * A tower skill that fires a homing rocket each time its countdown runs out. It aims at the
 * tower's target, or else at the first enemy with y at or above -1 that the range sweep finds.
 * ShotRocket spawns the missile prefab, gives it its target, aim point, speed, team, rolled damage
 * and game manager, reports the launch, and plays the optional sound. Only the latest rocket is
 * watched. If its target is gone or has dropped to y -1 or lower, Update retargets it once to the
 * game manager's last enemy and then stops watching it. UpdateLevel loads the damage pair, reload
 * and speed.
 */
using UnityEngine;
using System.Collections.Generic;

public class HomingRocket : SpecialSkill {

	private Tower tower;

	public int damageMin;	
	public int damageMax;
	
	public float attackTime;
	
	protected int reload;
	
	private HomingRocketMissible rocket;
	
	private GameManager gameManager;
	
	
	public int speed = 30;

	public override void Start ()
	{				
		tower = this.GetComponent<Tower> ();
		gameManager = tower.GetGameManager ();
	}

	
	protected override void UpdateLevel ()
	{		
		var towerConfig = tower.GetConfig ();
		if (towerConfig.ContainsKey ("special")) {			
		
			var _special = towerConfig ["special"] as Dictionary<string,object>;
			
			// retrive special skill
			var _skills = _special [skillName] as List<object>;			
			if (level > _skills.Count || level <= 0)
				return;
			
			// current dictionary skill data dictionary.
			skillConfig = _skills [level - 1] as Dictionary<string,object>;
			
		 	
			var _damages = skillConfig ["damage"] as List<object>;	
			
			// get damage
			damageMin = (int)(long)_damages [0];
			damageMax = (int)(long)_damages [1];

			reload = (int)(long)skillConfig ["reload"];
			speed = (int)(long)skillConfig["speed"];
			attackTime = reload;
		}
	}
	
	

	
	public override void Update ()
	{		
		if (level == 0)
			return;
		
		if (attackTime > 0)
			attackTime -= Time.deltaTime;
		
		if (attackTime <= 0) 
		{
			
			Enemy target = null;
			if(tower.target != null)
			{
				target = (Enemy) tower.target;
			}
			else
			{
				// No distance sort is applied, so the first qualifying collider returned by the
				// sweep is taken.
				Collider[] colliders = Physics.OverlapSphere(transform.position, tower.GetRange (), tower.GetGameManager ().enemyLayer.value);
				foreach(Collider nearCollider in colliders)
				{
					
					Enemy nearEnemy =  nearCollider.gameObject.GetComponent<Enemy>();
					if(nearEnemy!=null)
					{
						if(nearEnemy.transform.position.y >= -1)
						{
							target = nearEnemy;
							break;							
						}
					}
				}				
			}
			
			// shot
			if(target!=null)
			{
				ShotRocket(target);
			}	
			
			
		
			// The countdown restarts whether or not a rocket was fired.
			attackTime = reload;
		}
				
		if(rocket!=null)
		{
			// A rocket whose target was replaced is dropped from tracking below, so each rocket is
			// retargeted at most once. The missile then follows its new target by itself.
			if(rocket.target==null || rocket.target.transform.position.y  <=  -1)
			{
				rocket.target = tower.GetGameManager().GetLastEnemy();
				if(rocket.target!=null)
				{
					// The aim point is the target's position offset by its box collider centre
					// plus half the collider's height.
					rocket.targetPos = rocket.target.transform.position +  
							rocket.target.GetBoxCollider().center + 
							new Vector3(0, rocket.target.GetBoxCollider().size.y/2, 0);;
				}
				rocket = null;
			}
		}
	
	}
	
	public void ShotRocket(Unit target)
	{
		GameObject _rocket = Instantiate (GameManager.GetParticlePrefabs (this.skillName), 
						this.transform.position , 
						Quaternion.identity) as GameObject;		
		
		rocket = _rocket.GetComponent<HomingRocketMissible>();
		rocket.target = target;
		rocket.targetPos =  rocket.target.transform.position + 
							rocket.target.GetBoxCollider().center + 
							new Vector3(0, rocket.target.GetBoxCollider().size.y/2, 0);;							
		rocket.speed = speed;
		// The team is stored so that an area blast only damages enemies of the same team as the
		// first target.
		rocket.targetTeam = target.GetTeam();
		rocket.gameManager = tower.GetGameManager();
		
		// Damage is rolled once at launch. The +1 makes damageMax reachable because the integer
		// upper bound is exclusive.
		rocket.damage = Random.Range(damageMin, damageMax+1);
		
		 tower.GetGameManager().OnUseRocket();
		
		
		if(skillConfig.ContainsKey("sound")){
			gameManager.PlaySound((string) skillConfig ["sound"], transform.position);			
		}
	}
}
