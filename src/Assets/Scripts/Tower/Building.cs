/*
 * Base component for every placed building. Its static tables map building names to the four type
 * codes and map a type code and level to a name. Start wires the building to GameManager, gives it
 * a default collider, a fog-of-war revealer and a ground plate. Mouse press and release open the
 * upgrade board or the special-skill board, depending on level. Subclasses extend Start, Update,
 * SellSelf and OnUpgradeSelf, and set config and soundConfig for PlaySound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Building : MonoBehaviour {
	/// <summary>
	/// Each array lists one type's buildings in level order, so index 0 is the building offered on
	/// the build board.
	/// </summary>
	public static string[] TOWER = new string[]{"LMGTurret", "MMGTurret", "HMGTurret", "FlakCanon", "SniperTower"};
	public static string[] ENERGY = new string[]{"LaserTurret", "LaserTower", "LaserCanon", "IonCanon", "TeslaPort"};
	public static string[] ARTILLERY = new string[]{"Mortar", "Bombard", "Howitzer", "RocketPlatform", "RailGun"};
	public static string[] BARRACK = new string[]{"Bunker", "Barrack", "Garrison", "Robotic", "SpecialForces"};
	/// <summary>
	/// Buildings at level 2 or below open the upgrade board when clicked, and higher levels open
	/// the special-skill board. For example, level 2 upgrades, while level 3 shows skills.
	/// </summary>
	public const int SPECIAL_LEVEL = 2;
	/// <summary>
	/// Barrack divides range by this and multiplies by 100 to size the range ring. A range of 37
	/// gives a scale of 500.
	/// </summary>
	public const float RANGE_RATE = 7.4f;
	public const float RANGE_FOG = 10f;
	public static int BUILD_TIME = 1;
	public static ArrayList TOWER_LIST = new ArrayList(TOWER);
	public static ArrayList ENERGY_LIST = new ArrayList(ENERGY);
	public static ArrayList BARRACK_LIST = new ArrayList(BARRACK);
	public static ArrayList ARTILLERY_LIST = new ArrayList(ARTILLERY);
	public static int BUILDING_EMPTY_SLOT = 0;
	public static int BUILDING_BARRACK = 1;
	public static int BUILDING_RANGED = 2;
	public static int BUILDING_ARTILLERY = 3;
	public static int BUILDING_ENERGY = 4;
	public int buildingType = BUILDING_EMPTY_SLOT;
	protected int level = -1;
	protected Dictionary<string, object> config;
	protected Dictionary<string, object> soundConfig;
	protected int cost;
	protected int maxLevel;
	protected GameManager gameManager;
	protected int range;
	public Transform rangeRing;
	public SpecialSkill[] specialSkills;
	protected bool mouseDown = false;
	protected FogOfWarRevealer fogOfWarRevealer;
	/// <summary>
	/// A name found in none of the lists returns BUILDING_EMPTY_SLOT (0).
	/// </summary>
	public static int GetBuildingType(string name){
		if (TOWER_LIST.Contains(name)){
			return BUILDING_RANGED;
		}else if (ENERGY_LIST.Contains(name)){
			return BUILDING_ENERGY;
		}else if (ARTILLERY_LIST.Contains(name)){
			return BUILDING_ARTILLERY;
		}else if (BARRACK_LIST.Contains(name)){
			return BUILDING_BARRACK;
		}else{
			return BUILDING_EMPTY_SLOT;
		}
	}
	/// <summary>
	/// Level indexes the five-entry arrays, so any value outside 0–4 throws an
	/// IndexOutOfRangeException. An unknown type returns null.
	/// </summary>
	public static string GetBuildingName(int buildingType, int level){
		if (buildingType == BUILDING_BARRACK){
			return BARRACK[level];
		}else if (buildingType == BUILDING_RANGED){
			return TOWER[level];
		}else if (buildingType == BUILDING_ENERGY){
			return ENERGY[level];
		}else if (buildingType == BUILDING_ARTILLERY){
			return ARTILLERY[level];
		}else{
			return null;
		}
	}
	public static string[] GetBuildingArray(int buildingType){
		if (buildingType == BUILDING_BARRACK){
			return BARRACK;
		}else if (buildingType == BUILDING_RANGED){
			return TOWER;
		}else if (buildingType == BUILDING_ENERGY){
			return ENERGY;
		}else if (buildingType == BUILDING_ARTILLERY){
			return ARTILLERY;
		}else{
			return null;
		}
	}
	public virtual void Start () {
		gameManager = GameManager.instance;
		rangeRing = gameManager.selectRing.transform;
		BoxCollider boxCollider = GetComponent<BoxCollider>();

		// Adds a default 8×1×8 collider when none exists, so the building can still receive mouse
		// events.
		if (boxCollider == null){
			boxCollider = gameObject.AddComponent("BoxCollider") as BoxCollider;
			boxCollider.size = new Vector3(8, 1, 8);
		}
		fogOfWarRevealer = gameObject.AddComponent<FogOfWarRevealer>();
		// Empty slots and MobilTurret get no ground plate. The plate is 0.8 of the collider size,
		// 6.4×0.8×6.4 for the default collider.
		if (GetComponent<EmptySlot>() == null && !(this is MobilTurret)){
			GameObject newPlate = Instantiate(GameManager.GetPrefabs("BlobPlane")) as GameObject;
			newPlate.transform.parent = transform;
			newPlate.transform.localPosition = Vector3.zero;
			newPlate.transform.localScale = boxCollider.size*0.8f;
			// With no generator in the slot manager, the building is switched to an inactive
			// support building.
			if (gameManager.slotMan.generator == null){
				SetSupportBuilding();
			}
		}
	}
	public virtual void OnDisable(){
	}
	/// <summary>
	/// Expects the parent to carry an EmptySlot. It turns off the slot, its "Slot" child, the
	/// revealer, the collider and this component, so the building no longer takes clicks or
	/// updates.
	/// </summary>
	protected void SetSupportBuilding(){
		EmptySlot slot = transform.parent.GetComponent<EmptySlot>();
		slot.SetEnable(false);
		this.gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		this.rangeRing = this.gameManager.selectRing.transform;
		fogOfWarRevealer.enabled = false;
		GetComponent<BoxCollider>().enabled = false;
		slot.SetEnable(false);
		slot.transform.FindChild("Slot").gameObject.SetActive(false);
		enabled = false;
	}
	public virtual void OnUpgradeSelf(Building oldBuilding){
	}
	public int GetBuildingType(){
		return (buildingType);
	}
	public void SetBuildingType(int type){
		this.buildingType = type;
	}
	public virtual void Update () {
	}

	/// <summary>
	/// A release counts as a click only if the press began on this building and the pointer never
	/// left it, because OnMouseExit clears the flag.
	/// </summary>
	private void OnMouseDown(){
		mouseDown = true;
	}
	public virtual void SellSelf(){
		Destroy(gameObject);
	}
	public void OnMouseExit(){
		mouseDown = false;
	}
	public virtual void OnMouseUp(){
		if (mouseDown){
			if (buildingType >= 0){
				if (level <= SPECIAL_LEVEL){
					gameManager.ShowUpgradeBoard(this);
				}else{
					gameManager.ShowSpecialSkillBoard(this);
				}
			}
			gameManager.OnBuildingClick(this);
		}
		mouseDown = false;
	}
	public void SetGameManager(GameManager gameManager){
		this.gameManager = gameManager;
	}
	public void SetCost(int cost){
		this.cost = cost;
	}
	public int GetCost(){
		return this.cost;
	}
	public int GetLevel(){
		return this.level;
	}
	public void SetLevel(int level){
		this.level = level;
	}
	public int GetRange(){
		return range;
	}
	public void SetRange(int range){
		this.range = range;
	}
	public Dictionary<string, object> GetConfig(){
		return config;
	}
	public GameManager GetGameManager(){
		return gameManager;
	}
	public int GetMaxLevel(){
		return maxLevel;
	}
	public void SetMaxLevel(int maxLevel){
		this.maxLevel = maxLevel;
	}

	public void PlaySound(string action){
		string sound = GetAudioName(action);
		if (sound == null){
			return;
		}
		gameManager.PlaySound(sound, transform.position);
	}
	/// <summary>
	/// soundConfig[action] must hold a list of clip names. Each name is prefixed with
	/// soundConfig["path"]. With several names, one is picked at random, since Random.Range with
	/// ints excludes the upper bound.
	/// </summary>
	public string GetAudioName(string action){
		if (soundConfig == null){
			return null;
		}
		List<object> sounds = soundConfig[action] as List<object>;
		string path = (string)soundConfig["path"];
		if (sounds.Count == 1){
			return path + (string)sounds[0];
		}
		return path + (string)sounds[UnityEngine.Random.Range(0, sounds.Count)];
	}
}
