/*
 * Fills the info panel for a barrack or the citadel. SetBarrack sets the name and icon, then
 * UpdateInfo shows the health, damage range and armor of the unit the building produces, read from
 * UnitConfig. For a barrack it also shows the respawn time. ObjectInfo calls UpdateInfo every
 * frame while the panel is shown.
 */
using UnityEngine;

public class BarrackInfo : MonoBehaviour
{

    public UILabel name;
    public UILabel health;
    public UILabel damage;
    public UILabel armor;
    public UILabel reborn;
    public UISprite icon;
    private string[] buildingType = new string[] { "barrack", "ranged", "artillery", "energy" };

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetBarrack(Barrack barrack)
    {
        name.text = barrack.displayName;
        // Building types 1 to 4 map onto the names array, and levels are shown one-based: type 2
        // at level 0 gives ranged_1.
        icon.spriteName = buildingType[barrack.GetBuildingType() - 1] + "_" + (barrack.GetLevel() + 1);
        UpdateInfo(barrack);
    }
    public void SetBarrack(Citadel barrack)
    {
        name.text = barrack.displayName;
        icon.spriteName = "citadel";
        UpdateInfo(barrack);
    }

    public void UpdateInfo(Barrack barrack)
    {
        string unitName = barrack.GetUnitName();
        
        health.text = string.Empty + UnitConfig.GetUnitHealth(unitName);
        damage.text = string.Empty + UnitConfig.GetUnitDamageMin(unitName) + "-" + UnitConfig.GetUnitDamageMax(unitName);
        armor.text = string.Empty + UnitConfig.GetUnitArmor(unitName);
        reborn.text = string.Empty + barrack.GetRespawnTime();
    }
    public void UpdateInfo(Citadel barrack)
    {
        string unitName = barrack.GetUnitName();

        health.text = string.Empty + UnitConfig.GetUnitHealth(unitName);
        damage.text = string.Empty + UnitConfig.GetUnitDamageMin(unitName) + "-" + UnitConfig.GetUnitDamageMax(unitName);
        armor.text = string.Empty + UnitConfig.GetUnitArmor(unitName);
        // The citadel has no respawn value, so its label is cleared.
        reborn.text = string.Empty; 
    }
}
