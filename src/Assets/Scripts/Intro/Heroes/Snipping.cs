/*
 * Hits one random enemy for fixed damage each cooldown once the hero has finished spawning. The
 * countdown stops at zero, so a shot held back during spawning fires on the first frame after
 * spawning ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class Snipping : HeroSkill
{
	public int coolDown;
	
	public int damage;
	
	public int count;
	
	public float attackTime;
	
	
	
	public override void Start () {
        base.Start();
	}
	
	public override void UpdateLevelData()
    {
        Dictionary<string, object> data = levelConfig[level - 1] as Dictionary<string, object>;
        // Config numbers are boxed as long, so each is unboxed to long before it is narrowed to
        // int.
        coolDown = (int)(long)data["cooldown"];
        damage = (int)(long)data["damage"];
        attackTime = (float)coolDown;
    }
	
	 public override void Update () 
	{
		if(attackTime > 0)
		{
			attackTime -= Time.deltaTime;
		}
		if(hero.GetStatus () != Unit.SPAWING && attackTime <= 0 )
		{
			Attack();
			attackTime = coolDown;
		}
	}
	
	private void Attack()
	{
		Enemy e = hero.gameManager.GetRandomEnemy();
		if(e != null)
		{
			e.OnAttacked(damage);
		}
        
	}
	
}
