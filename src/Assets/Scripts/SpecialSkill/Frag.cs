/*
 * A tower skill that lobs a grenade at the tower's current non-flying target on each reload. The
 * grenade lands where the target stood at launch, and random damage hits every non-flying enemy
 * within aoe of that point. Update both counts down and moves the grenade. Its x and z are lerped
 * from the tower to the stored landing point, and its height follows a vertical speed that gravity
 * reduces each frame. Firing starts the Explode coroutine with the flight time. Explode hides the
 * grenade, plays the burst at the landing point and deals the damage. Start creates the grenade
 * and burst objects, and UpdateLevel loads the damage range, aoe, range and reload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Frag : SpecialSkill {	
	/// <summary>
	/// vY is the current vertical speed, AY the gravity and VY the launch speed. With 49 and 98 the
	/// flight lasts 2*49/98 = 1 second, until vY has fallen back to -49.
	/// </summary>
	private float vY = 98f;
	private float AY = 98f;	
	private float VY = 49f;	
	
	private float speed = 30.0f;
	
	private Tower tower;
	
	private GameObject bomb; //grenade
	
	private Vector3 targetPostion;
	
	public float attackTime;
	
	protected int damageMin;
	protected int damageMax;
	protected int aoe;
	protected int range;
	protected int reload;
	
	float delay;
	
	private GameManager gameManager;
	
	public override void Start ()
	{
		tower = this.GetComponent<Tower> ();
		gameManager = tower.GetGameManager();
		
		bomb = Instantiate (GameManager.GetParticlePrefabs ("FragBomb")) as GameObject;
		bomb.transform.parent = transform;
		bomb.SetActive (false);
		GameObject obj = Instantiate (GameManager.GetParticlePrefabs ("Frag")) as GameObject;				
		obj.transform.parent = transform;
		particleSystem = obj.GetComponent <ParticleSystem> ();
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
		damageMin = (int)(long)skillConfig["damageMin"];
		damageMax = (int)(long)skillConfig["damageMax"];
		range = (int)(long)skillConfig["range"];
		aoe = (int)(long)skillConfig["aoe"];
		reload = (int)(long)skillConfig["reload"];
		attackTime = reload;
	}
	
	
	
	public override void Update ()
	{
		if (level == 0)
			return;
		
		if (attackTime > 0)
			attackTime -= Time.deltaTime;
		
		if (bomb.activeSelf)
		{						
			// attackTime was reset to reload at launch, so (reload - attackTime) is the time since
			// launch. For example, 0.5 s into a 1 s flight puts the grenade halfway, and Lerp
			// clamps at the landing point after that.
			Vector3 pos = Vector3.Lerp(transform.position, targetPostion,  (reload - attackTime ) /delay) ;						
			// The current height is kept, so the lerp only drives x and z.
			pos.y = bomb.transform.position.y;
			pos.y += vY * Time.deltaTime;    	 
			vY -= AY * Time.deltaTime;  
			bomb.transform.position = pos;
			
		}
		
		// If the countdown has run out but there is no ground target, attackTime stays at or below
		// zero and the check repeats each frame until one appears.
		if (attackTime <= 0 &&   tower.target!=null && !tower.target.IsFly()) {
			
			// The landing point is captured once, so a moving enemy can walk out of the blast.
			targetPostion = tower.target.transform.position;
			bomb.SetActive(true);
			bomb.transform.position = transform.position;
			
			vY = VY;
			// This is the time for the launch speed to reverse under gravity AY, which is when the
			// grenade returns to launch height.
			delay =  2* vY / AY ; 

			StartCoroutine (Explode(delay)) ;
			
			attackTime = reload;
			
			if(skillConfig.ContainsKey("sound")){
				gameManager.PlaySound((string) skillConfig ["sound"], transform.position);			
			}
			
		}
	}
	
	IEnumerator Explode(float delay)
	{
		yield return new WaitForSeconds(delay);		
		bomb.SetActive (false);				
		particleSystem.transform.position = targetPostion;
		particleSystem.Play();		
		// aoe is the blast radius around the landing point, limited to the enemy layer.
		Collider[] colliders = Physics.OverlapSphere(targetPostion, aoe, tower.GetGameManager().enemyLayer.value);
		
		foreach(Collider nearCollider in colliders)
		{
			
			Enemy nearUnit =  nearCollider.gameObject.GetComponent<Enemy>();
			if(nearUnit!=null && ! nearUnit.IsFly())
			{
				if(nearUnit.transform.position.y >= -1)
				{
					
					// Unity's integer Random.Range excludes its upper bound, so +1 makes damageMax
					// possible: 10 and 15 give 10 to 15.
					int damage = Random.Range(damageMin, damageMax+1);
					
					nearUnit.OnAttacked( damage);		
				}
			}
		}		
	}	
}
