/*
 * Runs a tower's targeting and firing, and builds the tower's stats from config. Start applies the
 * player's tech-tree upgrades first, then the tower's own config, so the upgrade range bonus is
 * included in range. Start also collects the attack and stun particles and the animation clip
 * names. Each frame, Update counts down the fire timer, pauses while a stun lock is active, scans
 * for a target every 0.2 s, turns the rotating joint toward it, and calls Fire once the timer and
 * aim allow. Fire plays the effects and damages the main target, plus extra enemies when
 * targetCount is above 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Tower : Building
{
    /// <summary>
    /// These are indexes into animNames, in the order Start reads the clips from the Animation
    /// component.
    /// </summary>
    public const int IDLE = 0;
    public const int ATTACK = 1;

    public Transform rotateJnt;

    protected int damageMin;
    protected int damageMax;

    protected int damageType;
    protected float rof;
    protected int aoe;
    protected bool attackGround;
    protected bool attackAir;
    /// <summary>
    /// Seconds left until the next shot. Reset to 1/rof after each shot.
    /// </summary>
    protected float fireTime;
    protected float fireDelay;
    public string displayName;
    public Unit target;
    public int bonusGold;
    protected int bonusRange;
    public int bonusDamagePhysic;
    public int bonusDamage;
    protected int bonusCost;
    public int damageCreate;
	public int destroyArmor;
    protected int buildCost;
    protected int specialCost;
    public int stunRate;
    public int stunTime;
    public int slowRate;
    public int slowTime;
    public int slowSpeed;
    public int burnDamage;
    public int burnTime;
    public int multiTargetDamage;
    /// <summary>
    /// Seconds until the next target scan.
    /// </summary>
    protected float findTargetTime;
    /// <summary>
    /// Seconds of stun lock remaining. While it is positive, Update skips targeting and firing.
    /// </summary>
    float lockTime;
    protected GameObject stunParticle;
    public int weaken;
    public int targetCount = 1;
    int bulletType;
    protected string[] animNames;

    protected List<ParticleSystem> attackParticles = new List<ParticleSystem>();
    public Quaternion oldRotation = Quaternion.identity;

	public Vector3 attackPostion;

    // Use this for initialization
    public virtual void Start()
    {
        base.Start();
        if (rotateJnt != null)
        {
            // A saved rotation is restored when one is set. Otherwise the turret faces the nearest
            // path point, with a 90° Y correction for the model's axis.
            if (oldRotation != Quaternion.identity)
            {
                rotateJnt.transform.localRotation = oldRotation;
            }
            else
            {
                rotateJnt.LookAt(gameManager.GetMap().GetClosestPointInPath(transform.position));
                rotateJnt.Rotate(new Vector3(0, 90, 0));
            }
        }

        ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in list)
        {
            ps.playOnAwake = false;
            if (ps.name == "attack")
            {
                attackParticles.Add(ps);
				attackPostion = ps.transform.position;
            }

            // The stun particle is played once and then hidden. SetLock later shows it and plays
            // it again.
            if (ps.name == "Stun")
            {
                stunParticle = ps.gameObject;
                ps.Play();
                stunParticle.SetActive(false);
                ps.playOnAwake = true;
            }
        }

		// This must run before UpdateTowerConfig, which adds bonusRange to the config range.
		UpdateUpgradeConfig();

		UpdateTowerConfig();

		// The fog of war is revealed 10 units beyond the attack range.
		fogOfWarRevealer.radius = range + 10;
        findTargetTime = 0;
        animNames = new string[animation.GetClipCount()];
        int i = 0;
        foreach (AnimationState state in animation)
        {
            animNames[i] = state.name;
            i++;
        }

        PlaySound("build");
        EasyAnalytics.Instance.sendEventWith("build tower", name, string.Empty, 0);
    }

    public override void OnMouseUp()
    {
        if (mouseDown)
        {
            rangeRing.gameObject.SetActive(true);
            rangeRing.position = transform.position + new Vector3(0, 2, 0);
            // The ring's scale is computed from range via RANGE_RATE and then multiplied by 100.
            rangeRing.localScale = new Vector3(range / RANGE_RATE * 100, 1, range / RANGE_RATE * 100);
        }
        base.OnMouseUp();
    }

    void UpdateTowerConfig()
    {
        config = UnitConfig.GetTowerConfig(name);
        // If there is no tower config, the stats keep their previous values and no skills are
        // added.
        if(config != null && config.ContainsKey("sound"))
        {
            soundConfig = config["sound"] as Dictionary<string, object>;
        }
        if (config == null)
        {
            return;
        }

        Dictionary<string, object> display = UnitConfig.GetTowerDisplay(name);

        displayName = display["name"] as string;
        
        damageMin = UnitConfig.GetTowerDamageMin(name);
        damageMax = UnitConfig.GetTowerDamageMax(name);
        range = UnitConfig.GetTowerRange(name) + this.bonusRange;
        rof = UnitConfig.GetTowerRof(name);
        aoe = UnitConfig.GetTowerAoe(name);
        attackGround = UnitConfig.IsTowerAttackGround(name);
        attackAir = UnitConfig.IsTowerAttackAir(name);
        damageType = UnitConfig.GetTowerDamageType(name);
        targetCount = UnitConfig.GetTowerTargetCount(name);
        weaken = UnitConfig.GetTowerWeaken(name);
        bulletType = UnitConfig.GetTowerBulletType(name);
        
        // The first shot waits one full period. For example, rof 2 means 0.5 s.
        fireTime = 1 / rof;

        // One component is added per key of the "special" table, using the key as the component
        // type name. The key is also stored as skillName, so skills such as Teleport can look up
        // their own per-level settings.
        if (config.ContainsKey("special"))
        {
            Dictionary<string, object> specialConfig = config["special"] as Dictionary<string, object>;
            string[] strs = new string[specialConfig.Count];
            specialConfig.Keys.CopyTo(strs, 0);
            specialSkills = new SpecialSkill[strs.Length];
            int num = 0;
            foreach (string str in strs)
            {
                SpecialSkill skill = gameObject.AddComponent(str) as SpecialSkill;
                skill.skillName = str;
                specialSkills[num] = skill;
                num++;
            }
        }
    }

    string GetTechName()
    {
        if (buildingType == Building.BUILDING_RANGED)
        {
            return "ranged";
        }
        else if (buildingType == Building.BUILDING_ENERGY)
        {
            return "energy";
        }
        else if (buildingType == Building.BUILDING_ARTILLERY)
        {
            return "artillery";
        }
        // Any other building type has no tech name.
        return null;
    }

    void UpdateUpgradeConfig()
    {
        string techName = GetTechName();

		if(MapSelect.gameData == null)
		{
			return;
		}
		int[] upgradeTree = MapSelect.gameData.upgrades;
        List<object> configs = UnitConfig.GetUpgradeConfig(techName);
        // This applies every upgrade level the player has unlocked for this tower's tech, in
        // order. Most values are overwritten by later levels, but range bonuses add up. The build
        // and special costs are also written into the shared UnitConfig tables for that tech.
        for (int i = 0; i < TechTree.MAX_LEVEL; i++)
        {
            bool trigger = i < upgradeTree[UnitConfig.GetTechIdByName(techName)];
            if (!trigger)
            {
                break;
            }
            Dictionary<string, object> level2 = configs[i] as Dictionary<string, object>;
            if (level2.ContainsKey("gold"))
            {
                bonusGold = (int)(long)level2["gold"];
            }
            if (level2.ContainsKey("range"))
            {
                bonusRange += (int)(long)level2["range"];
            }
            if (level2.ContainsKey("damagephysic"))
            {
                bonusDamagePhysic = (int)(long)level2["damagephysic"];
            }
            if (level2.ContainsKey("damagecreate"))
            {
                damageCreate = (int)(long)level2["damagecreate"];
            }
            if(level2.ContainsKey("destroyarmor"))
            {
                destroyArmor = (int)(long)level2["destroyarmor"];
            }

            if (level2.ContainsKey("buildcost"))
            {
                buildCost = (int)(long)level2["buildcost"];
                UnitConfig.buildCost[techName] = buildCost;
            }
            if (level2.ContainsKey("specialcost"))
            {
                specialCost = (int)(long)level2["specialcost"];
                UnitConfig.specialCost[techName] = specialCost;
            }
            if (level2.ContainsKey("stun"))
            {
                stunRate = (int)(long)level2["stun"];
                // Stun and slow levels read their duration from the same "time" key.
                stunTime = (int)(long)level2["time"];
            }
            if (level2.ContainsKey("slow"))
            {
                slowRate = (int)(long)level2["slow"];
                slowTime = (int)(long)level2["time"];
                slowSpeed = (int)(long)level2["speed"];
            }
        }
    }

    // Update is called once per frame
    public virtual void Update()
    {
        if (fireTime > 0)
        {
            fireTime -= UnityEngine.Time.deltaTime;
        }

        // Idle plays once more than 0.5 s has passed since the last shot, or when the timer has
        // run out. For example, with rof 2 the threshold is 0, so idle plays when fireTime is at
        // or below 0.
        if (fireTime < 1 / rof - 0.5f ||
            fireTime <= 0)
        {
            animation.Play(animNames[IDLE]);
        }

        if (lockTime > 0)
        {
            lockTime -= UnityEngine.Time.deltaTime;
            if (lockTime <= 0)
            {
                stunParticle.SetActive(false);
            }
            return;
        }

        if (target == null)
        {
            if (fireTime < 1 / rof - 0.5f ||
                fireTime <= 0)
            {
                animation.Play(animNames[IDLE]);
            }
            findTargetTime -= UnityEngine.Time.deltaTime;
            if (findTargetTime <= 0)
            {
                Collider[] cols = Physics.OverlapSphere(transform.position, range, gameManager.enemyLayer.value);
                // The scan goes from the end of the collider array and stops at the first shown
                // enemy this tower can hit, depending on whether it flies.
                for (int i = cols.Length - 1; i >= 0; i--)
                {
                    Collider col = cols[i];
                    Enemy e = col.gameObject.GetComponent<Enemy>();
                    if (e != null && e.IsShowed())
                    {
                        if (attackGround && !e.IsFly() ||
                            attackAir && e.IsFly())
                        {
                            target = e;
                            findTargetTime = 0.0f;
                            break;
                        }
                    }
                }
                // The next scan waits 0.2 s, whether or not a target was found.
                findTargetTime = 0.2f;
            }
        }
        else
        {
            float dist = Vector3.Distance(target.transform.position, transform.position);
            // The range is widened by half the target's size. A target that leaves this range or
            // stops being shown is dropped, and a rescan happens at once.
            if (dist <= range + target.GetSize() / 2 && ((Enemy)target).IsShowed())
            {
                Vector3 targetDir = target.transform.position - transform.position;
                Vector3 targetRot = Quaternion.LookRotation(targetDir).eulerAngles + new Vector3(0, 90, 0);
                float deltaRot = 0;
                if (rotateJnt != null)
                {
                    // The turret does not turn during the first 0.2 s after a shot.
                    if (fireTime < 1 / rof - 0.2f)
                    {
                        rotateJnt.transform.rotation = Quaternion.Slerp(rotateJnt.transform.rotation, Quaternion.Euler(targetRot), 30.0f * Time.deltaTime);
                    }
                    // The remainder of the Y difference is taken modulo 360, so the result lies
                    // between -360 and 360.
                    deltaRot = (targetRot - rotateJnt.transform.rotation.eulerAngles).y % 360;
                }
                
                if (fireTime <= 0)
                {
                    // A shot is fired only when the turret is within 5° of the target. Values
                    // above 355 count as aligned because they wrap around.
                    if (deltaRot < 5 && deltaRot > -5 ||
                        deltaRot > 355)
                    {
                        Fire();
                        fireTime = 1.0f / rof;
                        animation.Play(animNames[ATTACK]);
                    }
                }
            }
            else
            {
                target = null;
                findTargetTime = 0;
            }
        }
    }

    void CreateParticle(Vector3 pos1, Vector3 pos2)
    {
        GameObject attackObj = Instantiate(GameManager.GetParticlePrefabs("SkillOvercharge")) as GameObject;
        attackObj.transform.position = pos1;
        ParticleSystem attackRender = attackObj.GetComponent<ParticleSystem>();
        ParticleSystemRenderer render = attackRender.renderer as ParticleSystemRenderer;

        attackObj.transform.LookAt(pos2);
        attackObj.transform.Rotate(new Vector3(180, 0, 0));
        // The beam's length scale stretches the particle from pos1 to pos2, relative to the
        // particle's start size.
        render.lengthScale = Vector3.Distance(pos1, pos2) / attackRender.startSize;
        Destroy(attackObj, 0.5f);
    }

    void Fire()
    {
        if (attackParticles != null)
        {
            foreach (ParticleSystem ps in attackParticles)
            {
                // Beam particles are aimed at the top centre of the target's box collider and
                // stretched to reach it.
                if(bulletType == UnitConfig.BULLET_BEEM)
                {
                    BoxCollider boxCollider = target.GetBoxCollider();
                    Vector3 endPos = target.transform.position + boxCollider.center + new Vector3(0.0f, boxCollider.size.y / 2, 0.0f);
                    ParticleSystemRenderer render = ps.renderer as ParticleSystemRenderer;
                    
                    ps.transform.LookAt(endPos);
                    ps.transform.Rotate(new Vector3(180, 0, 0));
                    render.lengthScale = Vector3.Distance(transform.position, endPos) / ps.startSize;
                }
                ps.Simulate(0);
                ps.Play();
            }
        }
        PlaySound("attack");
        target.OnAttacked(this);

        if (buildingType == Building.BUILDING_ARTILLERY && aoe > 0 &&
            !target.IsFly())
        {
            GameObject attackObj = Instantiate(GameManager.GetParticlePrefabs("MortarImp")) as GameObject;
            attackObj.transform.position = target.transform.position + new Vector3(0, 1, 0);
            Destroy(attackObj, 4.0f);
        }

        // Extra targets are other shown enemies in range that this tower can hit. The first three
        // get a full attack, and the rest take multiTargetDamage percent of a random damage roll.
        // For example, with targetCount 5, extras 0–2 are attacked in full, extra 3 takes reduced
        // damage, and the loop stops when count reaches 4.
        if (targetCount > 1)
        {
            Collider[] cols = Physics.OverlapSphere(transform.position, range, gameManager.enemyLayer.value);
            int count = 0;
            foreach (Collider col in cols)
            {
                Enemy e = col.gameObject.GetComponent<Enemy>();
                if (e != null && e != target && e.IsShowed())
                {
                    if (attackGround && !e.IsFly() ||
                        attackAir && e.IsFly())
                    {
                        // A chain effect is drawn from the main target to each extra target.
                        CreateParticle(target.transform.position, e.transform.position);
                        if (count <= 2)
                        {
                            e.OnAttacked(this);
                        }
                        else
                        {
                            e.OnAttacked((int)(UnityEngine.Random.Range(damageMin, damageMax + 1) * multiTargetDamage / 100.0f), 1);	
                        }
                        count++;
                        if (count == targetCount - 1)
                        {
                            break;
                        }
                    }
                }
            }
        }
    }

    public void SetDamage(int min, int max)
    {
        damageMin = min;
        damageMax = max;
    }

    public int GetDamageMin()
    {
        return damageMin;
    }

    public int GetDamageMax()
    {
        return damageMax;
    }

    public int GetDamageType()
    {
        return damageType;
    }

    public int GetAoe()
    {
        return aoe;
    }

    public void SetRof(float rof)
    {
        this.rof = rof;
    }

    public Unit GetTarget()
    {
        return target;
    }

    public void SetLock(int time)
    {
        // Callers pass whole seconds. This also requires a child particle named "Stun" to have
        // been found in Start.
        lockTime = time;
        stunParticle.SetActive(true);
        stunParticle.particleSystem.Play();
    }

    public float GetRof()
    {
        return rof;
    }

    public override void SellSelf()
    {
        // An attached Asemble component is shut down before the sale runs.
        Asemble asemble = gameObject.GetComponent<Asemble>();
        if (asemble != null)
        {
            asemble.OnDestroy();
        }
        base.SellSelf();
    }
}
