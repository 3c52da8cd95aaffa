/*
 * Shows the details of the map chosen in MapSelect: earned stars, the campaign, heroic and iron
 * mode buttons, completion text, description, mini map and a difficulty toggle. OnEnable sets
 * MapSelect.mode to -1 before selecting campaign, so SetSelectMode is not skipped as a repeat.
 * That call refreshes the toggle buttons, the completion label, the description and the social
 * leaderboard. The shared state lives in static MapSelect fields (level, mode, gameData) that
 * other screens also use. The battle button hands off to LoadingGroup, and the close button
 * returns to MapSelect.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleBoard : MonoBehaviour
{
    public static string[] BUTTON_LABELS = new string[] { "CAMPAIGN", "HEROIC", "IRON" };
    public MapSelect mapSelect;

    public Transform starGroup;
    public Transform buttonGroup;

    public MapData mapData;

    public UILabel completeLabel;
    public UISprite difficultText;

    List<object> mapConfigs;

    public UILabel nameText;
    public UILabel desctiptionText;
    public UISprite miniMap;
    public UILabel showMoreText;
    public GameObject iconGroup;

    public GameObject fullDesGroup;
    public UILabel fullDesName;
    public UILabel fullDesDescription;

    float descriptionX;
    public Transform leftBoard;

    bool inited;

    /// <summary>
    /// Computed once in the field initializer; aspect ratios under 1.5, such as 4:3 at 1.33, count
    /// as iPad.
    /// </summary>
    bool isIpad = Screen.width * 1.0f / Screen.height < 1.5f;
	// Use this for initialization
	void Start ()
	{
	    // Set before the manual OnEnable call so that its guard lets the refresh run.
	    inited = true;
        // Stores the description label's original x so that each mode can offset from it instead
        // of adding to it repeatedly.
        descriptionX = desctiptionText.transform.localPosition.x;

	    if (isIpad)
	    {
            // Narrower iPad screens get a left board that is 500 units wide.
            leftBoard.transform.localScale = new Vector3(500, leftBoard.transform.localScale.y, 1);
	    }
        OnEnable();
	}
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnCloseButtonClick();
        }
    }
    void OnEnable()
    {
        if (!inited)
        {
            return;
        }
        UpdateStarGroup();
        UpdateButtonGroup();
        MapSelect.mode = -1;
        SetSelectMode(MapSelect.CAMPAIGN);
        UpdateCompleteText();
        UpdateModesDescription();
        difficultText.spriteName = "battle_text_" + MapSelect.GAME_DIFFICULT[MapSelect.gameData.difficult].ToLower();
        difficultText.MakePixelPerfect();
        OnCloseFullDesClick();
        EasyAnalytics.Instance.sendView("battle map");
    }
	//star group.
    void UpdateStarGroup()
    {
        Color fill = new Color(1, 1, 1, 1);
        Color unFill = new Color(0.5f, 0.5f, 0.5f, 1);
        // Children 0 to 2 are lit up to mapData.star, child 3 lights when heroic is completed and
        // child 4 when iron is; any further children are left alone.
        for (int i = 0; i < starGroup.childCount; i++)
        {
            if (i < 3)
            {
                starGroup.GetChild(i).gameObject.GetComponent<UISprite>().color = i < mapData.star ? fill : unFill;
            }
            if (i == 3)
            {
                starGroup.GetChild(i).gameObject.GetComponent<UISprite>().color = mapData.heroic > 0 ? fill : unFill;
            }
            if (i == 4)
            {
                starGroup.GetChild(i).gameObject.GetComponent<UISprite>().color = mapData.iron > 0 ? fill : unFill;
            }
        }

    }
    void UpdateButtonGroup()
    {
        // Starts at 1 and stops before 3, so only children 1 and 2 are locked until the map has at
        // least one star; child 0 is never gated here.
        for (int i = 1; i < buttonGroup.childCount; i++)
        {
            if (i < 3)
            {
                Transform group = buttonGroup.GetChild(i);
                UISprite label = group.FindChild("Label").GetComponent<UISprite>();
                UISprite bg = group.FindChild("Background").GetComponent<UISprite>();
                int open = mapData.star;
                bool isOpened = open > 0;
                Color color = new Color(255, 255, 255, 255);
                if (isOpened)
                {
                }
                else
                {
                    color = new Color(0.5f, 0.5f, 0.5f, 255);
                }
                label.color = color;
                bg.color = color;
                group.GetComponent<UIToggleButton>().SetEnabled(isOpened);
                // Every gated button starts inactive; SetSelectMode then marks the chosen mode's
                // button.
                group.GetComponent<UIToggleButton>().SetActive(false);
            }
        }
    }

    void UpdateModesDescription()
    {
        string description = string.Empty;
        showMoreText.gameObject.SetActive(false);
        mapConfigs = UnitConfig.GetMapConfig();
        float x = descriptionX;
        iconGroup.SetActive(false);
        // Map configs are indexed by MapSelect.level and provide the name, description, heroic and
        // iron strings.
        Dictionary<string, object> maps = mapConfigs[MapSelect.level] as Dictionary<string, object>;
        if (MapSelect.mode == MapSelect.CAMPAIGN)
        {
            description = (string)maps["description"];

            fullDesDescription.text = description;
            // Campaign text longer than 80 characters is cut at the last space at or before index
            // 80, "..." is appended and the show-more link appears, while fullDesDescription keeps
            // the whole text; if no space is found, the text stays whole.
            int lineLenth = 80;//no display multi lines
            if (description.Length > lineLenth)
            {
                for (int i = lineLenth; i >= 0; i--)
                {
                    if (description[i] == ' ')
                    {
                        description = description.Substring(0, i) + "...";
                        showMoreText.gameObject.SetActive(true);
                        break;
                    }
                }
            }
        }
        if (MapSelect.mode == MapSelect.HEROIC)
        {
            description = (string)maps["heroic"];
            // Heroic and iron descriptions move 40 units right to make room for the icon group.
            x = x + 40;
            iconGroup.SetActive(true);
        }
        if (MapSelect.mode == MapSelect.IRON)
        {
            description = (string)maps["iron"];
            x = x + 40;
            iconGroup.SetActive(true);
        }
        if (iconGroup.activeSelf)
        {
            string[] lines = description.Split('\n');
            // The third icon shows only when the description has more than two lines.
            iconGroup.transform.GetChild(2).gameObject.SetActive(lines.Length > 2);
        }
        desctiptionText.text = description;
        desctiptionText.transform.localPosition = new Vector3(x, desctiptionText.transform.localPosition.y, desctiptionText.transform.localPosition.z);
        miniMap.spriteName = "map" + (MapSelect.level + 1);
        nameText.text = (string)maps["name"];
        fullDesName.text = nameText.text;
    }

    void UpdateCompleteText()
    {
        bool isSurvivalCompleted = false;
        int completed = 0;
            if (MapSelect.mode == MapSelect.CAMPAIGN)
            {
                completed = mapData.campaign;
            }
            if (MapSelect.mode == MapSelect.HEROIC)
            {
                completed = mapData.heroic;
            }
            if (MapSelect.mode == MapSelect.IRON)
            {
                completed = mapData.iron;
            }
            isSurvivalCompleted = completed > 0;
        completeLabel.gameObject.SetActive(isSurvivalCompleted);
        if (isSurvivalCompleted)
        {
            // The stored completion value also serves as the index into GAME_DIFFICULT, and
            // [00FF00]...[-] is NGUI colour markup that makes "Done" green.
            completeLabel.text = MapSelect.GAME_DIFFICULT[completed] +": [00FF00]Done[-]";
        }
        else
        {
            completeLabel.text = string.Empty;
        }
    }
    void SetSelectMode(int mode)
    {
        // Picking the mode that is already selected does nothing.
        if (MapSelect.mode == mode)
        {
            return;
        }
        // Turns the previous button back on so it can be picked again; -1 means no mode has been
        // chosen yet.
        if (MapSelect.mode >= 0)
        {
            buttonGroup.GetChild(MapSelect.mode).GetComponent<UIToggleButton>().SetActive(false);
            buttonGroup.GetChild(MapSelect.mode).GetComponent<UIToggleButton>().SetEnabled(true);
        }
        MapSelect.mode = mode;
        // The chosen mode's button is disabled; the click handlers below only switch mode when the
        // button's UIToggleButton is enabled.
        buttonGroup.GetChild(MapSelect.mode).GetComponent<UIToggleButton>().SetEnabled(false);
        UpdateCompleteText();
        UpdateModesDescription();
        SocialManager.instance.RefreshLeaderBoard();
    }
    public void OnCampaignButtonClick(GameObject button)
    {

        if (button.GetComponent<UIToggleButton>().enabled)
        {
            SetSelectMode(MapSelect.CAMPAIGN);
        }
    }
    public void OnHeroicButtonClick(GameObject button)
    {
        if (button.GetComponent<UIToggleButton>().enabled)
        {
            SetSelectMode(MapSelect.HEROIC);
        }
    }
    public void OnIronButtonClick(GameObject button)
    {
        if (button.GetComponent<UIToggleButton>().enabled)
        {
            SetSelectMode(MapSelect.IRON);
        }
    }
    public void OnBattleButtonClick()
    {
        // Applies the chosen difficulty to the unit config before the fade-in and the handoff to
        // LoadingGroup.
        UnitConfig.UpdateGameDifficulty();
        LoadingGroup.nextPanelId = 8;
        LoadingGroup.instance.FadeIn();
    }
    public void OnCloseButtonClick()
    {
        mapSelect.HideBattleBoard();
    }

    public void OnDifficultButtonClick()
    {
        // Cycles the difficulty from NORMAL up to HARD and back to NORMAL, then reloads the sprite
        // named "battle_text_" plus the lower-cased difficulty name.
        MapSelect.gameData.difficult++;
        if (MapSelect.gameData.difficult > MapSelect.HARD)
        {
            MapSelect.gameData.difficult = MapSelect.NORMAL;
        }
        difficultText.spriteName = "battle_text_" + MapSelect.GAME_DIFFICULT[MapSelect.gameData.difficult].ToLower();
        difficultText.MakePixelPerfect();
    }
    public void OnShowMoreClick()
    {
        NGUITools.SetActive(fullDesGroup.gameObject, true);
    }
    public void OnCloseFullDesClick()
    {
        NGUITools.SetActive(fullDesGroup.gameObject, false);

    }
}
