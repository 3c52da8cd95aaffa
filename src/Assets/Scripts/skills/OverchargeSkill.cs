/*
 * Chains a hit from one enemy to nearby ones. Use(Unit) triggers the base skill and starts Attack,
 * which damages up to hit enemies 0.2 s apart, each jump weaker than the last. GetNearUnit picks
 * the next target, and CreateParticle draws a beam for each jump.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class OverchargeSkill : Skill{
	private int hit;
	private int range ;
	private int damageMin;
	private int damageMax;
	private int rate = 80;
	
	private ArrayList particles;
	private ArrayList units = new ArrayList();
	public OverchargeSkill()
	{}
	public override void Start () {
		name = OVERCHARGE;
		UpdateTechTreeConfig();
		base.Start();
		
	}
	
	private void UpdateTechTreeConfig()
	{
		string skillId = "overcharge";
		if(MapSelect.gameData ==null)
		{
			return;
		}
		List<object> listConfig = UnitConfig.GetUpgradeConfig(skillId);
			Dictionary<string,object> config  = (Dictionary<string,object>)listConfig[TechTree.MAX_LEVEL];
			// All five keys are read by direct indexing, so each one must exist in the config
			// entry.
			hit =(int)(long) config["hit"];
			damageMin =(int)(long) config["damageMin"];
			damageMax= (int)(long)config["damageMax"];
			range=(int)(long)config["range"];
			recharge=(int)(long)config["recharge"];
	}
	// Update is called once per frame
	public override void Update () {
		 base.Update();
	}
	
	
	public override void Use(Vector3 point)
	{
		base.Use(point);
		
	}
	
	public void Use(Unit unit)
	{
		Use(unit.transform.position);
		StartCoroutine(Attack((Enemy)unit));
	}
	
	private Enemy GetNearUnit(Vector3 pos)
	{
		Collider[] colliders = Physics.OverlapSphere(pos,range,gameManager.enemyLayer.value);
		foreach(Collider c in colliders)
		{
			Enemy target =c.gameObject.GetComponent<Enemy>();
			// units holds the enemies already hit in a chain, so a jump never returns to one of
			// them. The list is cleared only when a chain ends.
			if(target!=null && !units.Contains(target))
			{
				
				if(target.transform.position.y<-1)
				{
					continue;
				}
				return target;
			}
		}
		return null;
	}
	
	private IEnumerator Attack(Enemy unit)
	{
		// The first beam drops from 120 units above the target. Later beams run from the previous
		// end point to 5 units above the next enemy.
		Vector3 startPos = unit.transform.position + new Vector3(0,120,0);
		Vector3 endPos = unit.transform.position+new Vector3(0,5,0);
		int damage = Random.Range(damageMin,damageMax+1);
		for(int i =0;i<hit;i++)
		{
			if(unit ==null)
			{
				continue;
			}
			units.Add(unit);
			Vector3 pos =unit.transform.position;
			CreateParticle(startPos,endPos,i);
			unit.OnAttacked(damage);
			unit  = GetNearUnit(pos);
			if(unit==null)
			{
				break;
			}
			// Each jump keeps 80% of the damage, rounded down: 20, 16, 12, 9.
			damage = Mathf.FloorToInt(damage*rate/100f);
			startPos = endPos;
			endPos = unit.transform.position+new Vector3(0,5,0);
			yield return new WaitForSeconds(0.2f);
		}
		units.Clear();
		
	}
	
	private void CreateParticle(Vector3 pos1,Vector3 pos2,int i)
	{
		if(particles ==null)
		{
			particles = new ArrayList();
		}
		GameObject particle;
		if(i>= particles.Count)
		{
			particle =Instantiate(GameManager.GetParticlePrefabs("SkillOvercharge")) as GameObject;
			particles.Add(particle);
		}
		else
		{
			particle = particles[i] as GameObject;
		}
		particle.SetActive(true);
		particle.transform.position = pos1;
		ParticleSystem p = particle.GetComponent<ParticleSystem>();
		ParticleSystemRenderer renderer = p.renderer as ParticleSystemRenderer ;
		particle.transform.LookAt(pos2);
		particle.transform.Rotate(new Vector3(180,0,0));
		// Stretches the beam to span the gap: a 115-unit gap with startSize 5 gives lengthScale
		// 23.
		renderer.lengthScale = Vector3.Distance(pos1,pos2)/p.startSize;
		p.Play(true);
		StartCoroutine(InactiveParticle(particle,0.5f));
	}
}
