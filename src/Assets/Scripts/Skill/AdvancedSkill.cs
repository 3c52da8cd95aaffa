/*
 * Base for unit skills: Start caches the Unit on the same object and that unit's gameManager, and
 * SetSkillData stores the config dictionary, which subclasses read in their own Start after
 * calling base.Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitSkill : MonoBehaviour {
	protected Unit unit;
	protected Dictionary<string, object> skillData;
	protected GameManager gameManager;
	int time;
	
	public virtual void Start() {
		unit = GetComponent<Unit>();
		gameManager = unit.gameManager;
	}
	
	public virtual void Update() 
	{

	}
	
	public void SetSkillData(Dictionary<string, object> skillData) {
		this.skillData = skillData;
	}
	
}
