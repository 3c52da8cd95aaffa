/*
 * Summons a pair of timed ally units at a chosen point. Start first applies the saved tech-tree
 * upgrades to recharge and to the unit stats, then calls base Start, so the first cooldown already
 * uses the upgraded recharge. Use runs the base cooldown and sound and spawns the units with those
 * stats. It also plays a particle that is created once, reused on later uses, and hidden two
 * seconds after each use.
 */
using System.Collections.Generic;
using UnityEngine;

public class SockTroop : Skill
{
    protected int unitCount = 2;
    protected string unitName = SHOK_TROOP;
    protected int lifeTime = 17;
    protected int health = 30;
    protected int damageMin = 1;
    protected int damageMax = 2;
    protected int range = 10;
    protected float rof = 1;
    protected int armor = 0;
    protected int speed = 10;
    protected bool attackGround = true;
    protected bool attackAir = false;
    GameObject particleShocktroop;

    public override void Start()
    {
        UpdateTechTreeConfig();

        base.Start();
    }

    private void UpdateTechTreeConfig()
    {
        string upgradeTech = "shocktroop";
        // This is the recharge when no upgrade entry overrides it, including when no save data is
        // loaded.
        recharge = 17;
        List<object> list = UnitConfig.GetUpgradeConfig(upgradeTech);
        bool isLock = false;

        if (MapSelect.gameData == null)
        {
            return;
        }
        // The value at index 4 of the saved upgrades is compared against each level index, and
        // every level below it is applied.
        int[] temp = MapSelect.gameData.upgrades;
        int i;
        // Levels apply in order, and each overwrites only the keys it contains, so the result is
        // cumulative. With temp[4] = 2, list[0] and then list[1] are applied and the loop stops at
        // i = 2; with temp[4] at or above MAX_LEVEL, every level is applied.
        for(i=0;i< TechTree.MAX_LEVEL; i++)
        {
            isLock = i < temp[4];

            if (isLock == false)
            {
                break;
            }
            else
            {
                Dictionary<string, object> techConfig = list[i] as Dictionary<string, object>;
                if (techConfig.ContainsKey("recharge"))
                {
                    // Config numbers arrive boxed as long, so they are unboxed to long before
                    // being narrowed to int.
                    recharge = (int)((long)techConfig["recharge"]);
                }
                if (techConfig.ContainsKey("hp"))
                {
                    health = (int)((long)techConfig["hp"]);
                }
                if (techConfig.ContainsKey("damageMin"))
                {
                    damageMin = (int)((long)techConfig["damageMin"]);
                }
                if (techConfig.ContainsKey("damageMax"))
                {
                    damageMax = (int)((long)techConfig["damageMax"]);
                }
                if (techConfig.ContainsKey("armor"))
                {
                    armor = (int)((long)techConfig["armor"]);                    
                }
                Dictionary<string, object> attack = techConfig["attack"] as Dictionary<string, object>;
                if (attack != null)
                {
                    attackGround = (bool)attack["ground"];
                    attackAir = (bool)attack["air"];
                }
            }
        }

        // i is 0 only when no level was applied. The entry at index MAX_LEVEL, one past the
        // upgrade levels, then supplies the stats, so the list needs MAX_LEVEL + 1 entries.
        if (i == 0)
        {
            Dictionary<string, object> techConfig = list[TechTree.MAX_LEVEL] as Dictionary<string, object>;
            if (techConfig.ContainsKey("recharge"))
            {
                recharge = (int)((long)techConfig["recharge"]);
            }
            if (techConfig.ContainsKey("hp"))
            {
                health = (int)((long)techConfig["hp"]);
            }
            if (techConfig.ContainsKey("damageMin"))
            {
                damageMin = (int)((long)techConfig["damageMin"]);
            }
            if (techConfig.ContainsKey("damageMax"))
            {
                damageMax = (int)((long)techConfig["damageMax"]);
            }
            if (techConfig.ContainsKey("armor"))
            {
                armor = (int)((long)techConfig["armor"]);
            }
            Dictionary<string, object> attack = techConfig["attack"] as Dictionary<string, object>;
            if (attack != null)
            {
                attackGround = (bool)attack["ground"];
                attackAir = (bool)attack["air"];
            }
        }
    }

    public override void Update()
    {
        base.Update();
    }

    public override void Use(Vector3 point)
    {
        base.Use(point);
        SpawnAllyUnits(point);

        // The particle is created on first use and reused afterwards.
        if (particleShocktroop == null)
        {
            particleShocktroop = Instantiate(GameManager.GetParticlePrefabs("SkillShocktroop")) as GameObject;
        }
        else
        {
            particleShocktroop.SetActive(true);
        }
        particleShocktroop.transform.position = point;
        particleShocktroop.GetComponentInChildren<ParticleSystem>().Play(true);

        StartCoroutine(InactiveParticle(particleShocktroop, 2));
    }

    public void SpawnAllyUnits(Vector3 point)
    {
        for (int i = 0; i < unitCount; i++)
        {
            GameObject barrackUnit = Instantiate(GameManager.GetPrefabs(unitName), point, Quaternion.identity) as GameObject;
            SkillAllyUnit unit = barrackUnit.GetComponent<SkillAllyUnit>();
            barrackUnit.name = unitName;
            unit.SetHealth(health);
            unit.SetHealthMax(health);
            unit.SetDamage(damageMin, damageMax);
            unit.SetArmor(armor);
            // With the default of 17, SkillAllyUnit destroys each unit after 17 seconds.
            unit.lifeTime = lifeTime;

            unit.SetRange(range);
            // The see range is 5 beyond the attack range, giving 15 with the defaults.
            unit.SetSeeRange(range + 5);
            unit.SetSpeed(speed);
            unit.SetRof(rof);

            unit.SetAttackGround(attackGround);
            unit.SetAttackAir(attackAir);

            unit.SetMoveRange(Unit.MOVE_RANGE);
            unit.SetOriginPoint(point);
            // The offsets are (i - 0.5) * 4 on x and z, which places two units at (-2, 0, -2) and
            // (2, 0, 2) around the point.
            unit.SetSpawnPosition(point + new Vector3((i - 0.5f) * 4, 0, (i - 0.5f) * 4));
            unit.transform.parent = gameManager.allyGroup;
        }
    }

}
