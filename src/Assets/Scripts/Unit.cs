/*
 * Runs one combat unit. Start loads its stats and skills from UnitConfig using the GameObject's
 * name, then collects its particle effects and animation clip names. Update then ticks the stun,
 * slow, burn and weaken timers each frame. It moves the unit toward endPos while status is MOVE or
 * above, and attacks target while status is ATTACK. Hits come in through the OnAttacked overloads:
 * the Tower one applies tower bonuses and status effects, the aoe one spreads damage to same-team
 * units, and the two-argument one applies armor or resist and triggers SetDie. Buff and Protect
 * skills attach through SetBuffUnit and SetProtectUnit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Unit : MonoBehaviour
{
public GameManager gameManager;

/// <summary>
/// Raw config entry for this unit's name. It stays null when UnitConfig has no entry.
/// </summary>
protected Dictionary<string, object> cl;

/// <summary>
/// Holds a "path" prefix plus one list of clip names per action key, and is read by GetAudioName.
/// </summary>
protected Dictionary<string, object> soundConfig;

/// <summary>
/// A negative team scales starting health by UnitConfig.healthRate. Team -1 also pays gold when the
/// unit dies.
/// </summary>
protected int team;

protected int healthMax;
public int health;
public int damageMin;
public int damageMax;
public int range;
public int seeRange;
public int speed;
public int armor;
public int blinkRange;
/// <summary>
/// Lifetime in seconds of the spawned death-animation object. Config key "destroy" overrides it.
/// </summary>
private float destroyTime = 2.0f;
private float blinkTime;
/// <summary>
/// Seconds that must pass between two blinks.
/// </summary>
private int blinkCoolDown = 5;
protected int resist;
protected int live;
protected int bounty;
public float rof;
public int aoe;
protected bool boss;
protected bool attackGround;
protected bool attackAir;
protected int damageType;
protected float size = 1;

protected Transform model;

protected HealBuff healUnit; //buff range heal
protected float healTime;

public string displayName;
protected bool died;
protected bool fly;

protected bool stunning;
protected float stunTime;

protected bool slowing;
protected float slowTime;
protected int slowSpeed;

protected bool burning;
protected float burnTime;
protected float burnPerTime;
protected int burnDamage;

protected bool weaking;
protected float weakenTime;
protected int weakingArmor;

protected bool moving;
protected bool rotating;
protected float moveTime;
protected float startTime;
protected Vector3 startPos;
protected Vector3 endPos;
protected float attackTime;
/// <summary>
/// Compared against IDLE, ATTACK, MOVE and SPAWING. Any value from MOVE upward counts as moving in
/// Update and UpdateStatus.
/// </summary>
public int status;
public int bonusHealth;
public int bonusArmor;
public float bonusRof;
protected float healthRate = 1;

public bool isAttacked;
public Unit target;

protected HealthBar healthBar;

//range buff
protected Buff buffUnit;
protected Protect protectUnit;
protected bool mouseDown;
protected Vector3 mousePos;

protected float animatorSpeed;
protected int bulletType;

protected GameObject slowParticle;
protected GameObject stunParticle;
protected GameObject burnParticle;
protected GameObject weakenParticle;

private BoxCollider boxCollider;

/// <summary>
/// Indexes into animNames, which follow the enumeration order of the model's Animation clips.
/// </summary>
public static int ANIM_IDLE = 0;
public static int ANIM_MOVE = 1;
public static int ANIM_ATTACK = 2;
public static Vector3 FLY_POSITION = new Vector3(0, 10, 0);
/// <summary>
/// Among these codes, only MOVE and SPAWING are at or above MOVE, so only they make the unit walk.
/// </summary>
public static int IDLE = 0;
public static int MOVE = 5;
public static int ATTACK = 2;
public static int SPAWING = 6;
public static int KNOCKING_BACK = 4;
public static int MOVE_RANGE = 15;

/// <summary>
/// Damage multipliers indexed by a protection level that OnAttacked clamps to 0..4. For example,
/// level 2 keeps 80% of a hit.
/// </summary>
public static float[] ARMOR_RATE = { 1F, 0.9F, 0.8F, 0.7F, 0.55F };
public static float[] RESIST_RATE = { 1F, 0.9F, 0.8F, 0.7F, 0.55F };


protected string[] animNames;
protected Animation mAnimation;

/// <summary>
/// Seconds between starting the attack animation and applying the hit in Attack.
/// </summary>
protected static float ATTACK_DELAY = 0.5f;

public bool canAttack = true;

private List<ParticleSystem> attackParticles = new List<ParticleSystem>();

public virtual void Start()
{
	gameManager = GameManager.instance;
	
	// Stats and skills are both looked up by the GameObject's name. If no config exists for it,
	// the stat fields keep their serialized values.
	UpdateUnitConfig();
	
	UpdateUnitSkillConfig();
	
	boxCollider = gameObject.GetComponent<BoxCollider>();
	
	ParticleSystem[] mParticles = GetComponentsInChildren<ParticleSystem>();
	
	foreach (ParticleSystem mParticle in mParticles)
	{
		// Particles named Slow, Stun and Burn are started once and then hidden. The effect setters
		// show them by reactivating their GameObjects. Particles named "attack" are replayed by
		// StartAttack.
		mParticle.playOnAwake = false;
		
		if (mParticle.name == "attack")
		{
			mParticle.playOnAwake = false;
			attackParticles.Add(mParticle);
		}
		
		if (mParticle.name == "Slow")
		{
			slowParticle = mParticle.gameObject;
			mParticle.Play();
			slowParticle.SetActive(false);
		}
		if (mParticle.name == "Stun")
		{
			stunParticle = mParticle.gameObject;
			mParticle.Play();
			stunParticle.SetActive(false);
		}
		if (mParticle.name == "Burn")
		{
			burnParticle = mParticle.gameObject;
			mParticle.Play();
			burnParticle.SetActive(false);
		}
	}
	
	// The model child must carry the GameObject's name, because the shadow blob, the animation and
	// the protect effect all hang off it.
	model = transform.FindChild(name);
	
	GameObject blobPlane = GameObject.Instantiate(GameManager.GetPrefabs("BlobPlane")) as GameObject;
	blobPlane.transform.parent = model.transform;
	blobPlane.transform.localPosition = new Vector3(0, 1, 0);
	// The blob covers 80% of the collider's footprint.
	blobPlane.transform.localScale = new Vector3(boxCollider.size.x, 2, boxCollider.size.z) * 0.8F;
	mAnimation = model.GetComponent<Animation>();
	
	// The model needs at least three clips so that ANIM_ATTACK can index animNames.
	animNames = new string[mAnimation.GetClipCount()];
	
	int i = 0;
	foreach (AnimationState state in mAnimation)
	{
		animNames[i] = state.name;
		i++;
	}
	// Plays the clip for whatever status was set before Start ran.
	UpdateStatus();
}

/// <summary>
/// Called lazily on the first hit the unit survives. The bar sits under the manager's health bar
/// group and is sized from the collider.
/// </summary>
protected void CreateHealthBar()
{
	GameObject healthBarObject = GameObject.Instantiate(GameManager.GetPrefabs("HealthBar"), Vector3.zero, Quaternion.identity) as GameObject;
	healthBar = healthBarObject.GetComponent<HealthBar>();
	healthBar.transform.parent = gameManager.healthBarGroup.transform;
	healthBar.size = boxCollider.size;
	healthBar.gameManager = gameManager;
}
private void UpdateUnitSkillConfig()
{
	List<object> skills = UnitConfig.GetUnitSkills(name);
	if (skills != null)
	{
		foreach (object skill in skills)
		{
			Dictionary<string, object> skillData = skill as Dictionary<string, object>;
			UnitSkillConfig.LoadSkill(gameObject, skillData);
		}
	}
}

public BoxCollider GetBoxCollider()
{
	return boxCollider;
}

private void UpdateUnitConfig()
{
	bool isUnitExist = UnitConfig.IsUnitExist(name);
	if (!isUnitExist)
	{
		return;
	}
	
	cl = UnitConfig.GetUnitConfig(name);
	
	Dictionary<string, object> displayConfig = UnitConfig.GetUnitDisplay(name);
	displayName = displayConfig["name"] as string;
	
	if (cl.ContainsKey("sound"))
	{
		soundConfig = cl["sound"] as Dictionary<string, object>;
	}
	
	if (cl.ContainsKey("destroy"))
	{
		// Config numbers arrive as boxed doubles, so they are unboxed as double before narrowing
		// to float.
		destroyTime = (float)(double)cl["destroy"];
	}
	
	// ShockTroop keeps only its display, sound and destroy settings; none of its stats are read
	// here.
	if (name == "ShockTroop")
	{
		return;
	}
	
	// Example: base health 200 with bonusHealth 25 gives (int)(200 * 1.25) = 250. An enemy team
	// then multiplies that by UnitConfig.healthRate and floors the result.
	health = (int)(UnitConfig.GetUnitHealth(name) * ((1 + bonusHealth * 1.0F / 100)));
	if (team < 0)
	{
		health = Mathf.FloorToInt(health*UnitConfig.healthRate);
	}
	healthMax = health;
	damageMin = UnitConfig.GetUnitDamageMin(name);
	damageMax = UnitConfig.GetUnitDamageMax(name);
	speed = UnitConfig.GetUnitSpeed(name);
	range = UnitConfig.GetUnitRange(name);
	aoe = UnitConfig.GetUnitAoe(name);
	size = UnitConfig.GetUnitSize(name);
	rof = UnitConfig.GetUnitRof(name) + bonusRof;
	fly = UnitConfig.GetUnitFly(name);
	// Armor follows the same truncating pattern. For example, base 3 with bonusArmor 50 gives
	// (int)4.5 = 4.
	armor = (int)(UnitConfig.GetUnitArmor(name) * ((1 + bonusArmor * 1.0F / 100)));
	resist = UnitConfig.GetUnitResist(name);
	attackGround = UnitConfig.IsUnitAttackGround(name);
	attackAir = UnitConfig.IsUnitAttackAir(name);
	live = UnitConfig.GetUnitLive(name);
	bounty = UnitConfig.GetUnitBounty(name);
	if (cl.ContainsKey("boss"))
	{
		boss = (bool)cl["boss"];
	}
	
	bulletType = UnitConfig.GetUnitBulletType(name);
	damageType = 0;
}

public void SetStatus(int status)
{
	this.status = status;
	// mAnimation exists only after Start. A status set earlier is applied by the UpdateStatus call
	// at the end of Start.
	if (mAnimation != null)
	{
		UpdateStatus();
	}
}

/// <summary>
/// Statuses below MOVE other than IDLE leave the current clip playing. Attack clips are started by
/// StartAttack instead.
/// </summary>
public void UpdateStatus()
{
	if (status == IDLE)
	{
		mAnimation.Play(animNames[ANIM_IDLE]);
	}
	
	if (status >= MOVE)
	{
		mAnimation.Play(animNames[ANIM_MOVE]);
	}
}

public virtual void BlinkTo(Vector3 vector3)
{
	transform.position = vector3;
}

public virtual void Update()
{
	// A dead unit does no per-frame work. Its GameObject is removed by the Destroy call in
	// DestroySelf.
	if (died)
	{
		return;
	}
	
	if (healthBar != null)
	{
		float rate = health*1.0F/healthMax;
		healthBar.SetRate(rate);
		healthBar.SetPosition(transform.position);
	}
	
	if (attackTime > 0)
	{
		attackTime -= Time.deltaTime;
	}
	//stun
	if (stunning)
	{
		if (stunTime > 0)
		{
			stunTime -= Time.deltaTime;
		}
		else
		{
			stunning = false;
			foreach (AnimationState state in mAnimation)
			{
				state.speed = 1;
			}
			
			if (stunParticle != null)
			{
				stunParticle.SetActive(false);
			}
		}
		return;
	}
	
	float deltaMove = speed*Time.deltaTime;
	
	//slow
	if (slowing)
	{
		if (slowTime > 0)
		{
			slowTime -= Time.deltaTime;
			// slowSpeed is a percentage of normal speed. For example, 30 covers 30% of the usual
			// step each frame.
			deltaMove = deltaMove * slowSpeed / 100;
		}
		else
		{
			slowing = false;
			
			if (slowParticle != null)
			{
				slowParticle.SetActive(false);
			}
		}
	}
	
	//burn
	if (burning)
	{
		if (burnTime > 0)
		{
			burnTime -= Time.deltaTime;
			
			burnPerTime -= Time.deltaTime;
			// Burn deals burnDamage once per second as single-target physical damage, so armor
			// reduces it. burnPerTime carries the countdown to the next tick.
			if (burnPerTime <= 0)
			{
				OnAttacked(burnDamage, 0, 0);
				burnPerTime = 1;
				if (died)
				{
					// A kill by burn damage is reported to the manager here.
					gameManager.OnUnitDieByAmmo();
				}
			}
		}
		else
		{
			burning = false;
			
			if (burnParticle != null)
			{
				burnParticle.SetActive(false);
			}
		}
	}
	
	if (weaking)
	{
		if (weakenTime > 0)
		{
			weakenTime -= Time.deltaTime;
		}
		else
		{
			weaking = false;
			if (weakenParticle != null)
			{
				weakenParticle.SetActive(false);
			}
		}
	}

	// The blink cooldown only counts down for units that can blink.
	if (blinkRange > 0 && blinkTime > 0)
	{
		blinkTime -= Time.deltaTime;
	}
	
	if (status >= MOVE)
	{
		float distance = Vector3.Distance(transform.position, endPos);
		// Blinking happens only while spawning. If endPos is within blinkRange but farther than
		// one frame's step, the unit teleports there and the cooldown restarts.
		if (status == SPAWING && blinkRange > 0 && blinkTime <= 0 && distance <= blinkRange && distance > deltaMove)
		{
			BlinkTo(endPos);
			distance = 0;
			blinkTime = blinkCoolDown;
		}

		Vector3 distanceVector = endPos - transform.position;
		// Arrival is detected on the frame after the unit sits exactly on endPos. A step that
		// would overshoot is clamped to endPos instead.
		if (distance == 0)
		{
			OnMoveComplete();
			return;
		}else if (distance < deltaMove)
		{
			transform.position = endPos;
		}else
		{
			transform.position += deltaMove * distanceVector.normalized;
		}
		
		if (distanceVector != Vector3.zero)
		{
			Vector3 next = Quaternion.LookRotation(distanceVector).eulerAngles;
			// The unit turns gradually toward its heading, easing by 10 times the frame time
			// instead of snapping.
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(next), 10*Time.deltaTime);
		}
	}

	if (status == ATTACK)
	{
		if (target != null && canAttack)
		{
			float distance = Vector3.Distance(transform.position, target.transform.position);
			
			Vector3 distancePosition = target.transform.position - transform.position;
			
			// Range is measured center to center plus the target's size, so larger targets can be
			// hit from farther away.
			if (distance < range + target.GetSize())
			{
				if (attackTime <= 0)
				{
					StartAttack();
					StartCoroutine(Attack(target));
					// rof is attacks per second. For example, rof 2 waits 0.5 s before the next
					// attack.
					attackTime = 1 / rof;
				}	
			}
			else
			{
				mAnimation.Play(animNames[ANIM_MOVE]);
				
				// Out of range, the unit walks straight at the target with its possibly slowed
				// step.
				transform.position += deltaMove * distancePosition.normalized;
			}
			
			if (distancePosition != Vector3.zero)
			{
				Vector3 next = Quaternion.LookRotation(distancePosition).eulerAngles;
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(next), 10*Time.deltaTime);
			}	
		}
		else
		{
			// With no target, or with attacking disabled, the unit falls back to idle.
			SetStatus(IDLE);
		}
	}
}

public virtual IEnumerator Attack(Unit target)
{
	// The hit lands after ATTACK_DELAY. A target destroyed during that delay takes nothing.
	yield return new WaitForSeconds(ATTACK_DELAY);
	
	if (target != null)
	{
		// The integer overload of Random.Range excludes its upper bound, hence the + 1.
		int damage = UnityEngine.Random.Range(damageMin, damageMax + 1);
		// Bullet types below BULLET_PROJECT_TILE hit instantly with this unit's aoe. The others
		// spawn the "_bullet" prefab for this unit, aimed 10 units above the target.
		if (bulletType < UnitConfig.BULLET_PROJECT_TILE)
		{
			target.OnAttacked(damage, 0, aoe);
		}
		else
		{
			GameObject bulletObj = GameObject.Instantiate(GameManager.GetPrefabs(name + "_bullet"), transform.position, transform.rotation) as GameObject;
			Bullet bullet = bulletObj.AddComponent<Bullet>();
			bullet.speed = 200;
			bullet.damage = damage;
			bullet.target = target;
			bullet.targetPos = target.transform.position + new Vector3(0, 10, 0);
		}
	}
}

public virtual void StartAttack()
{
	mAnimation.Play(animNames[ANIM_ATTACK]);
	
	PlaySound("attack");
	
	if (attackParticles != null)
	{
		foreach (ParticleSystem attackParticle in attackParticles)
		{
			if (bulletType == UnitConfig.BULLET_BEEM)
			{
				// Beam particles are aimed 5 units above the target, flipped, and stretched to
				// match the distance. For example, 50 world units gives lengthScale 5.
				Vector3 targetPosition = target.transform.position + new Vector3(0, 5.0F, 0);
				ParticleSystemRenderer particleSystemRenderer = attackParticle.renderer as ParticleSystemRenderer;
				
				attackParticle.transform.LookAt(targetPosition);
				attackParticle.transform.Rotate(new Vector3(180, 0, 0));
				particleSystemRenderer.lengthScale = Vector3.Distance(attackParticle.transform.position, targetPosition) / 10.0F;
			}
			
			// Simulate(0) restarts the particle system, so every attack replays the effect from
			// its start.
			attackParticle.Simulate(0);
			attackParticle.Play();
		}
	}
}

public virtual void OnMoveComplete()
{
	
}

public void MoveTo(Vector3 endPos)
{
	this.endPos = endPos;
	// While spawning, the status is kept because only SPAWING allows blinking. The new endPos
	// still applies because SPAWING counts as moving.
	if (status != SPAWING)
	{
		SetStatus(MOVE);
	}
}

public void Stop()
{
	moving = false;
	SetStatus(IDLE);
}

public void SetStun(float stunTime)
{
	this.stunTime = stunTime;
	stunning = true;
	// Freezing every clip holds the pose. Update restores speed 1 when the stun ends.
	foreach (AnimationState state in mAnimation)
	{
		state.speed = 0;
	}
	
	if (stunParticle != null)
	{
		stunParticle.SetActive(true);
	}
}

public void SetSlow(float slowTime, int slowSpeed)
{
	// A weaker slow (a higher speed percentage) never replaces an active one. An equal or stronger
	// slow replaces it and restarts its timer.
	if (slowing && slowSpeed > this.slowSpeed)
	{
		return;
	}
	
	this.slowTime = slowTime;
	slowing = true;
	this.slowSpeed = slowSpeed;
	
	if (slowParticle != null)
	{
		slowParticle.SetActive(true);
	}
}

public void SetBurn(int damage, int time)
{
	burnTime = time;
	burning = true;
	
	// A running tick countdown is kept, so reapplying burn does not delay the next tick.
	if (burnPerTime <= 0)
	{
		burnPerTime = 1;
	}
	
	// burnDamage only ever rises, to the strongest burn seen. It is not lowered when burning ends.
	if (damage > burnDamage)
	{
		burnDamage = damage;
	}
	
	if (burnParticle != null)
	{
		burnParticle.SetActive(true);
	}
}

public void SetWeaken(int time, int armor)
{
	// An active weaken is never refreshed or replaced; it must expire first.
	if (weaking)
	{
		return;
	}
	weaking = true;
	weakingArmor = armor;
	weakenTime = time;
	
	if (weakenParticle != null)
	{
		weakenParticle.SetActive(true);
	}
}

public void SetTeam(int team)
{
	this.team = team;
}

public int GetTeam()
{
	return team;
}

public int GetHealthMax()
{
	return healthMax;
}

public int GetStatus()
{
	return status;
}

public virtual void SetDie()
{
	// The guard makes the death sequence run once, even when several hits land in the same frame.
	if (died)
	{
		return;
	}
	died = true;
	
	Explode ex = GetComponent<Explode>();
	if (ex != null)
	{
		ex.Active();
	}
	
	// Removes bonuses and protection that this unit's own skills gave to other units.
	Buff buffUnit = GetComponent<Buff>();
	if (buffUnit != null)
	{
		buffUnit.UnBuffUnits();
	}

	Protect protectUnit = GetComponent<Protect>();
	if (protectUnit != null)
	{
		protectUnit.UnProtectUnits();
	}
	
	InitDieAnim();
	DestroySelf();
	
	PlaySound("die");
}

protected void InitDieAnim()
{
	GameObject dieAnimObject = GameObject.Instantiate(GameManager.GetPrefabs(name + "_die"), transform.position, transform.rotation) as GameObject;
	dieAnimObject.transform.parent = gameManager.dieGroup.transform;
	
	Animation dieAnimation = dieAnimObject.GetComponent<Animation>();
	
	
	// Picks one clip at random by its position in the enumeration. The spawned object destroys
	// itself after destroyTime seconds.
	int i = UnityEngine.Random.Range(0, dieAnimation.GetClipCount());
	int index = 0;
	foreach (AnimationState state in dieAnimation)
	{
		if (index == i)
		{
			dieAnimation.Play(state.name);
			break;
		}
		index++;
	}
	
	Destroy(dieAnimObject, destroyTime);
}

public void DestroySelf()
{
	Destroy(gameObject);
	
	if (healthBar != null)
	{
		Destroy(healthBar.gameObject);
	}
}

public void OnAttacked(int damage)
{
	OnAttacked(damage, 0);
}

public virtual void OnAttacked(int damage, int damageType)
{
	// A protected unit ignores all damage. On a tower hit, the status effects have already been
	// applied by then.
	if (protectUnit != null)
	{
		return;
	}
	
	isAttacked = true;
	// Type 0 is physical and reduced by armor, which weaken lowers by weakingArmor. Other types
	// use resist. Both index ARMOR_RATE after clamping to 0..4. Example: 45 damage at armor 3
	// gives floor(45 * 0.7) = 31.
	if (damageType == 0)
	{
		int armorFixed = armor;
		if (weaking)
		{
			armorFixed = armor - weakingArmor;
		}
		if (armorFixed < 0)
		{
			armorFixed = 0;
		}
		if (armorFixed > ARMOR_RATE.Length - 1)
		{
			armorFixed = ARMOR_RATE.Length - 1;
		}
		damage = Mathf.FloorToInt(damage * ARMOR_RATE[armorFixed]);
	}
	else
	{
		int resistFixed = resist;
		if (resistFixed < 0)
		{
			resistFixed = 0;
		}
		if (resistFixed > ARMOR_RATE.Length - 1)
		{
			resistFixed = ARMOR_RATE.Length - 1;
		}
		damage = Mathf.FloorToInt(damage * ARMOR_RATE[resistFixed]);
	}

	// Every hit deals at least 1 damage.
	if (damage <= 0)
	{
		damage = 1;
	}
	
	health = health - damage;
	if (health <= 0 && !died)
	{
		SetDie();
		// Team -1 units are cast to Enemy to read their bounty.
		if (team == -1)
		{
			Enemy enemy = (Enemy)this;
			int enemyBounty = enemy.GetBounty();
				
			gameManager.GetBonusGold(enemyBounty);
			
		}
	}
	else if (health > 0)
	{
		// The health bar is created on the first surviving hit. It is shown again after HealHealth
		// hid it, but only while the model is active.
		if (healthBar == null)
		{
			CreateHealthBar();
		}
		else if (!healthBar.gameObject.activeSelf && model.gameObject.activeSelf)
		{
			healthBar.gameObject.SetActive(true);
		}
	}
}
	
public void OnAttacked(int damage, int damageType, int aoe)
{
	// Every unit within the radius that shares this unit's team and its air or ground state takes
	// the full damage, with no falloff.
	if (aoe > 0)
	{
		Collider[] colliders = Physics.OverlapSphere(transform.position, aoe);
		foreach (Collider collider in colliders)
		{
			Unit unit = collider.gameObject.GetComponent<Unit>();
			if (unit != null && unit.GetTeam() == team)
			{
				if ((IsFly() && unit.IsFly()) || (!IsFly() && !unit.IsFly()))
				{
					unit.OnAttacked(damage, damageType);	
				}
			}
		}
	}
	else
	{
		OnAttacked(damage, damageType);
	}
}

public void OnAttacked(Tower tower)
{
	int damage = UnityEngine.Random.Range(tower.GetDamageMin(), tower.GetDamageMax() + 1);
	
	// The bonuses compound. For example, 100 with bonusDamagePhysic 20 becomes 120, and
	// bonusDamage 10 makes it 132. A damageCreate-percent roll can then double it to 264.
	if (armor > 0 && tower.bonusDamagePhysic > 0)
	{
		damage += (int)(damage*tower.bonusDamagePhysic*1.0F/100);
	}
	
	if (tower.bonusDamage > 0)
	{
		damage += (int)(damage*tower.bonusDamage*1.0F/100);
	}
	
	if (tower.damageCreate > 0)
	{
		int rate = UnityEngine.Random.Range(0, 100);
		if (rate < tower.damageCreate)
		{
			damage *= 2;
		}
	}
	
	// Bosses still take the damage but are immune to armor shred, stun, slow, burn and weaken.
	if (!boss)
	{
		if (tower.destroyArmor > 0)
		{
			if (armor > 0)
			{
				// destroyArmor is a percentage of current armor. For example, armor 4 at 30 loses
				// (int)1.2 = 1.
				armor -= (int)(armor*tower.destroyArmor/100F);
				if (armor < 0)
				{
					armor = 0;
				}
			}
		}
		
		if (tower.stunRate > 0)
		{
			int rate = UnityEngine.Random.Range(0, 100);
			if (rate < tower.stunRate)
			{
				SetStun(tower.stunTime);
			}
		}
		
		if (tower.slowRate > 0)
		{
			int rate = UnityEngine.Random.Range(0, 100);
			if (rate < tower.slowRate)
			{
				SetSlow(tower.slowTime, tower.slowSpeed);
			}
		}
		
		if (tower.burnDamage > 0)
		{
			SetBurn(tower.burnDamage, tower.burnTime);
		}
		
		if (tower.weaken > 0)
		{
			// Weaken lowers the armor used for damage by half of the current armor.
			SetWeaken(tower.weaken, armor / 2);
		}
	}
	
	int damageType = tower.GetDamageType();
	int aoe = tower.GetAoe();
	
	// alive is captured before the hit, so tower.bonusGold is paid only by the killing hit. It
	// comes on top of the bounty paid inside OnAttacked.
	bool alive = !died;
	OnAttacked(damage, damageType, aoe);

	if (alive && died && team == -1)
	{
		Enemy enemy = (Enemy)this;
		int enemyBounty = tower.bonusGold;
		
		gameManager.GetBonusGold(enemyBounty);
	}
}

public HealBuff GetHealUnit()
{
	return healUnit;
}

public void SetHealUnit(HealBuff healUnit)
{
	this.healUnit = healUnit;
}

public void SetHealth(int health)
{
	this.health = health;
}

public void SetHealthMax(int health)
{
	healthMax = health;
}

public void SetDamage(int min, int max)
{
	damageMin = min;
	damageMax = max;
}

public void SetDamage(int damage)
{
	damageMin = damage;
	damageMax = damage;
}

public void HealHealth(int h)
{
	float oldHealth = health;
	h += health;
	// Healing is capped at healthMax, and reaching full health hides the bar. The manager gets the
	// amount actually restored. For example, 90/100 healed by 25 reports 10.
	if (h >= healthMax)
	{
		h = healthMax;
		if (healthBar != null)
		{
			healthBar.gameObject.SetActive(false);
		}
	}
	health = h;
	gameManager.OnAllyRegen(Mathf.FloorToInt(health - oldHealth));
	
}

public virtual int GetDamageMin()
{
	return damageMin;
}

public virtual int GetDamageMax()
{
	return damageMax;
}

public void SetArmor(int armor)
{
	this.armor = armor;
}

public int GetArmor()
{
	return armor;
}

public int GetResist()
{
	return resist;
}

public void SetResist(int resit)
{
	this.resist = resit;
}

public Transform GetModel()
{
	return model;
}

public void SetRange(int range)
{
	this.range = range;
}

public void SetSeeRange(int range)
{
	seeRange = range;
}

public void SetLive(int live)
{
	this.live = live;
}

public void SetBounty(int bounty)
{
	this.bounty = bounty;
}

public int GetHealth()
{
	return health;
}

public int GetSpeed()
{
	return speed;
}

public void SetSpeed(int speed)
{
	this.speed = speed;
}

public int GetRange()
{
	return range;
}

public int GetBounty()
{
	return bounty;
}

public int GetLive()
{
	return live;
}

public void SetTarget(Unit target)
{
	// A target switches the unit to ATTACK; null returns it to IDLE.
	this.target = target;
	if (target != null)
	{
		SetStatus(ATTACK);
	}
	else
	{
		SetStatus(IDLE);
	}
}

public Unit GetTarget()
{
	return target;
}

public bool IsFly()
{
	return fly;
}

public void SetAttackGround(bool attack)
{
	this.attackGround = attack;
}

public void SetAttackAir(bool attack)
{
	this.attackAir = attack;
}

public void SetRof(float rof)
{
	this.rof = rof;
}

public float GetRof()
{
	return rof;
}

public bool IsBoss()
{
	return boss;
}

public void SetAoe(int aoe)
{
	this.aoe = aoe;
}

public int GetAoe()
{
	return aoe;
}

public float GetHealthRate()
{
	return healthRate;
}

public void SetHealthRate(float healthRate)
{
	this.healthRate = healthRate;
}

public bool IsDied()
{
	return died;
}

public void SetBuffUnit(Buff buffUnit)
{
	// A non-null value marks the unit as buffed. Buff checks it to avoid stacking.
	this.buffUnit = buffUnit;
}

public Buff GetBuffUnit()
{
	return buffUnit;
}

public void SetProtectUnit(Protect protectUnit)
{
	// While set, OnAttacked ignores all damage. The "Protect" child effect is created once under
	// the model, sized to the collider's largest side, and afterwards only toggled on or off.
	this.protectUnit = protectUnit;
	
	Transform protectModel = model.transform.FindChild("Protect");
	if (protectUnit != null)
	{
		if (protectModel != null)
		{
			protectModel.gameObject.SetActive(true);
		}
		else
		{
			GameObject protectParticle = GameObject.Instantiate(GameManager.GetParticlePrefabs("Protect")) as GameObject;
			protectParticle.name = "Protect";
			protectParticle.transform.parent = model.transform;
			protectParticle.transform.localPosition = boxCollider.center;
			
			ParticleSystem ps = protectParticle.GetComponent<ParticleSystem>();
			ps.startSize = Mathf.Max(new float[] {boxCollider.size.x, boxCollider.size.y, boxCollider.size.z});
			ps.Play();
		}
	}
	else
	{
		if (protectModel != null && protectModel.gameObject.activeSelf)
		{
			protectModel.gameObject.SetActive(false);
		}
	}
}

public Protect GetProtectUnit()
{
	return protectUnit;
}

public float GetSize()
{
	return size;
}

public virtual void OnMouseDown()
{
	// Unity calls this when the collider is clicked. It makes this unit the focus.
	gameManager.SetFocusUnit(this);
}



public void OnMouseDrag()
{
	
}



public virtual void OnMouseUp()
{
	// Releasing the click reports it to the manager.
	gameManager.OnUnitClick(this);
}

public void PlaySound(string action)
{
	string audioName = GetAudioName(action);
	if (audioName == null)
	{
		return;
	}
	
	gameManager.PlaySound(audioName, transform.position);
}

public string GetAudioName(string action)
{
	// Units without a sound config play nothing.
	if (soundConfig == null)
	{
		return null;
	}
	
	// The action key must exist in soundConfig, because the dictionary indexer throws on a missing
	// key. With several clips listed, one is picked at random and prefixed with the path.
	List<object> actions = soundConfig[action] as List<object>;
	string path = (string)soundConfig["path"];
	if (actions.Count == 1)
	{
		return path + (string)actions[0];
	}
	
	return path + (string)actions[UnityEngine.Random.Range(0, actions.Count)];
}
}
