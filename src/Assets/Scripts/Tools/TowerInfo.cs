/*
 * Fills the info panel for a tower. SetTower sets the name, picks the magic or physical damage
 * icon, resizes it with MakePixelPerfect and chooses the tower icon. UpdateInfo, which ObjectInfo
 * also calls every frame, refreshes the damage range, rate of fire and range.
 */
using UnityEngine;

public class TowerInfo : MonoBehaviour
{
    public UILabel name;
    public UILabel damage;
    public UILabel rof;
    public UILabel range;
    public UISprite icon;
    public UISprite damageIcon;


    private string[] buildingType = new string[] { "barrack", "ranged", "artillery", "energy" };

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetTower(Tower tower)
    {
        name.text = tower.displayName;

        bool magic = (tower.GetDamageType() == DamageType.MAGIC);
        if (magic)
        {
            damageIcon.spriteName = "ic_magic";
        }
        else
        {
            damageIcon.spriteName = "ic_damage";
        }
        damageIcon.MakePixelPerfect();

        if (tower.buildingType >= 0)
        {
            // Type and level both map one-based: type 3 at level 1 gives artillery_2, while a
            // negative type falls back to mobiturret.
            icon.spriteName = buildingType[tower.GetBuildingType() - 1] + "_" + (tower.GetLevel() + 1);
        }
        else
        {
            icon.spriteName = "mobiturret";
        }

        UpdateInfo(tower);
    }

    public void UpdateInfo(Tower tower)
    {
        damage.text = string.Empty + tower.GetDamageMin() + "-" + tower.GetDamageMax();
        rof.text = string.Empty + tower.GetRof();
        range.text = string.Empty + tower.GetRange();
    }
}
