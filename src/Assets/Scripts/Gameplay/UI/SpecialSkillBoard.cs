/*
 * Drives the upgrade panel shown for a selected building. Show fills one button per special skill
 * with cost, icon, level checkboxes and an enabled state, hides unused buttons, and sets up the
 * move and sell buttons. UpdateStatus refreshes costs and icons when gold changes, leaving the
 * marked button alone. Upgrade and sell use two clicks: the first marks the button and shows a
 * description, and a second click on the marked button performs the action.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialSkillBoard : MonoBehaviour
{
	public GameManager gameManager;

	public GameObject moveButton;
	public GameObject[] buttons;
	/// <summary>
	/// This is the button marked by the first click. Show clears it.
	/// </summary>
	GameObject markButton;
	public GameObject sellButton;

	// Use this for initialization
	void Start ()
	{
	
	}

	public void Show(Building building, int gold)
	{
		int level = building.GetLevel ();
		int towerType = building.GetBuildingType ();

		int count = 0;
		UISprite icon;
		foreach(SpecialSkill skill in building.specialSkills)
		{
			// The cost shown is for the skill's next level.
			int cost = UnitConfig.GetTowerSpecialCost(building.name, skill.skillName, skill.GetLevel() + 1);
			buttons[count].transform.FindChild("cost").GetComponent<UILabel>().text = "" + cost;
			// The icon name is built from the tower type, the building level minus 2, and the slot
			// number from 1. For example, type 2, level 4 and slot 0 give "ic_special_2_2_1".
			// "_disable" is appended when the cost is more than the gold.
			string iconName = "ic_special_" + towerType + "_" + (level - 2) + "_" + (count + 1);
			icon = buttons[count].transform.FindChild("Icon").GetComponent<UISprite>();
			if (cost > gold)
			{
				iconName += "_disable";
			}

			icon.spriteName = iconName;
			buttons[count].SetActive(true);
			// The button's name stores its icon name, so GetIconName can restore it after the
			// "mark_selected" sprite is removed.
			buttons[count].name = iconName;
			icon.MakePixelPerfect();

			int maxLevel = UnitConfig.GetSpecialMaxLevel(building.name, skill.skillName);
			// At max level, the cost and its background are hidden.
			buttons[count].transform.FindChild("cost").gameObject.SetActive(skill.level < maxLevel);
			buttons[count].transform.FindChild("CostBg").gameObject.SetActive(skill.level < maxLevel);

			// A button is clickable only when the cost is affordable and the skill is below max
			// level.
			buttons[count].GetComponent<UIImageButton>().enabled = 
				cost <= gold && skill.level < maxLevel;

			// There are three checkbox slots. Only the first maxLevel are shown, and the first
			// skill.level of those are checked.
			for(int i = 0; i < 3; i++)
			{
				GameObject child = buttons[count].transform.FindChild("Checkbox" + (i + 1)).gameObject;
				child.SetActive(i < maxLevel);
				if(child.activeSelf)
				{
					child.GetComponent<UICheckbox>().isChecked = i < skill.level;
				}
			}
			count ++;
		}

		for(int i = count; i < buttons.Length; i++)
		{
			buttons[i].SetActive(false);
		}

		bool enableMove = false;
		// The move button is offered for barracks, or for any building with an Asemble component.
		enableMove = enableMove || towerType == Building.BUILDING_BARRACK;
		Asemble asemble = building.GetComponent<Asemble>();
		enableMove = enableMove || asemble != null;
		moveButton.SetActive(enableMove);
		gameObject.SetActive(true);

		markButton = null;

		// Buildings on a root slot cannot be sold, so their sell icon is greyed out and the button
		// is disabled.
		bool rootSlot = building.transform.parent.GetComponent<EmptySlot>().slot.IsRoot();

		icon = sellButton.transform.FindChild("Icon").GetComponent<UISprite>();
		icon.spriteName = "sell_icon";
		if (rootSlot)
		{
			icon.spriteName = "sell_icon_disable";
		}

		sellButton.GetComponent<UIImageButton>().SetEnabled(!rootSlot);
		icon.MakePixelPerfect();
	}

	public void UpdateStatus(Building building, int gold)
	{
		int level = building.GetLevel ();
		int towerType = building.GetBuildingType ();

		int count = 0;
		foreach(SpecialSkill skill in building.specialSkills)
		{
			// The marked button is skipped, so its "mark_selected" sprite is not overwritten.
			if(buttons[count].gameObject == markButton)
			{
				count ++;
				continue;
			}
			int cost = UnitConfig.GetTowerSpecialCost(building.name, skill.skillName, skill.GetLevel() + 1);
			string iconName = "ic_special_" + towerType + "_" + (level - 2) + "_" + (count + 1);
			UISprite icon = buttons[count].transform.FindChild("Icon").GetComponent<UISprite>();
			if (cost > gold)
			{
				iconName += "_disable";
			}

			icon.spriteName = iconName;
			buttons[count].name = iconName;
			icon.MakePixelPerfect();

			int maxLevel = UnitConfig.GetSpecialMaxLevel(building.name, skill.skillName);
			buttons[count].GetComponent<UIImageButton>().enabled = 
				cost <= gold && skill.level < maxLevel;
			buttons[count].transform.FindChild("cost").gameObject.SetActive(skill.level < maxLevel);
			buttons[count].transform.FindChild("CostBg").gameObject.SetActive(skill.level < maxLevel);
			count ++;
		}
	}

	string GetIconName(GameObject button)
	{
		// The sell button's name is not set to its icon, so its sprite name is returned directly.
		if (button == sellButton)
		{
			return "sell_icon";
		}
		return button.name;
	}

	void SetMarkButton(GameObject button)
	{
		if(markButton != null)
		{
			UISprite icon = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
			icon.spriteName = GetIconName(markButton);
			icon.MakePixelPerfect();
		}
		markButton = button;

		UISprite icon1 = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
		icon1.spriteName = "mark_selected";
		icon1.MakePixelPerfect();
	}

	void ShowTowerDescription(int index)
	{
		Building building = gameManager.selectedObject.GetComponent<Building>();
		Dictionary<string, object> config = UnitConfig.GetBuildingDisplay(building.name);
		Dictionary<string, object> upgradeConfig = config["upgrade"] as Dictionary<string, object>;
		List<object> specialConfigs = upgradeConfig["skill"] as List<object>;
		
		// The description index matches the button slot.
		Dictionary<string, object> specialConfig = specialConfigs[index] as Dictionary<string, object>;
		TowerDescription desc = gameManager.towerDescription;
		desc.name.text = specialConfig["name"] as string;
		desc.desctiption.text = specialConfig["description"] as string;
		desc.info.text = string.Empty;
		desc.Show(transform.localPosition);
	}

	public void OnUpgradeBtnClick(GameObject button)
	{
		if(!button.GetComponent<UIImageButton>().enabled)
		{
			return;
		}

		// Only the first three slots are checked. A second click on the marked button upgrades
		// that slot's skill, and the first click marks it and shows its description.
		for(int i = 0; i < 3; i++)
		{
			if(button == buttons[i])
			{
				if(markButton == button)
				{
					gameManager.UpgradeSpecialSkill(i);
				}
				else
				{
					SetMarkButton(button);
					gameManager.selectRing.gameObject.SetActive(true);
					ShowTowerDescription(i);
				}
				break;
			}
		}
	}

	public void OnSellBtnClick(GameObject button)
	{
		// A disabled sell button still responds by explaining why the building cannot be sold.
		if(!button.GetComponent<UIImageButton>().enabled)
		{
			gameManager.towerDescription.ShowCannotSellDesctiption(transform.localPosition);
			return;
		}

		if(markButton == button)
		{
			gameManager.SellCurrentBuilding();
		}
		else
		{
			SetMarkButton(button);
			gameManager.selectRing.gameObject.SetActive(false);
			Building building = gameManager.selectedObject.GetComponent<Building>();
			// The refund shown is the building cost times the sell rate, truncated to int.
			int cost = (int)(building.GetCost() * UnitConfig.GetSellRate());
			gameManager.towerDescription.ShowSellDescription(cost, transform.localPosition);
		}
	}

	public void OnMoveBtnClick()
	{
		gameManager.OnMoveBarrackClick();
		gameManager.towerDescription.ShowMoveDesctiption(transform.localPosition);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
