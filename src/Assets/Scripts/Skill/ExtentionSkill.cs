/*
 * Attaches the skill component named by the config's name entry and hands it the config before its
 * Start runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitSkillConfig {
	public static void LoadSkill(GameObject gameObject, Dictionary<string, object> skill) {
		string skillName = skill["name"] as string;
		UnitSkill skillObj = gameObject.AddComponent(skillName) as UnitSkill;
		skillObj.SetSkillData(skill);
	}
}
