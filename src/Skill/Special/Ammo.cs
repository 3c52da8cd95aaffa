/*
 * Copies burn damage and burn time for the current level from the tower's special config onto the
 * tower. Level is 1-based, so level 1 reads the first entry. A level of zero or beyond the list
 * changes nothing, and Update does nothing.
 */
using System.Collections.Generic;

public class Ammo : SpecialSkill
{
    Tower tower;

    public override void Start()
    {
        tower = GetComponent<Tower>();
    }
    protected override void UpdateLevel()
    {
        Dictionary<string, object> towerConfig = tower.GetConfig();
        if (towerConfig.ContainsKey("special"))
        {
            Dictionary<string, object> special = towerConfig["special"] as Dictionary<string, object>;
            List<object> skillDetail = special[skillName] as List<object>;


            if (level > skillDetail.Count || level <= 0)
            {
                return;
            }

            Dictionary<string, object> config = skillDetail[level - 1] as Dictionary<string, object>;

            tower.burnDamage = (int)((long)config["damage"]);
            tower.burnTime = (int)((long)config["time"]);
        }

    }

    public override void Update()
    {
    }

}
