/*
 * Fills the info panel for a unit. SetUnit sets the name, the icon and the armor-type icon, and
 * shows the life counter only for units with a negative team. UpdateInfo, which ObjectInfo also
 * calls every frame, refreshes health, damage, armor or resist, and lives.
 */
using UnityEngine;

public class UnitInfo : MonoBehaviour
{
    public UILabel name;
    public UILabel health;
    public UILabel damage;
    public UILabel armor;
    public UILabel life;
    public UILabel range;
    public UISprite icon;
    public UISprite armorIcon;

    public UISprite liveIcon;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetUnit(Unit unit)
    {
        name.text = string.Empty + unit.displayName;

        bool flag = unit.GetTeam() < 0;
        liveIcon.gameObject.SetActive(flag);
        life.gameObject.SetActive(flag);

        // A positive resist switches the panel to showing resist, with its own icon, instead of
        // armor.
        bool magic = (unit.GetResist() > 0);
        if (magic)
        {
            armorIcon.spriteName = "ic_resist";
        }
        else
        {
            armorIcon.spriteName = "ic_armor";
        }
        armorIcon.MakePixelPerfect();


        // The icon sprite is named after the unit's GameObject name.
        icon.spriteName = unit.name;

        UpdateInfo(unit);
    }

    public void UpdateInfo(Unit unit)
    {
        int maxHealth = unit.GetHealthMax();
        string sMaxHealth = string.Empty;
        if (maxHealth >= 1000)
        {
            // Integer division drops the remainder: 1500 shows as 1k, while 999 stays 999.
            sMaxHealth = string.Empty + maxHealth / 1000 + "k";
        }
        else
        {
            sMaxHealth = string.Empty + maxHealth;
        }
        int curHealth = unit.GetHealth();
        string sCurHealth = string.Empty;
        if (curHealth >= 1000)
        {
            sCurHealth = string.Empty + curHealth / 1000 + "k";
        }
        else
        {
            sCurHealth = string.Empty + curHealth;
        }

        health.text = sCurHealth + "/" + sMaxHealth;

        // A minimum damage of 100 or more is shown as ????? instead of a range.
        if (unit.GetDamageMin() >= 100)
        {
            damage.text = "?????";
        }
        else
        {
            damage.text = string.Empty + unit.GetDamageMin() + "-" + unit.GetDamageMax();
        }
        
        bool magic = (unit.GetResist() > 0);
        if (magic)
        {
            armor.text = string.Empty + unit.GetResist();
        }
        else
        {
            armor.text = string.Empty + unit.GetArmor();
        }

        life.text = string.Empty + unit.GetLive();
    }
}
