/*
 * Stuns nearby units on a cooldown. UpdateLevelData loads the stun time, radius and cooldown for
 * the current level and primes the countdown. Update counts attackTime down and, once it reaches
 * zero while the hero is not spawning, calls Attack and restarts the countdown.
 */
using UnityEngine;
using System.Collections.Generic;

public class Smashing : HeroSkill
{

	private int armor;
	private int coolDown;
	
	private int radius;
	
	public float attackTime;
	
	private int time;
	
	public override void Start () {
        base.Start();
	}
    public override void UpdateLevelData()
    {
        Dictionary<string, object> data = levelConfig[level - 1] as Dictionary<string, object>;
        time = (int)(long)data["time"];
        radius = (int)(long)data["radius"];
        coolDown = (int)(long)data["cooldown"];
        attackTime = (float)coolDown;
    }
    public override void Update()
    {
		attackTime -= Time.deltaTime;
		if(attackTime <= 0 && hero.GetStatus () != Unit.SPAWING)
		{
			Attack();
			attackTime = coolDown;
		}
	}
	public void Attack()
	{
		Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
		foreach(Collider c in colliders)
		{
			Unit u = c.gameObject.GetComponent<Unit>();
			// Only colliders that carry a Unit with a negative team are stunned; anything else
			// inside the sphere is ignored.
			if(u != null && u.GetTeam() < 0)
			{
				u.SetStun(time);
			}
		}
        
        if (particleSystem != null)
        {
            particleSystem.Play(true);
		}
	}
	
}
