/*
 * Runs the tech-upgrade board over the current save's upgrade counts: enabling it tints each
 * button and shows the unused stars, tapping a button shows its texts and star cost, and buying
 * raises that tech's count, saves, and refreshes this board and the map board.
 */
using UnityEngine;

public class TechTree : MonoBehaviour
{
	public static int MAX_LEVEL = GameData.TECH_LEVEL_MAX;

	public MapSelect mapSelect;
	public Transform buttons;
	public UILabel starText;
	public UILabel nameText;
	public UILabel descriptionText;
	public UILabel costText;

	TechTreeBtn selected;

	void OnEnable ()
	{
		UpdateData ();
	}

	// each button bright when bought, grey when not; the unused stars
	public void UpdateData ()
	{
		int[] upgrades = MapSelect.gameData.upgrades;
		foreach (TechTreeBtn button in buttons.GetComponentsInChildren <TechTreeBtn>())
		{
			// Costs and texts index levels from 0, so the level-1 button reads entry 0.
			button.star = UnitConfig.GetUpgradeStar (button.techName, button.level - 1);
			// A button is bright once the tech's bought count reaches its level: a count of 2
			// lights levels 1 and 2 and greys level 3 and up.
			float color = button.level <= upgrades [UnitConfig.GetTechIdByName (button.techName)] ? 1.0f : 0.5f;
			button.GetComponent <UISprite>().color = new Color (color, color, color, 1);
		}
		starText.text = string.Empty + GameData.GetUnusedStar (MapSelect.slot);
	}

	public void OnTechButtonClick (GameObject button)
	{
		selected = button.GetComponent <TechTreeBtn>();
		nameText.text = UnitConfig.GetUpgradeNameByLevel (selected.techName, selected.level - 1);
		descriptionText.text = UnitConfig.GetUpgradeDescriptionByLevel (selected.techName, selected.level - 1);
		costText.text = string.Empty + selected.star;
	}

	// only the next level of its tree, and only with stars enough
	public void OnBuyButtonClick ()
	{
		if (selected == null)
		{
			return;
		}
		int[] upgrades = MapSelect.gameData.upgrades;
		int id = UnitConfig.GetTechIdByName (selected.techName);
		// The stored count must be exactly one below the button's level, so levels sell in order:
		// with 1 bought, only level 2 sells.
		if (upgrades [id] != selected.level - 1 || GameData.GetUnusedStar (MapSelect.slot) < selected.star)
		{
			return;
		}
		upgrades [id]++;
		MapSelect.SaveData ();
		UpdateData ();
		mapSelect.UpdateMapButtons ();
	}

	public void OnCloseButtonClick ()
	{
		mapSelect.HideTechTreeBoard ();
	}
}
