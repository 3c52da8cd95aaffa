/*
 * Shows the action popup for the building selected in GameManager: upgrade, two special upgrades,
 * sell and, for barracks, move. Show lays out the buttons from the building's level, the level
 * config's upgrade cap and the current gold; UpdateStatus later refreshes only the enabled state
 * and icons as gold changes, and skips the marked button. Upgrade and sell use two taps. The first
 * tap marks the button (its icon becomes mark_selected) and shows a preview of range, stats or
 * refund through GameManager. A second tap on the same button commits the action. markButton is
 * the state shared across these steps, and each Show clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeBoard : MonoBehaviour
{
    public GameManager gameManager;
    public UILabel upgradeCostText;
    public UILabel[] specialCostTexts;

    public GameObject moveButton;
    public GameObject sellButton;
    public GameObject upgradeButton;
    public GameObject[] highButtons;
    /// <summary>
    /// The button tapped once that is waiting for a confirming second tap; null when no button is
    /// marked.
    /// </summary>
    private GameObject markButton;
    void Start()
    {
    }
    public void Show(Building building, LevelConfig levelConfig, int gold)
    {
        int level = building.GetLevel();
        int buildingType = building.GetBuildingType();
        // The entry is indexed by building type minus one and reduced by one to give the highest
        // reachable level: an entry of 3 caps newLevel at 2, so a level 2 building sees the lock
        // icon.
        int upgradeLevel = levelConfig.GetUpgradeLevels()[buildingType - 1] - 1;//math max level
        UISprite sprite;
        // Below SPECIAL_LEVEL there is one normal next level, and at SPECIAL_LEVEL there are two
        // branches at levels +1 and +2; above it, neither block runs and both kinds of button are
        // hidden below.
        if (level < Building.SPECIAL_LEVEL) // general upgrade
        {
            UILabel cost = upgradeButton.transform.FindChild("cost").GetComponent<UILabel>();
            UISprite upgradeButtonBg = upgradeButton.transform.FindChild("Background").GetComponent<UISprite>();
            int newLevel = level + 1;
            float costValue = UnitConfig.GetBuildingCost(Building.GetBuildingName(buildingType, newLevel));
            string upgradeSpriteName = string.Empty;
            // A level past the map's cap shows the lock and hides its cost.
            if (newLevel > upgradeLevel)
            {
                upgradeSpriteName = "lock_icon";
                upgradeButton.transform.FindChild("cost").gameObject.SetActive(false);
                upgradeButton.transform.FindChild("CostBg").gameObject.SetActive(false);
            }
            else
            {
                upgradeSpriteName = "upgrade_icon";
                upgradeButton.transform.FindChild("cost").gameObject.SetActive(true);
                upgradeButton.transform.FindChild("CostBg").gameObject.SetActive(true);
                // Affordable but capped levels never reach this point, so "_disable" here means
                // only that there is not enough gold.
                if (costValue > gold)
                {
                    upgradeSpriteName = "upgrade_icon_disable";
                }
            }
            sprite = upgradeButton.transform.FindChild("Icon").GetComponent<UISprite>();
            sprite.spriteName = upgradeSpriteName;
            // Naming the button after its icon lets GetIconName restore this icon after the mark
            // moves elsewhere.
            upgradeButton.name = upgradeSpriteName;
            sprite.MakePixelPerfect();

            // The click handlers read this flag: the button is live only when it is affordable and
            // within the cap.
            upgradeButton.GetComponent<UIImageButton>().enabled = costValue <= gold && !(newLevel > upgradeLevel);
            cost.gameObject.SetActive(newLevel <= upgradeLevel);

            cost.text = "" + costValue;
        }
        else if (level == Building.SPECIAL_LEVEL)//special upgrade
        {
            for (int i = 0; i < 2; i++)
            {
                UILabel cost = highButtons[i].transform.FindChild("cost").GetComponent<UILabel>();
                int newLevel = level + i + 1;
                float costValue = UnitConfig.GetBuildingCost(Building.GetBuildingName(buildingType, newLevel));
                // Branch icons are named upgrade_<type>_4_<branch>, so type 2's left branch is
                // upgrade_2_4_1, with "_disable" appended when gold is short.
                string upgradeSpriteName = "upgrade_" + building.GetBuildingType() + "_4_" + (i + 1);
                if (newLevel > upgradeLevel)
                {
                    upgradeSpriteName = "lock_icon";
                    highButtons[i].transform.FindChild("cost").gameObject.SetActive(false);
                    highButtons[i].transform.FindChild("CostBg").gameObject.SetActive(false);
                }
                else
                {
                    if (costValue > gold)
                    {
                        upgradeSpriteName += "_disable";
                    }
                    highButtons[i].transform.FindChild("cost").gameObject.SetActive(true);
                    highButtons[i].transform.FindChild("CostBg").gameObject.SetActive(true);
                }
                sprite = highButtons[i].transform.FindChild("Icon").GetComponent<UISprite>();
                sprite.spriteName = upgradeSpriteName;
                highButtons[i].name = upgradeSpriteName;
                sprite.MakePixelPerfect();

                highButtons[i].GetComponent<UIImageButton>().enabled = costValue <= gold && !(newLevel > upgradeLevel);
                cost.gameObject.SetActive(newLevel <= upgradeLevel);
                cost.text = "" + costValue;
            }

        }
        upgradeButton.SetActive(level < Building.SPECIAL_LEVEL);
        foreach (GameObject highButton in highButtons)
        {
            highButton.SetActive(level == Building.SPECIAL_LEVEL);
        }

        bool hasMove = false;
        // Only barracks get the move button.
        hasMove |= (buildingType == Building.BUILDING_BARRACK);
        moveButton.SetActive(hasMove);

        gameObject.SetActive(true);
        // Clearing the mark means every newly shown popup needs a fresh first tap.
        markButton = null;
        // Buildings on the root slot cannot be sold, so their sell icon is greyed and the button
        // is disabled.
        bool isRootSlot = building.transform.parent.GetComponent<EmptySlot>().slot.IsRoot();
        sprite = sellButton.transform.FindChild("Icon").GetComponent<UISprite>();
        sprite.spriteName = "sell_icon";
        if (isRootSlot)
        {
            sprite.spriteName = "sell_icon_disable";
        }

        sellButton.GetComponent<UIImageButton>().SetEnabled(!isRootSlot);
        sprite.MakePixelPerfect();
    }
    public void UpdateStatus(Building building, LevelConfig levelConfig, int gold)
    {
        int level = building.GetLevel();
        int buildingType = building.GetBuildingType();
        int upgradeLevel = levelConfig.GetUpgradeLevels()[buildingType - 1] - 1;//math max level
        UISprite sprite;
        string upgradeSpriteName = string.Empty;
        if (level < Building.SPECIAL_LEVEL)
        {
            // A marked button keeps its mark_selected icon, so it is left untouched.
            if (upgradeButton == markButton)
            {
                return;
            }
            int newLevel = level + 1;
            float costValue = UnitConfig.GetBuildingCost(Building.GetBuildingName(buildingType, newLevel));
            upgradeButton.GetComponent<UIImageButton>().enabled = costValue <= gold && !(newLevel > upgradeLevel);
            // Locked levels keep the lock icon set by Show; only the enabled flag is updated.
            if (newLevel > upgradeLevel)
            {
                return;
            }
            upgradeSpriteName = "upgrade_icon";
            if (costValue > gold)
            {
                upgradeSpriteName = "upgrade_icon_disable";
            }

            sprite = upgradeButton.transform.FindChild("Icon").GetComponent<UISprite>();
            sprite.spriteName = upgradeSpriteName;
            upgradeButton.name = upgradeSpriteName;
            sprite.MakePixelPerfect();
        }
        else//special upgrade
        {
            for (int i = 0; i < 2; i++)
            {
                if (highButtons[i] == markButton)
                {
                    continue;
                }
                int newLevel = level + i + 1;
                float costValue = UnitConfig.GetBuildingCost(Building.GetBuildingName(buildingType, newLevel));
                highButtons[i].GetComponent<UIImageButton>().enabled = costValue <= gold && !(newLevel > upgradeLevel);
                // Branch levels rise with i, so once one branch is past the cap the next one is
                // too; returning leaves both lock icons from Show in place.
                if (newLevel > upgradeLevel)
                {
                    return;
                }
                upgradeSpriteName = "upgrade_" + building.GetBuildingType() + "_4_" + (i + 1);
                if (costValue > gold)
                {
                    upgradeSpriteName += "_disable";
                }

                sprite = highButtons[i].transform.FindChild("Icon").GetComponent<UISprite>();
                sprite.spriteName = upgradeSpriteName;
                highButtons[i].name = upgradeSpriteName;
                sprite.MakePixelPerfect();
            }
        }
    }
    /// <summary>
    /// Gives back the icon of a button once its mark is removed: sell is fixed, and the others
    /// reuse the name that Show or UpdateStatus gave them.
    /// </summary>
    private string GetIconName(GameObject button)
    {
        if (button == sellButton)
        {
            return "sell_icon";
        }
        return button.name;
    }
    /// <summary>
    /// Returns null for any building type other than these three tower types.
    /// </summary>
    private string GetTechName(int buildingType)
    {
        if (buildingType == Building.BUILDING_RANGED)
        {
            return "ranged";
        }
        if (buildingType == Building.BUILDING_ENERGY)
        {
            return "energy";
        }
        if (buildingType == Building.BUILDING_ARTILLERY)
        {
            return "artillery";
        }
        return null;
    }
    /// <summary>
    /// Returns the range the selected building would have delta levels up, or 0 past the end of its
    /// type's building array. Towers add the "range" bonus of each tech tier below the player's
    /// upgrade count for that tech, so a count of 2 adds tiers 0 and 1.
    /// </summary>
    private int GetUpgradeRange(int delta)
    {
        Building building = gameManager.selectedObject.GetComponent<Building>();
        int level = building.GetLevel() + delta;
        string[] buildings = Building.GetBuildingArray(building.GetBuildingType());
        if (level >= buildings.Length)
        {
            return 0;
        }
        if (building is Barrack)
        {
            return UnitConfig.GetBarrackRange(buildings[level]);
        }
        else
        {
            int techUpgradeData = 0;
            // Without saved game data, no tech bonus applies.
            if (MapSelect.gameData != null)
            {
                string techName = GetTechName(building.buildingType);
                int[] upgrades = MapSelect.gameData.upgrades;
                List<object> upgradeConfig = UnitConfig.GetUpgradeConfig(techName);
                for (int i = 0; i < TechTree.MAX_LEVEL; i++)
                {
                    bool isUpgrade = i < upgrades[UnitConfig.GetTechIdByName(techName)];
                    if (!isUpgrade)
                    {
                        break;
                    }
                    Dictionary<string, object> data = upgradeConfig[i] as Dictionary<string, object>;
                    if (data.ContainsKey("range"))
                    {
                        // Unboxing needs the exact stored type, so the boxed long is unboxed first
                        // and then narrowed to int.
                        techUpgradeData += (int)(long)data["range"];
                    }
                }
            }

            return UnitConfig.GetTowerRange(buildings[level]) + techUpgradeData;
        }
    }
    /// <summary>
    /// Restores the icon of the previously marked button before marking the new one.
    /// </summary>
    private void SetMarkButton(GameObject button)
    {
        if (markButton != null)
        {
            UISprite icon = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
            icon.spriteName = GetIconName(markButton);
            icon.MakePixelPerfect();
        }
        markButton = button;
        UISprite markIcon = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
        markIcon.spriteName = "mark_selected";
        markIcon.MakePixelPerfect();
    }

    /// <summary>
    /// Index 0 gives the current building's name, and 1 or 2 gives the name of a level above it.
    /// </summary>
    private string GetNewTowerName(int index)
    {
        Building building = gameManager.selectedObject.GetComponent<Building>();
        int level = building.GetLevel() + index;
        return Building.GetBuildingName(building.GetBuildingType(), level);
    }

    /// <summary>
    /// Returns an NGUI colour tag comparing two stats: red when the next value is lower, green when
    /// it is higher, white when they are equal.
    /// </summary>
    private string GetColor(float current, float next)
    {
        string color = "[FFFFFF]";
        if (current > next)
        {
            color = "[FF0000]";
        }
        if (current < next)
        {
            color = "[00FF00]";
        }
        return color;
    }
    /// <summary>
    /// Fills the shared tower description with the target building's name, upgrade text and stat
    /// lines, each coloured against the current building, then shows it at the board's position.
    /// </summary>
    private void ShowTowerDescription(int index)
    {
        // TowerDescription
        string nextTowerName = GetNewTowerName(index);
        string oldTowerName = GetNewTowerName(0);
        TowerDescription towerDescription = gameManager.towerDescription;
        IDictionary<string, object> buildingDisplay = UnitConfig.GetBuildingDisplay(nextTowerName);
        string name = buildingDisplay["name"] as string;
        Dictionary<string, object> buildingDisplayUpgrade = buildingDisplay["upgrade"] as Dictionary<string, object>;
        string description = buildingDisplayUpgrade["tower"] as string;

        towerDescription.name.text = name;
        towerDescription.desctiption.text = description;

        string info = string.Empty;
        int buildingType = Building.GetBuildingType(nextTowerName);
        string skillsFontColor = "FFFFFF";
        if (buildingType == Building.BUILDING_BARRACK)
        {
            string barrackNew = UnitConfig.GetBarrackUnit(nextTowerName);
            string barrackOld = UnitConfig.GetBarrackUnit(oldTowerName);
            info = "Life: " + GetColor(UnitConfig.GetUnitHealth(barrackOld), UnitConfig.GetUnitHealth(barrackNew)) + UnitConfig.GetUnitHealth(barrackNew);

            info += "[-]\nDamage: " + GetColor(UnitConfig.GetUnitDamageMin(barrackOld), UnitConfig.GetUnitDamageMin(barrackNew)) + UnitConfig.GetUnitDamageMin(barrackNew) + "-" + UnitConfig.GetUnitDamageMax(barrackNew);

            info += "[-]\nArmor: " + GetColor(UnitConfig.GetUnitArmor(barrackOld), UnitConfig.GetUnitArmor(barrackNew)) + UnitConfig.GetUnitArmor(barrackNew);

            // Respawn values are negated so that a shorter respawn shows green: going from 10 to 8
            // compares -10 with -8.
            info += "[-]\nRespawn: " + GetColor(-UnitConfig.GetBarrackRespawn(oldTowerName), -UnitConfig.GetBarrackRespawn(nextTowerName)) + UnitConfig.GetBarrackRespawn(nextTowerName);
        }
        else
        {
            int oldDamageMin = UnitConfig.GetTowerDamageMin(oldTowerName);
            int damageMin = UnitConfig.GetTowerDamageMin(nextTowerName);
            info = "Damage: " + GetColor(UnitConfig.GetTowerDamageMin(oldTowerName), UnitConfig.GetTowerDamageMin(nextTowerName)) + UnitConfig.GetTowerDamageMin(nextTowerName) + "-" + UnitConfig.GetTowerDamageMax(nextTowerName);
            info += "[-]\nROF: " + GetColor(UnitConfig.GetTowerRof(oldTowerName), UnitConfig.GetTowerRof(nextTowerName)) + UnitConfig.GetTowerRof(nextTowerName);
        }
        Building building = gameManager.selectedObject.GetComponent<Building>();
        string[] specialSkills = UnitConfig.GetTowerSpecialSkills(nextTowerName);
        string specialLine = "[-]Unlocks:";
        bool getSpecial = false;
        List<object> upgradeInfo = buildingDisplayUpgrade["skill"] as List<object>;
        int upgradeButtonIndex = 0;
        // Skills are matched to upgradeInfo by position, so a null skill still moves the index
        // forward: skills [null, x] show the name from upgradeInfo[1].
        if (specialSkills != null)
        {
            foreach (string skill in specialSkills)
            {
                if (skill != null)
                {
                    Dictionary<string, object> data = upgradeInfo[upgradeButtonIndex] as Dictionary<string, object>;
                    specialLine += "[0000FF]\n" + data["name"];
                    getSpecial = true;
                }
                upgradeButtonIndex++;
            }
            if (getSpecial)
            {
                // The "Unlocks:" section is added only when at least one skill is not null.
                info += "\n\n" + specialLine;
            }
        }
        towerDescription.info.text = info;
        towerDescription.Show(transform.localPosition);
    }
    public void OnUpgradeBtnClick(GameObject button)
    {
        // Disabled taps only explain a lock; unaffordable taps do nothing.
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon")
            {
                gameManager.towerDescription.ShowLockDesctiption(transform.localPosition);
            }
            return;
        }
        if (markButton == button)
        {
            gameManager.UpgradeCurrentBuilding();
        }
        else
        {
            SetMarkButton(button);
            // The first tap previews the next level's range and stats; a second tap on the same
            // button upgrades.
            gameManager.ShowRangeRing(GetUpgradeRange(1));

            ShowTowerDescription(1);
        }
    }
    public void OnSellBtnClick(GameObject button)
    {
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            // Show disables sell only for buildings on the root slot.
            gameManager.towerDescription.ShowCannotSellDesctiption(transform.localPosition);
            return;
        }
        if (markButton == button)
        {
            gameManager.SellCurrentBuilding();
        }
        else
        {
            SetMarkButton(button);
            // The range ring is hidden while the sell preview is shown.
            gameManager.selectRing.gameObject.SetActive(false);

            Building selectedBuilding = gameManager.selectedObject.GetComponent<Building>();
            // The refund is the building's cost times the sell rate, truncated to an int: a cost
            // of 100 at a rate of 0.5 gives 50.
            int sell = (int)(selectedBuilding.GetCost() * UnitConfig.GetSellRate());
            gameManager.towerDescription.ShowSellDescription(sell, transform.localPosition);
        }
    }
    /// <summary>
    /// Move acts on the first tap, with no mark step.
    /// </summary>
    public void OnMoveBtnClick(GameObject button)
    {
        gameManager.OnMoveBarrackClick();
        gameManager.towerDescription.ShowMoveDesctiption(transform.localPosition);
    }
    public void OnSpecialBtnLeftClick(GameObject button)//special
    {
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon")
            {
                gameManager.towerDescription.ShowLockDesctiption(transform.localPosition);
            }
            return;
        }
        if (markButton == button)
        {
            // The left branch previews and upgrades to level +1, matching highButtons[0] in Show.
            gameManager.UpgradeSpecial(0);
        }
        else
        {
            SetMarkButton(button);
            gameManager.ShowRangeRing(GetUpgradeRange(1));

            ShowTowerDescription(1);
        }
    }
    public void OnSpecialBtnRightClick(GameObject button)
    {
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon")
            {
                gameManager.towerDescription.ShowLockDesctiption(transform.localPosition);
            }
            return;
        }
        if (markButton == button)
        {
            gameManager.UpgradeSpecial(1);
        }
        else
        {
            SetMarkButton(button);
            // The right branch previews level +2, matching highButtons[1] in Show.
            gameManager.ShowRangeRing(GetUpgradeRange(2));

            ShowTowerDescription(2);
        }
    }
    void Update()
    {
    }
}
