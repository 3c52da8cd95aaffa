/*
 * Spawns a MobilTurret at the chosen point and configures it from this skill's upgrade entry.
 * Stats come only from the entry at index MAX_LEVEL, whatever has been built. They stay at zero
 * when MapSelect.gameData is null.
 */
using UnityEngine;
using System.Collections.Generic;
public class MobilTurretSkill : Skill {
	
	// Use this for initialization
	
	int time;
	int range ;
	int damageMin;
	int damageMax;
	float rof;
	bool attackGround;
	bool attackAir;
	GameObject buildFinshObj;
	public MobilTurretSkill()
	{}
	
	public override void Start () {
		name = MOBITURRET;
		UpdateTechTreeConfig();
		base.Start();
		
	}
	
	private void UpdateTechTreeConfig()
	{
		string skillId = "mobilturret";
		if(MapSelect.gameData ==null)
		{
			return;
		}
		
		List<object> listConfig = UnitConfig.GetUpgradeConfig(skillId);
			Dictionary<string,object> config  = (Dictionary<string,object>)listConfig[TechTree.MAX_LEVEL];
			if(config.ContainsKey("time"))
			{
				time =(int)(long) config["time"];
			}
			if(config.ContainsKey("damageMin"))
			{
				damageMin =(int)(long) config["damageMin"];
			}
			if(config.ContainsKey("damageMax"))
			{
				damageMax= (int)(long)config["damageMax"];
			}
			if(config.ContainsKey("range"))
			{
				range=(int)(long)config["range"];
			}
			if(config.ContainsKey("recharge"))
			{
				recharge=(int)(long)config["recharge"];
			}
			if(config.ContainsKey("rof"))
			{
				// rof is stored as a boxed double, unlike the integer keys, so it is unboxed as
				// double before narrowing to float.
				rof=(float)(double)config["rof"];
			}
			if(config.ContainsKey("attack"))
			{
				// When attack is present, both its ground and air keys must exist, or the indexing
				// throws.
				Dictionary<string,object> attack=(Dictionary<string,object>)config["attack"];
				attackGround=(bool)attack["ground"];
				attackAir= (bool)attack["air"];
			}
	}
	// Update is called once per frame
	public override void Update () {
		base.Update ();
	}
	
	public override void Use (Vector3 point)
	{
		base.Use ( point );
		GameObject mobileTurret = Instantiate(GameManager.GetPrefabs(MOBITURRET),point,Quaternion.identity) as GameObject;
		MobilTurret mobilTurretScript = mobileTurret.GetComponent<MobilTurret>();
		mobilTurretScript.SetTime(time);
		mobilTurretScript.SetDamage(damageMin,damageMax);
		mobilTurretScript.SetRof(rof);
		mobilTurretScript.SetAttack(attackGround,attackAir);
		mobilTurretScript.SetRange(range);
		// One build-finish effect is created on first use. After that it is reactivated, moved and
		// replayed at each new point.
		if(buildFinshObj ==null)
		{
			buildFinshObj =Instantiate(gameManager.buildFinishPref) as GameObject;
		}
		buildFinshObj.SetActive(true);
		buildFinshObj.particleSystem.Play();
		buildFinshObj.transform.position =point;
		StartCoroutine(InactiveParticle(buildFinshObj,4f));
	}
}
