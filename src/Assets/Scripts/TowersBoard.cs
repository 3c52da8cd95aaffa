/*
 * Tower encyclopedia board: each page shows ROWS tower types by COLUMNS levels, as buttons named
 * by level inside groups named by row. A cell opens only up to the level that the save's
 * encyclopedia records for its type. Selecting an open cell moves the highlight and fills damage,
 * rate of fire, range, name and description from the unit config. Paging wraps both ways and tries
 * to reselect the first cell.
 */
using UnityEngine;
using System.Collections.Generic;

public class TowersBoard : MonoBehaviour
{
    public const int ROWS = 2;

    public const int COLUMNS = 5;

    static string[] towerNames = new string[] { "barrack", "ranged", "artillery", "energy" };

    public Transform selectedRect;

    public Transform buttonsGroup;

    public UILabel pageText;

    public InfoGroup infoGroup;

    public Transform powerGroup;

    public Transform descriptionGroup;

    private bool inited;

    private int page;

    /// <summary>
    /// Integer division: 4 names over 2 rows make 2 pages.
    /// </summary>
    private int totalPage = towerNames.Length / ROWS;

    void Start ()
    {
        SetPage (0);
        inited = true;
    }

    void OnEnable ()
    {
        // The first OnEnable comes before Start, so the first setup is left to Start; later
        // enables go back to page 0.
        if (inited)
        {
            SetPage (0);
        }
    }

    UIImageButton GetButton (int row, int level)
    {
        return buttonsGroup.FindChild (string.Empty + row).FindChild (string.Empty + level).GetComponent <UIImageButton>();
    }

    void UpdateTowerBoard ()
    {
        for (int row = 1; row <= ROWS; row++)
        {
            // Types are 1-based across pages: page 1, row 2 is type 4, which is named "energy".
            int type = page * ROWS + row;
            for (int level = 1; level <= COLUMNS; level++)
            {
                UIImageButton button = GetButton (row, level);
                // A recorded value of 3 opens levels 1 to 3 and hides and disables levels 4 and 5.
                bool opened = level <= MapSelect.gameData.encyclopedia.towers [type - 1];
                UISprite icon = button.transform.FindChild ("Icon").GetComponent <UISprite>();
                icon.gameObject.SetActive (opened);
                if (opened)
                {
                    icon.spriteName = towerNames [type - 1] + "_" + level;
                    icon.MakePixelPerfect ();
                }
                button.SetEnabled (opened);
            }
        }
    }

    void SetPage (int page)
    {
        this.page = page;
        UpdateTowerBoard ();
        SetSelectedTower (GetButton (1, 1).gameObject);
        pageText.text = string.Empty + (this.page + 1) + "/" + totalPage;
    }

    void SetSelectedTower (GameObject button)
    {
        // Locked cells ignore taps, so on a page whose first cell is locked the previous highlight
        // and texts stay.
        if (!button.GetComponent <UIImageButton>().enabled)
        {
            return;
        }

        selectedRect.position = button.transform.position;
        int level = int.Parse (button.name);
        // The type comes from the page and the row group's name, so the group and button names
        // must be the numbers that GetButton uses.
        int type = page * ROWS + int.Parse (button.transform.parent.name);
        string name = Building.GetBuildingName (type, level - 1);

        string damage, rof;
        int range;
        if (type == Building.BUILDING_BARRACK)
        {
            string unitName = UnitConfig.GetBarrackUnit (name);
            damage = UnitConfig.GetUnitDamageMin (unitName) + "-" + UnitConfig.GetUnitDamageMax (unitName);
            rof = string.Empty + UnitConfig.GetUnitRof (unitName);
            range = UnitConfig.GetBarrackRange (name);
        }
        else
        {
            damage = UnitConfig.GetTowerDamageMin (name) + "-" + UnitConfig.GetTowerDamageMax (name);
            rof = string.Empty + UnitConfig.GetTowerRof (name);
            range = UnitConfig.GetTowerRange (name);
        }
        powerGroup.FindChild ("DamageText").GetComponent <UILabel>().text = damage;
        powerGroup.FindChild ("RofText").GetComponent <UILabel>().text = rof;
        powerGroup.FindChild ("RangeText").GetComponent <UILabel>().text = string.Empty + range;

        // The display entries must be strings under "name" and "description", or the lookup or the
        // cast throws.
        Dictionary <string, object> display = UnitConfig.GetBuildingDisplay (name);
        infoGroup.SetTower (type, level);
        infoGroup.name.text = (string) display ["name"];
        descriptionGroup.FindChild ("Description").GetComponent <UILabel>().text = (string) display ["description"];
    }

    public void OnTowerButtonClick (GameObject button)
    {
        SetSelectedTower (button);
    }

    public void OnPrevButtonClick ()
    {
        // With 2 pages, going back from page 0 gives page 1 and going next from page 1 gives page
        // 0.
        SetPage (page == 0 ? totalPage - 1 : page - 1);
    }

    public void OnNextButtonClick ()
    {
        SetPage (page == totalPage - 1 ? 0 : page + 1);
    }
}
