/*
 * Building that keeps up to three allied units on the nearest path point. Start builds a triangle
 * formation, loads the barrack config, then applies tech-tree bonuses and adopts any units handed
 * over by OnUpgradeSelf. Each frame SpawnUnits runs a respawn countdown for every empty slot and
 * spawns a unit when it reaches zero. The spawn point can be moved with SetSpawnPoint followed by
 * UpdateSpawnPoint, and disabling or selling the barrack hides or destroys its units.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Barrack : Building {
	public static int MAX_UNIT_COUNT = 3;
	public static int DELTA_POS = 3;
	protected int respawnTime = 10;
	protected string unitName;
	protected int unitCount;
	protected Vector3 spawnPoint;
	/// <summary>
	/// Offset of each unit from the spawn point. Together the offsets form a triangle around that
	/// point.
	/// </summary>
	protected Vector3[] deltaPos = new Vector3[MAX_UNIT_COUNT];
	protected float spawTime;
	protected AllyUnit[] units;
	protected AllyUnit[] oldUnits;
	public bool movingFlag = false;
	protected float[] slots;
	public string displayName;
	public int bonusHealth = 0;
	public int bonusArmor = 0;
	public int bonusSpawnTime = 0;
	public float bonusRof = 0;
	private bool inited = false;
	public override void Start () {
		base.Start ();
		units = new AllyUnit[MAX_UNIT_COUNT];
		slots = new float[MAX_UNIT_COUNT];
		for (int i = 0;i < MAX_UNIT_COUNT; i++){
			// Initial countdowns of 0, 0.5 and 1 seconds make the first squad appear one unit
			// after another.
			slots[i] = i*0.5f;
			if (i == 1){
				deltaPos[i] = new Vector3(0, 0, -DELTA_POS);
			}else{
				// The integer product 6 is divided by √3. This gives (3.46, 0, 1.73) for i=0 and
				// (-3.46, 0, 1.73) for i=2, opposite (0, 0, -3) for i=1.
				deltaPos[i] = new Vector3( (1-i)*DELTA_POS*2/Mathf.Sqrt(3), 0, DELTA_POS/Mathf.Sqrt(3));
			}
		}
		// A zero vector means no point was set through SetSpawnPoint before Start, so the nearest
		// path point is used.
		if (spawnPoint == Vector3.zero){
			spawnPoint = gameManager.GetMap().GetClosestPointInPath(transform.position);
		}
		// The config must load before the tech tree, because it sets the base respawnTime that the
		// tech bonuses then reduce.
		UpdateBarrackConfig();
		UpdateTechTree();
		// Units handed over by the previous barrack are upgraded in place rather than respawned.
		if (oldUnits != null){
			for (int i = 0; i < MAX_UNIT_COUNT; i++){
				if (oldUnits[i] != null){
					AllyUnit oldUnit = oldUnits[i];
					units[i] = oldUnit.UpgradeUnit(unitName) as AllyUnit;
					units[i].SetSplash(GetComponent<Splash>());
					units[i].SetBarrack (this);
					units[i].SetHighAim(GetComponent<HighAim>());
					units[i].SetEntanglement(GetComponent<Entanglement>());
					units[i].SetDualWield(GetComponent<DualWield>());
				}
				// Every slot, filled or empty, restarts its countdown at the full respawn time
				// after an upgrade.
				slots[i] = respawnTime;
			}
			oldUnits = null;
		}
		PlaySound("build");
		fogOfWarRevealer.radius = RANGE_FOG;
		inited = true;

		EasyAnalytics.Instance.sendEventWith("build tower", name, string.Empty, 0);
	}

	/// <summary>
	/// Hides each unit, and clears an enemy's target when that target points back at the unit.
	/// </summary>
	public override void OnDisable(){
		if (units == null){
			return;
		}
		for (int i = 0; i < MAX_UNIT_COUNT; i++){
			if (units[i] != null){
				units[i].gameObject.SetActive(false);
				if (units[i].target != null &&units[i].target.GetTarget() == units[i]){
					units[i].target.SetTarget(null);
				}
			}
		}
	}	
	public void OnEnable(){
		// OnEnable also runs before Start on first activation, when units do not exist yet.
		if (!inited){
			return;
		}
		for (int i = 0; i < MAX_UNIT_COUNT; i++){
			if (units[i] != null){
				units[i].gameObject.SetActive(true);
			}
		}
	}
	/// <summary>
	/// Applies the first N tier entries, where N is the player's barrack upgrade level. Later tiers
	/// overwrite health, armor and rate of fire, while respawn reductions add up, with a floor of
	/// 0. For example, 10 seconds with cuts of 2 and 3 gives 5.
	/// </summary>
	private void UpdateTechTree(){
		string buildingType = "barrack";
		if (MapSelect.gameData == null){
			return;
		}
		int[] upgradeLevels = MapSelect.gameData.upgrades;
		List<object> towerUpgradeConfig = UnitConfig.GetUpgradeConfig(buildingType);
		for (int i = 0; i < TechTree.MAX_LEVEL; i++){
			bool useTech = i < upgradeLevels[UnitConfig.GetTechIdByName(buildingType)];
			if (!useTech){
				break;
			}
			Dictionary<string, object> upgradeConfig = towerUpgradeConfig[i] as Dictionary<string, object>;
			if (upgradeConfig.ContainsKey("health")){
				// Config numbers are unboxed as long before being narrowed to int.
				bonusHealth = (int)((long)upgradeConfig["health"]);
			}
			if (upgradeConfig.ContainsKey("armor")){
				bonusArmor = (int)((long)upgradeConfig["armor"]);
			}
			if (upgradeConfig.ContainsKey("rof")){
				bonusRof = (int)((long)upgradeConfig["rof"]);
			}
			if (upgradeConfig.ContainsKey("respawn")){
				respawnTime -= (int)((long)upgradeConfig["respawn"]);
				if (respawnTime < 0){
					respawnTime = 0;
				}
			}
		}
	}

	private void UpdateBarrackConfig(){
		// The config is looked up by the GameObject's name. Without a config, the current fields
		// stay as they are.
		config = UnitConfig.GetBarrackConfig(name);
		if (config == null){
			return;
		}
		Dictionary<string, object> display = UnitConfig.GetBarrackDisplay(name);
		displayName = display["name"] as string;
		if (config.ContainsKey("sound")){
			soundConfig = config["sound"] as Dictionary<string, object>;
		}
		unitName = UnitConfig.GetBarrackUnit(name);
		respawnTime = UnitConfig.GetBarrackRespawn(name);
		range = UnitConfig.GetBarrackRange(name);
		// Each key under "special" is added as a component by type name, and the result is stored
		// as a SpecialSkill.
		if (config.ContainsKey("special")){
			Dictionary<string, object> specials = config["special"] as Dictionary<string, object>;
			String[] skillNames = new String[specials.Count];
			specials.Keys.CopyTo(skillNames, 0);
			specialSkills = new SpecialSkill[skillNames.Length];
			int index = 0;
			foreach (string skill in skillNames){
				SpecialSkill newSkill = this.gameObject.AddComponent(skill) as SpecialSkill;
				newSkill.skillName =  skill;
				specialSkills[index] = newSkill;
				index++;
			}
		}
	}
	
	public override void Update () {
		if (!enabled){
			return;
		}
		SpawnUnits ();
	}
	
	/// <summary>
	/// While a slot holds a unit, its timer is held at respawnTime. Once the unit is gone, which
	/// Unity's == null also reports for destroyed objects, the timer counts down and a new unit
	/// spawns at 0 or below. Only the first unit spawned in a frame plays the ready sound.
	/// </summary>
	public void SpawnUnits () {
		float dt = Time.deltaTime;
		bool firstFlag =true;
		for (int i = 0; i < MAX_UNIT_COUNT; i++){
			if (units[i] == null){
				if (slots[i] <= 0){
					AllyUnit newUnit = SpawUnit();
					newUnit.name = unitName;
					units[i] = newUnit;
					units[i].bonusRof = bonusRof;
					units[i].bonusArmor = bonusArmor;
					units[i].bonusHealth = bonusHealth;
					units[i].SetSplash(GetComponent<Splash>());
					units[i].SetHighAim(GetComponent<HighAim>());
					units[i].SetEntanglement(GetComponent<Entanglement>());
					units[i].SetDualWield(GetComponent<DualWield>());
					Vector3 newPos = spawnPoint + deltaPos[i];
					newUnit.transform.LookAt(newPos);
					newUnit.SetSpawnPosition(newPos);
					units[i].SetBarrack(this);
					newUnit.transform.parent = gameManager.allyGroup;
					slots[i] = respawnTime;
					if (firstFlag){
						StartCoroutine(PlaySpawSound(newUnit));
						firstFlag = false;
					}
				}else{
					slots[i] -= dt;
				}
			}else{
				slots[i] = respawnTime;
			}
		}
	}

	private IEnumerator PlaySpawSound(Unit unit){
		yield return new WaitForSeconds(0.05f);
		unit.PlaySound("ready");
	}

	/// <summary>
	/// Also notifies GameManager of the spawn. Subclasses may override this.
	/// </summary>
	protected virtual AllyUnit SpawUnit(){
		GameObject unitObject = Instantiate(GameManager.GetPrefabs(unitName),
		                                   transform.position, 
		                                   Quaternion.identity) as GameObject;
		gameManager.OnSpawnAllyUnit();
		return unitObject.GetComponent<AllyUnit>();
	}
	
	public AllyUnit[] GetUnits(){
		return units;
	}

	/// <summary>
	/// Must be called before this barrack's Start so that Start can take over the old units.
	/// </summary>
	public override void OnUpgradeSelf(Building oldBuilding){
		oldUnits = (oldBuilding as Barrack).GetUnits();
	}

	public void ShowMoveRange(){
		rangeRing.gameObject.SetActive(true);
		rangeRing.position = transform.position + new Vector3(0, 2, 0);
		// With a range of 37, the ring scale is 37/7.4×100 = 500 on x and z.
		rangeRing.localScale = new Vector3((float)range/RANGE_RATE*100, 1, (float)range/RANGE_RATE*100);
		movingFlag = true;
	}
	/// <summary>
	/// Call after SetSpawnPoint to send living units to their formation spots around the new point.
	/// </summary>
	public void UpdateSpawnPoint (){
		for (int i = 0; i < MAX_UNIT_COUNT; i++){
			if (units[i] != null){
				units[i].SetSpawnPosition(spawnPoint + deltaPos[i]);
				units[i].PlaySound("move");
			}
		}
	}
	public void SetSpawnPoint(Vector3 spawPoint){
		spawnPoint = spawPoint;
	}

	public override void SellSelf(){
		for (int i = 0; i < MAX_UNIT_COUNT; i++){
			if (units[i] != null){
				units[i].DestroySelf();
			}
		}
		base.SellSelf();
	}
	public int GetRespawnTime(){
		return respawnTime;
	}
	public string GetUnitName(){
		return unitName;
	}
	public Vector3 GetSpawnPoint(){
		return spawnPoint;
	}
}
