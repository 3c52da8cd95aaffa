/*
 * Fills one achievement row from UnitConfig text by achievement id. When the saved game data marks
 * that achievement as not completed, it greys the name and description and switches the icon to
 * its "_disable" variant.
 */
using UnityEngine;

public class AchievementItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel name;
    public UILabel description;
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
    public void SetAchievement(int id)
    {
        name.text = UnitConfig.GetAchievementName(id);
        description.text = UnitConfig.GetAchievementDescription(id);
        bool isCompleted = MapSelect.gameData.achievement.completed[id];
        // Icons are named by one-based id, so id 0 uses "1", or "1_disable" when not completed.
        string achievementIcon = "" + (id + 1);
        Color color = new Color(1, 1, 1, 1);
        if (!isCompleted)//not completed
        {
            color = new Color(0.5f, 0.5f, 0.5f, 1);
            achievementIcon += "_disable";
        }
        name.color = color;
        description.color = color;
        icon.spriteName = achievementIcon;
        icon.MakePixelPerfect();
    }
}
