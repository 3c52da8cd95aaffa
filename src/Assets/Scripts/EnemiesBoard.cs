/*
 * Shows a paged 3x4 grid of enemy buttons and, for the selected enemy, its stats, large icon,
 * name, description and special text from UnitConfig. SetPage fills the grid for a page and then
 * selects its first button; clicks, Prev and Next route back through SetPage or SetSelectedEnemy.
 * Each button's enemy id comes from the page and the button's place in the grid, so the grid
 * builder and SetSelectedEnemy must map names the same way. Enemy 0 always counts as unlocked; the
 * others follow the saved encyclopedia flags in MapSelect.gameData.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemiesBoard : MonoBehaviour
{
    public const int ROWS = 3;

    public const int COLUMNS = 4;

    public EncyclopediaBoard encyclopediaBoard;

    public GameObject enemyButton;

    public Transform selectedRect;

    public Transform buttonsGroup;

    public UILabel pageText;

    private bool inited;

    public InfoGroup infoGroup;

    public Transform powerGroup;

    private int page;

    private int totalPage;

    public Transform descriptionGroup;

    /// <summary>
    /// This is false on screens narrower than 1.5:1. The first grid fill then shifts the buttons
    /// left once and sets this to true.
    /// </summary>
    bool initPosition = ((float)Screen.width / (float)Screen.height) >= 1.5f;

    void Start ()
    {
        // Four pages of 12 give 48 slots; slots at or beyond UnitConfig.ENEMY_COUNT are hidden.
        totalPage = 4;
        SetPage (0);
        
        inited = true;
    }

    // Update is called once per frame
    void Update ()
    {
    }

    void OnEnable ()
    {
        if (inited)
        {
            // Reopening the board always returns to page 0. The first enable is skipped because
            // Start does the same.
            SetPage (0);
        }
    }

    UIImageButton UpdateEnemyBoard ()
    {
        UIImageButton firstButton = null;

        for (int i = 0; i < 12; i++)
        {
            int index = page * ROWS * COLUMNS + i;
            // Buttons live at buttonsGroup/<row>/<column>. For i = 5, column = 5/4+1 = 2 and row =
            // 5%4+1 = 2; on page 1 the index is 12+5 = 17.
            int column = i / COLUMNS + 1;
            int row = i % COLUMNS + 1;

            UIImageButton button = buttonsGroup.FindChild (string.Empty + row).
                FindChild (string.Empty + column).GetComponent <UIImageButton>();

            if (!initPosition)
            {
                // The shift is 30 units per step of row, so row 4 moves 90 units left.
                button.transform.localPosition -= 
                    new Vector3((row - 1) * 30, 0, 0);
            }

            if (i == 0)
            {
                firstButton = button;
            }

            button.gameObject.SetActive (index < UnitConfig.ENEMY_COUNT);

            if (button.gameObject.activeSelf)
            {
                // Enemy 0 is treated as unlocked whatever the saved flags say.
                bool opened = index == 0 ? true : MapSelect.gameData.encyclopedia.units [index];
                
                UISprite icon = button.transform.FindChild("Icon").GetComponent <UISprite>();
                if (opened)
                {                    
                    icon.gameObject.SetActive(true);
                    string enemyName = UnitConfig.GetUnitNameById (index) + string.Empty;
                    icon.MakePixelPerfect ();
                    icon.spriteName = enemyName;
                }
                else
                {
                    icon.gameObject.SetActive (false);
                }

                button.SetEnabled (opened);
            }
        }

        initPosition = true;

        return firstButton;
    }

    void SetPage (int page)
    {
        this.page = page;
        UIImageButton firstButton = UpdateEnemyBoard ();
        // The page's first slot is selected. SetSelectedEnemy returns early if that button's
        // component is disabled, leaving the previous enemy's details in place.
        SetSelectedEnemy (firstButton.gameObject);
        // Shows, for example, "2/4" for page index 1.
        pageText.text = string.Empty + (this.page + 1) + "/" + totalPage;
    }

    void SetSelectedEnemy (GameObject button)
    {
        if (!button.GetComponent <UIImageButton>().enabled)
        {
            return;
        }
        
        selectedRect.position = button.transform.position;
        int column = int.Parse (button.name) - 1;
        int row = int.Parse (button.transform.parent.name) - 1;
        // Reverses the grid mapping: the button's own name is the column value and its parent's
        // name is the row. For button "2" under parent "3" on page 1, column is 1, row is 2, and
        // the id is 12 + 4 + 2 = 18.
        int enemyId = page * ROWS * COLUMNS + COLUMNS * column + row;
        
        string name = UnitConfig.GetUnitNameById (enemyId);
        
        // Damage is shown as "min-max".
        powerGroup.FindChild ("DamageText").GetComponent <UILabel> ().text = string.Empty +
            UnitConfig.GetUnitDamageMin (name) + "-" + UnitConfig.GetUnitDamageMax (name);
        powerGroup.FindChild ("ResistText").GetComponent <UILabel> ().text = string.Empty +
            UnitConfig.GetUnitResist (name);
        powerGroup.FindChild ("ArmorText").GetComponent <UILabel> ().text = string.Empty +
            UnitConfig.GetUnitArmor (name);
        powerGroup.FindChild ("HealthText").GetComponent <UILabel> ().text = string.Empty +
            UnitConfig.GetUnitHealth (name);
        powerGroup.FindChild ("SpeedText").GetComponent <UILabel> ().text = string.Empty +
            UnitConfig.GetUnitSpeed (name);
        powerGroup.FindChild ("LifeText").GetComponent <UILabel> ().text = string.Empty +
            UnitConfig.GetUnitLive (name);

        string buildingName = UnitConfig.GetUnitNameById (enemyId);
        
        UISprite sprite = infoGroup.transform.FindChild("Icon").GetComponent <UISprite>();
        sprite.spriteName = buildingName + "_large";
        sprite.MakePixelPerfect ();
        
        // The display entry must hold string values under "name", "description" and "special".
        Dictionary <string, object> display = UnitConfig.GetUnitDisplay (buildingName);
        
        string buildingTitle = (string) display ["name"];
        infoGroup.transform.FindChild ("Name").GetComponent <UILabel>().text = buildingTitle;
        
        string description = (string) display ["description"];
        descriptionGroup.transform.FindChild ("Description").GetComponent <UILabel>().text = description;

        string special = (string) display ["special"];

        descriptionGroup.transform.FindChild ("SpecialText").GetComponent <UILabel>().text = special;
    }
    
    public void OnEnemiesButtonClick (GameObject button)
    {
        SetSelectedEnemy (button);
    }
    
    public void OnBackButtonClick ()
    {
        // Hides this board and has the parent re-show its buttons group.
        gameObject.SetActive (false);
        this.encyclopediaBoard.HideBoards ();
    }
    
    bool IsOpenedEnemy (int id)
    {
        return id == 0 ? true : MapSelect.gameData.encyclopedia.units [id];
    }
    
    public void OnPrevButtonClick ()
    {
        int prePage = page - 1;
        
        if (prePage < 0)
        {
            // Wraps from the first page to the last, so page 0 goes to page 3.
            prePage = totalPage - 1;
        }
        
        SetPage (prePage);
    }
    
    public void OnNextButtonClick ()
    {
        int nextPage = page + 1;
        
        if (nextPage == totalPage)
        {
            // Wraps from the last page back to page 0.
            nextPage = 0;
        }
        
        SetPage (nextPage);
    }
}
