/*
 * Runs the four-button build menu for an empty slot. Show fills in each button's cost, icon and
 * enabled state from the level's upgrade levels and the player's gold, then plays the slide-in
 * tweens. OnTweenFinish reveals the cost labels once the tweens end. UpdateStatus refreshes the
 * icons when gold changes. The click handlers work in two steps: the first click on an enabled
 * button marks it and shows its description and range ring, and a second click on the same marked
 * button asks GameManager to build the building.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildBoard : MonoBehaviour {
	public GameManager gameManager;
	public UIImageButton[] buttons;
	public UILabel towerCostText;
	public UILabel barrackCostText;
	public UILabel energyCostText;
	public UILabel artilleryCostText;
	private bool isMaxLevel;
	/// <summary>
	/// Index i here, in buttons and in the upgrade levels, stands for building type i+1 (barrack 1,
	/// ranged 2, artillery 3, energy 4), as passed to Building.GetBuildingName.
	/// </summary>
	private string[] buildingNames = new string[]{"build_barrack_icon", "build_ranged_icon", "build_arttilery_icon", "build_energy_icon"};
	private GameObject markButton;
	private LevelConfig levelConfig;
	// Use this for initialization
	void Start () {
		
	}

	public void OnEnable(){
		
	}

	public void Show(LevelConfig levelConfig, int gold){
		this.levelConfig = levelConfig;
		for (int i = 0; i < 4; i++){
			UIImageButton button = buttons[i];
			UILabel cost = button.transform.FindChild("cost").GetComponent<UILabel>();
			// The price shown is always that of the level-0 building of the type.
			int configCost = UnitConfig.GetBuildingCost(Building.GetBuildingName(i + 1, 0));
			cost.text = "" + configCost;
			int level = levelConfig.GetUpgradeLevels()[i];
			// An upgrade level of 0 means the building type is locked, in spite of the field's
			// name. Locked buttons get the lock icon and no cost.
			isMaxLevel = level == 0;
			// A button is clickable only when the player can afford it and it is unlocked.
			// Unaffordable buttons show the "_disable" icon variant.
			button.enabled = configCost <= gold && !isMaxLevel;
			string iconName = string.Empty;
			if (isMaxLevel){
				iconName = "lock_icon";
			}else if (configCost <= gold){
				iconName = buildingNames[i];
			}else{
				iconName = buildingNames[i] + "_disable";
			}
			UISprite sprite = button.transform.FindChild("Icon").GetComponent<UISprite>();
			sprite.spriteName = iconName;
			sprite.MakePixelPerfect();
			cost.gameObject.SetActive(!isMaxLevel);
			// Resetting the tween before playing it restarts the slide-in from its start each time
			// the board is shown.
			TweenPosition tween = button.GetComponent<TweenPosition>();
			tween.Reset();
			tween.Play(true);
			// Cost and its background stay hidden while the tween runs. OnTweenFinish turns them
			// back on for unlocked buttons.
			button.transform.FindChild("cost").gameObject.SetActive(false);
			button.transform.FindChild("CostBg").gameObject.SetActive(false);
		}
		// Clearing the mark means the next click on any button only selects it, rather than
		// building.
		markButton = null;
		gameObject.SetActive(true);
		gameManager.towerDescription.gameObject.SetActive(false);
	}

	public void UpdateStatus (LevelConfig levelConfig, int gold){
		for (int i = 0; i < 4; i++){
			// Skips the marked button so its "mark_selected" sprite is not replaced by the normal
			// icon.
			if (buttons[i].gameObject == markButton){
				continue;
			}
			UIImageButton button = buttons[i];
			int level = levelConfig.GetUpgradeLevels()[i];
			int configCost = UnitConfig.GetBuildingCost(Building.GetBuildingName(i + 1, 0));
			button.enabled = configCost <= gold && level > 0;
			string iconName = string.Empty;
			if (level == 0){
				iconName = "lock_icon";
			}else if (configCost <= gold){
				iconName = buildingNames[i];
			}else{
				iconName = buildingNames[i] + "_disable";
			}
			UISprite sprite = button.transform.FindChild("Icon").GetComponent<UISprite>();
			sprite.spriteName = iconName;
			sprite.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Needs Show to have run first, because it reads the levelConfig stored there.
	/// </summary>
	public void OnTweenFinish(){
		for (int i = 0; i < 4; i++){
			UIImageButton button = buttons[i];
			int level = levelConfig.GetUpgradeLevels()[i];
			isMaxLevel = level == 0;
			button.transform.FindChild("cost").gameObject.SetActive(!isMaxLevel);
			button.transform.FindChild("CostBg").gameObject.SetActive(!isMaxLevel);
		}
	}

	/// <summary>
	/// Returns the enabled icon name for one of the four buttons, or null for any other object.
	/// </summary>
	private string GetIconName(GameObject button){
		for (int i = 0; i < 4; i++){
			if (button == buttons[i].gameObject){
				return buildingNames[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Puts the previous marked button's base icon back before giving the new button the selection
	/// sprite.
	/// </summary>
	private void SetMarkButton(GameObject button){
		if (markButton != null){
			UISprite oldSprite = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
			oldSprite.spriteName = GetIconName(markButton);
			oldSprite.MakePixelPerfect();
		}
		markButton = button;
		UISprite sprite = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
		sprite.spriteName = "mark_selected";
		sprite.MakePixelPerfect();
	}

	/// <summary>
	/// Fills the shared description panel from the display config ("name" and "upgrade"→"tower").
	/// The stats use NGUI color tags, where [FFFFFF] starts white text and [-] ends it.
	/// </summary>
	void ShowTowerDescription(string name){
		TowerDescription description = gameManager.towerDescription;
		Dictionary<string, object> config = UnitConfig.GetBuildingDisplay(name);
		string displayName = config["name"] as string;
		Dictionary<string, object> upgradeConfig = config["upgrade"] as Dictionary<string, object>;
		string upgradeInfo = upgradeConfig["tower"] as string;
		description.name.text = displayName;
		description.desctiption.text = upgradeInfo;
		string info = string.Empty;
		int buildingType = Building.GetBuildingType(name);
		// Barracks show the stats of the unit they spawn, plus the respawn time. Every other type
		// shows its own damage range and rate of fire.
		if (buildingType == Building.BUILDING_BARRACK){
			string unitName = UnitConfig.GetBarrackUnit(name);
			info = "Life: [FFFFFF]" + UnitConfig.GetUnitHealth(unitName);
			info += "[-]\nDamage: [FFFFFF]" + UnitConfig.GetUnitDamageMin(unitName) + "-" + UnitConfig.GetUnitDamageMax(unitName);
			info += "[-]\nArmor: [FFFFFF]" + UnitConfig.GetUnitArmor(unitName);
			info += "[-]\nRespawn: [FFFFFF]" + UnitConfig.GetBarrackRespawn(name);
		}else{
			info = "Damage: [FFFFFF]" + UnitConfig.GetTowerDamageMin(name) + "-" + UnitConfig.GetTowerDamageMax(name);
			info += "[-]\nROF: [FFFFFF]" + UnitConfig.GetTowerRof(name);
		}
		description.info.text = info;
		description.Show(transform.localPosition);
	}
	public void OnTowerBtnClick(GameObject button){
		// On a disabled button, only the lock icon brings up the lock description. An unaffordable
		// button ignores the click.
		if (!button.GetComponent<UIImageButton>().enabled){
			if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon"){
				gameManager.towerDescription.ShowLockDesctiption(transform.localPosition);
			}
			return;
		}
		// A second click on the already marked button builds the level-0 tower.
		if (markButton == button){
			gameManager.SetNewBuilding(Building.TOWER[0]);
		}else{
			SetMarkButton(button);
			ShowTowerDescription(Building.TOWER[0]);
			gameManager.ShowRangeRing(UnitConfig.GetTowerRange(Building.TOWER[0]));
		}
	}
	public void OnBarrackBtnClick(GameObject button){
		if (!button.GetComponent<UIImageButton>().enabled){
			if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon"){
				gameManager.towerDescription.ShowLockDesctiption(transform.localPosition);
			}
			return;
		}
		if (markButton == button){
		 	gameManager.SetNewBuilding(Building.BARRACK[0]);
		}else{
			SetMarkButton(button);
			ShowTowerDescription(Building.BARRACK[0]);
			// Barracks use their own range lookup for the ring, while the tower buttons use
			// GetTowerRange.
			gameManager.ShowRangeRing(UnitConfig.GetBarrackRange(Building.BARRACK[0]));
		}
	}
	public void OnEnergyBtnClick(GameObject button){
		if (!button.GetComponent<UIImageButton>().enabled){
			if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon"){
				gameManager.towerDescription.ShowLockDesctiption(transform.localPosition);
			}
			return;
		}
		if (markButton == button){
		 	gameManager.SetNewBuilding(Building.ENERGY[0]);
		}
		else{
			SetMarkButton(button);
			gameManager.ShowRangeRing(UnitConfig.GetTowerRange(Building.ENERGY[0]));
			ShowTowerDescription(Building.ENERGY[0]);
		}
	}
	public void OnArtilleryBtnClick(GameObject button){
		if (!button.GetComponent<UIImageButton>().enabled){
			if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon"){
				gameManager.towerDescription.ShowLockDesctiption(transform.localPosition);
			}
			return;
		}
		if (markButton == button){
		 	gameManager.SetNewBuilding(Building.ARTILLERY[0]);
		}else{
			SetMarkButton(button);
			ShowTowerDescription(Building.ARTILLERY[0]);
			gameManager.ShowRangeRing(UnitConfig.GetTowerRange(Building.ARTILLERY[0]));
		}
	}
	// Update is called once per frame
	void Update () {
	}
}
