/*
 * Loads the dual-wield damage for the barrack's current level. Level is 1-based, and zero or
 * out-of-range levels change nothing. On level 1 it registers itself through SetDualWield with
 * each non-null unit in the array that Start took from the barrack.
 */
using System.Collections.Generic;
using UnityEngine;

public class DualWield : SpecialSkill
{
    protected Barrack barrack;
    protected AllyUnit[] units;
    public int damage;

    public override void Start()
    {
        barrack = GetComponent<Barrack>();
        units = barrack.GetUnits();
    }

    public override void Update()
    {
    }

    protected override void UpdateLevel()
    {
        Dictionary<string, object> barrackConfig = barrack.GetConfig();
        Dictionary<string, object> special = barrackConfig["special"] as Dictionary<string, object>;
        List<object> skillDetail = special[skillName] as List<object>;


        if (level > skillDetail.Count || level <= 0)
        {
            return;
        }

        Dictionary<string, object> config = skillDetail[level - 1] as Dictionary<string, object>;


        damage = (int)((long)config["damage"]);

        if (level == 1)
        {
            foreach (AllyUnit unit in units)
            {
                if (unit != null)
                {
                    unit.SetDualWield(this);
                }
            }
        }
    }
}
