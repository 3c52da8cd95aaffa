/*
 * Drives a player-side combat unit built on Unit. It walks to its spawn point, which becomes its
 * origin. From there it picks enemies in range and fights them through the Attack coroutine, and
 * it falls back to the origin when it strays past moveRange or its target is hidden. While idle it
 * regenerates health and returns home. Optional abilities are passed in through setters, and the
 * two timed ones tick after base.Update each frame.
 */
using UnityEngine;
using System.Collections;

public class AllyUnit : Unit {

	protected Vector3 spawnPos;
	public bool spawing;
	protected bool moved;
	/// <summary>
	/// Leash distance from originPoint; SetBarrack sets it to MOVE_RANGE.
	/// </summary>
	protected int moveRange;
	protected Vector3 originPoint;

	protected Barrack barrack;
	protected Splash splash;
	public HighAim highAim;
	public float highAimTime;

	protected Entanglement entanglement;
	protected float entanglementTime;

	protected DualWield dualWield;

	private float regenTime;
	private static float REGEN_TIME = 1f;
	protected float regenRate = 0.1f;

	protected FogOfWarRevealer fogOfWarRevealer;

	// Use this for initialization
	public override void Start () {
		team = 1;
		base.Start();
		// SetSpawnPosition can run before Start and set SPAWING, so the move is issued again here.
		if(status == SPAWING)
		{
			MoveTo(spawnPos);
		}
		UpdateStatus();
		
		Shield shield = GetComponent<Shield>();
		if(shield != null)
		{
			armor += shield.armor;
		}

		fogOfWarRevealer = gameObject.AddComponent<FogOfWarRevealer> ();
		fogOfWarRevealer.radius = range+ 10f;
	}

	public virtual void SetSpawnPosition(Vector3 spawnPos)
	{
		this.spawnPos = spawnPos;
		// Frees an enemy that was locked onto this unit, so it can pick a new target instead of
		// chasing a unit that is walking away.
		if(target != null && target.GetTarget() == this)
		{
			target.SetTarget(null);
		}
		target = null;
		SetStatus(SPAWING);
		originPoint = spawnPos;
		MoveTo(this.spawnPos);
	}

    public override void OnMoveComplete()
	{
		SetStatus(IDLE);
		transform.Rotate(new Vector3(0, Random.Range(-50, 50)));
	}
	
	// Update is called once per frame
	public override void Update () {
		
		if(died) return;
		
		if(status == IDLE || status == ATTACK )
		{
			// Looks for a new target when there is none, or when the current ground target is
			// fighting another unit.
			if(target == null || (target.GetTarget() != this && !target.IsFly()))
			{
				Collider[] colliders = Physics.OverlapSphere(transform.position, (float)range, gameManager.enemyLayer.value);
				Unit lastEnemy = null;
				foreach (Collider nearbyObject in colliders) 
				{
					Enemy unit = nearbyObject.gameObject.GetComponent<Enemy>();
					if(unit != null && unit.GetStatus() != KNOCKING_BACK && unit.IsShowed())
					{
						// A free enemy is preferred. This unit locks onto it, a ground enemy is
						// made to fight back, and idle allies within 10 units that can hit it join
						// in; the scan then stops. An enemy already engaged elsewhere is only kept
						// as a fallback, which is used when nothing was locked.
						if(unit.GetTarget() == null)
						{
							if((attackGround && !unit.IsFly()) || (attackAir && unit.IsFly()))
							{
								SetTarget(unit);
								if(!unit.IsFly())
									unit.SetTarget(this);

								// Set target to near idle ally unit
								colliders = Physics.OverlapSphere(transform.position, 10f);
								foreach(Collider all in colliders)
								{
									AllyUnit au = all.GetComponent<AllyUnit>();
									if(au!=null && au.GetStatus() == IDLE)
									{
										if((au.attackGround && !unit.IsFly()) || (au.attackAir && unit.IsFly()))
										{
											au.SetTarget(unit);
										}
									}
								}
								break;
							}
						}
						else
						{
							lastEnemy = unit;
						}
					}
				}
				
				if(lastEnemy != null && target == null)
				{
					SetTarget(lastEnemy);
				}
			}
		}
		
		if(status == IDLE)
		{
			// The timer only counts down while idle, so the delay Attack sets holds until combat
			// ends. Each tick heals a fixed share of maximum health: healthMax 150 with regenRate
			// 0.1 heals 15 per second.
			if(regenTime > 0)
				regenTime -= Time.deltaTime;
			
			if(regenTime <= 0)
			{
				if(health < healthMax)
				{
					int heal = Mathf.FloorToInt(healthMax * regenRate);
					HealHealth(heal);
					regenTime = REGEN_TIME;
				}
				
				if(transform.position != originPoint)
				{
					SetStatus(SPAWING);
					MoveTo(originPoint);
				}
			}
		}
		
		float distance = Vector3.Distance(transform.position, originPoint);
		if(status != SPAWING)
		{
			// The cast assumes the target is an Enemy. Leaving the leash range or losing sight of
			// the target drops it, and releases the enemy if it was fighting this unit.
			if(distance > moveRange || (target != null && !((Enemy)target).IsShowed()))
			{
				if(target != null && target.GetTarget() == this)
				{
					target.SetTarget(null);
				}
				SetTarget(null);
				
				SetStatus(SPAWING);
				MoveTo(originPoint);
			}
		}
		base.Update();
		
		UpdateHighAim();
		UpdateEntanglement();
	}
	
	/// <summary>
	/// Every reload seconds, slows the first shown flying enemy within range; the timer resets even
	/// when none is found.
	/// </summary>
	private void UpdateEntanglement()
	{
		if(entanglement != null && entanglement.level > 0)
		{
			if(entanglementTime > 0)
			{
				entanglementTime -= Time.deltaTime;
			}
			else
			{
				Collider[] colliders = Physics.OverlapSphere(transform.position, (float)entanglement.range);
				foreach (Collider nearbyObject in colliders) 
				{
					Enemy unit = nearbyObject.gameObject.GetComponent<Enemy>();
					if(unit != null && unit.IsFly() && unit.IsShowed())
					{
						unit.SetSlow(entanglement.time, entanglement.slow);
						break;
					}
				}
				entanglementTime = entanglement.reload;
			}
		}
	}
	
	/// <summary>
	/// Every reload seconds, fires one Bullet at the first shown enemy in range. The +1 makes
	/// damageMax reachable, because the int Random.Range excludes its upper bound.
	/// </summary>
	private void UpdateHighAim()
	{
		if(highAim != null && highAim.level > 0)
		{
			if(highAimTime > 0)
			{
				highAimTime -= Time.deltaTime;
			}
			else
			{
				Collider[] colliders = Physics.OverlapSphere(transform.position, (float)highAim.range, gameManager.enemyLayer.value);
				foreach (Collider nearbyObject in colliders) 
				{
					Enemy unit = nearbyObject.gameObject.GetComponent<Enemy>();
					if(unit != null && unit.IsShowed())
					{
						int damage = Random.Range(highAim.damageMin, highAim.damageMax + 1);
						GameObject go = Instantiate(GameManager.GetParticlePrefabs("HighAimBullet")) as GameObject;
						go.transform.position = transform.position + new Vector3(0, 3f, 0);
						Bullet bullet = go.AddComponent<Bullet>();
						bullet.speed = 20;
						bullet.damage = damage;
						bullet.target = unit;
						bullet.targetPos = unit.transform.position + new Vector3(0, 5f, 0);
						gameManager.OnUseHighAim();
						break;
					}
				}
				highAimTime = highAim.reload;
			}
		}
	}
	
	public override IEnumerator Attack(Unit target)
	{
		regenTime = REGEN_TIME * 5;
		yield return new WaitForSeconds(ATTACK_DELAY);
		if(target != null)
		{
			int damage = Random.Range(damageMin, damageMax + 1);
			if(dualWield != null)
			{
				damage += dualWield.damage;
			}
			// Kill credit is decided before damage is applied, by comparing the rolled damage with
			// the target's current health.
			if(this is Hero && damage >= target.health)
			{
				((Hero)this).OnKillEnemy((Enemy)target);
			}
			
			target.OnAttacked(damage);
			
			if(target.IsDied())
			{
				Feast feast = GetComponent<Feast>();
				if(feast != null)
				{
					// The rate is a percentage of the damage dealt: rate 20 with damage 37 heals
					// floor(7.4) = 7.
					int heal = Mathf.FloorToInt(feast.GetRate() / 100.0f * damage);

					HealHealth(heal);
				}
				
				if(name == "Shinobi")
				{
					gameManager.OnShinobiKillEnemy();
				}
			}
			
			if(splash != null)
			{
				// The roll yields 0 to 99, so a chance of 30 triggers 30% of the time. It hits
				// every shown enemy around this unit, the main target included.
				int rate = Random.Range(0, 100);
				if(rate < splash.chance)
				{
					damage = Random.Range(splash.damageMin, splash.damageMax + 1);
					Collider[] colliders = Physics.OverlapSphere(transform.position, (float)splash.aoe, gameManager.enemyLayer.value);
					foreach (Collider nearCollider in colliders) 
					{
						Enemy nearUnit = nearCollider.gameObject.GetComponent<Enemy>();
						if(nearUnit != null && nearUnit.IsShowed())
						{
							nearUnit.OnAttacked(damage);
						}
					}
					gameManager.OnUseSplash();
				}
			}
		}
	}

	public override int GetDamageMin()
	{
		if(dualWield != null)
		{
			return damageMin + dualWield.damage;
		}
		return damageMin;
	}
	
	public override int GetDamageMax()
	{
		if(dualWield != null)
		{
			return damageMax + dualWield.damage;
		}
		return damageMax;
	}

	public override void SetDie()
	{
		if(barrack != null)
		{
			gameManager.OnAllyUnitDie(this);
		}
		
		base.SetDie();
	}

	/// <summary>
	/// SetSpawnPosition sets SPAWING and starts a move, and the SetStatus call after it then
	/// restores the old status.
	/// </summary>
	public AllyUnit UpgradeUnit(string name)
	{
		AllyUnit unit;
		GameObject go = Instantiate(GameManager.GetPrefabs(name), transform.position, transform.rotation) as GameObject;
		go.name = name;
		go.transform.parent = gameManager.allyGroup;
		unit = go.GetComponent<AllyUnit>();
		unit.SetSpawnPosition(GetSpawnPosition());
		unit.SetStatus(GetStatus());
		unit.bonusRof = bonusRof;
		unit.bonusArmor = bonusArmor;
		unit.bonusHealth = bonusHealth;
		DestroySelf();
		
		return unit;
	}

	public Vector3  GetSpawnPosition()
	{
		return spawnPos;
	}

	public void SetBarrack(Barrack barrack)
	{
		this.barrack = barrack;
		moveRange = MOVE_RANGE;
	}

	public void SetMoveRange(int range)
	{
		moveRange = range;
	}
	
	public void SetOriginPoint( Vector3 originPoint)
	{
		this.originPoint = originPoint;
	}

	public void SetSplash(Splash splash)
	{
		this.splash = splash;
	}
	
	public void SetHighAim(HighAim highAim)
	{
		if(highAim != null)
		{
			this.highAim = highAim;
			// A random start between 0 and reload spreads out the first shots of units given this
			// ability together.
			highAimTime = highAim.reload * Random.value;
		}
	}

	public void SetEntanglement(Entanglement entanglement)
	{
		if(entanglement != null)
		{
			this.entanglement = entanglement;
			entanglementTime = entanglement.reload;
		}
	}
	
	public void SetDualWield(DualWield dualWield)
	{
		if(dualWield != null)
		{
			this.dualWield = dualWield;
		}
	}
}
