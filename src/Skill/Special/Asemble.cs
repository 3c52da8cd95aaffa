/*
 * Keeps a single OAM ally unit alive for a tower once the special has a level. Update counts
 * productTime down while no unit exists, spawns one, and resets the timer to reload. Because
 * productTime starts at zero, the first unit appears on the first frame with a level above zero.
 * UpdateLevel loads damage, health, reload and OAM range for the level and rescales a live unit.
 * SetSpawnPoint moves the rally point, and destroying this object also destroys the unit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Asemble : SpecialSkill
{
    Tower tower;
    protected int damageMin = 0;
    protected int damageMax = 0;
    protected int reload = 0;
    protected int health = 0;
    protected GameManager gameManager;
    protected float productTime;
    protected string unitName = "OAM";
    public bool movingFlag = false;
    public AllyUnit unit;
    Vector3 spawnPoint;
    int rangeOAM;

    public override void Start()
    {
        tower = GetComponent<Tower>();
        gameManager = tower.GetGameManager();

        spawnPoint = gameManager.GetMap().GetClosestPointInPath(transform.position);
    }


    public override void Update()
    {
        // A destroyed unit compares equal to null in Unity, so a dead unit is replaced after
        // reload seconds.
        if (unit == null && level > 0)
        {
            productTime -= Time.deltaTime;
            if (productTime < 0)
            {
                ProductUnit();
                productTime = reload;
            }
        }
    }

    void ProductUnit()
    {
        GameObject barrackUnit = Instantiate(GameManager.GetPrefabs(unitName), transform.position, Quaternion.identity) as GameObject;
        AllyUnit unit = barrackUnit.GetComponent<AllyUnit>();
        barrackUnit.name = unitName;
        unit.SetMoveRange(Unit.MOVE_RANGE);
        unit.SetSpawnPosition(spawnPoint);

        unit.transform.parent = gameManager.allyGroup;
        // The field keeps the spawned unit; the local of the same name is the one configured
        // above.
        this.unit = unit;

        unit.PlaySound("ready");

        StartCoroutine(UpdateUnitConfig(unit));

        gameManager.OnProductOAM();
    }

    IEnumerator UpdateUnitConfig(AllyUnit unit)
    {
        //wait for ally unit init
        yield return new WaitForSeconds(0.01f);

        unit.SetHealthMax(health);
        unit.SetHealth(health);
        unit.SetDamage(damageMin, damageMax);
    }

    protected override void UpdateLevel()
    {
        Dictionary<string, object> towerConfig = tower.GetConfig();
        Dictionary<string, object> special = towerConfig["special"] as Dictionary<string, object>;
        List<object> skillDetail = special[skillName] as List<object>;

        if (level > skillDetail.Count || level <= 0)
        {
            return;
        }

        Dictionary<string, object> config = skillDetail[level - 1] as Dictionary<string, object>;
        List<object> damage = config["damage"] as List<object>;

        damageMin = (int)((long)damage[0]);
        damageMax = (int)((long)damage[1]);

        health = (int)((long)config["health"]);
        reload = (int)((long)config["reload"]);
        rangeOAM = (int)((long)config["rangeoam"]);

        if (unit != null)
        {
            // The health fraction is kept when max health changes: 30 of 60 with a new health of
            // 80 becomes 40. SetHealth runs before SetHealthMax.
            unit.SetHealth((int)((unit.GetHealth() * 1.0f / unit.GetHealthMax()) * 1.0f * health));
            unit.SetHealthMax(health);
            unit.SetDamage(damageMin, damageMax);
        }
    }

    public void SetSpawnPoint(Vector3 spawPoint)
    {
        spawnPoint = spawPoint;
        if (unit != null)
        {
            unit.SetSpawnPosition(spawnPoint);
            unit.PlaySound("move");
        }
    }

    public void OnDestroy()
    {
        if (unit != null)
        {
            unit.DestroySelf();
        }
    }

    public Tower GetTower()
    {
        return tower;
    }

    public int GetRangeOAM()
    {
        return rangeOAM;
    }

    public void ShowMoveRange()
    {
        Transform ring = gameManager.selectRing.transform;
        ring.gameObject.SetActive(true);
        ring.position = transform.position + new Vector3(0, 2, 0);
        // The ring is scaled on x and z by rangeOAM / RANGE_RATE * 100, and movingFlag is set.
        ring.localScale = new Vector3(((float)rangeOAM / Building.RANGE_RATE) * 100, 1, ((float)rangeOAM / Building.RANGE_RATE) * 100);
        movingFlag = true;
    }

}
