/*
 * Fills a name label and a sprite for either a tower, from its type and level, or an enemy, from
 * its id.
 */
using UnityEngine;

public class InfoGroup : MonoBehaviour
{
    public UILabel name;
    public UILabel descrition;
    public UISprite sprite;

    static string[] towerNames = new string[4]
    {
        "barrack",
        "ranged",
        "artillery",
        "enegy"
    };

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
    }

    public void SetTower (int type, int level)
    {
        string buildingName = Building.GetBuildingName (type, level - 1);
        
        name.text = buildingName;
        // Type and level are 1-based, so type 2 at level 3 gives "btn_encyc_ranged_3".
        sprite.spriteName = "btn_encyc_" + towerNames [type - 1] + "_" + level;
    }

    public void SetEnemy (int id)
    {
        string buildingName = UnitConfig.GetUnitNameById (id);
        
        name.text = buildingName;
        sprite.spriteName = buildingName + "_icon";
    }
}
