/*
 * Drops a volley of hit bombs around a target point, 0.6 s apart. Each bomb damages ground enemies
 * and portals in an aoe sphere and may leave a timed BurnArea. Start loads stats from the upgrade
 * config before base.Start. Use calls base.Use and then starts SpawBombs, which places each bomb
 * with SpawBomb and resolves it with ActiveBomb.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Bombard : Skill {

	// Use this for initialization
	protected int hit = 3;
	protected int damageMin =15;
	protected int damageMax =30;
	protected int aoe=10;
	protected int burnTime =0;
	protected int burnDamage=0;
	GameObject[] spheres = new GameObject[MAX_COUNT];
	
	
	private bool exploding = false;
	
	float startY = 50f;
	float[] vY = new float[MAX_COUNT];
	private static int MAX_COUNT =7;

	ArrayList bombardParticles;
	ArrayList burnParticles;
	public Bombard()
	{}
	public override void Start () {
		name = BOMBARD;
		recharge =80f;
		UpdateTechTreeConfig();
		base.Start();
	}
	
	/// <summary>
	/// Applies upgrade levels 0 up to the built count in upgrades[5], and later levels overwrite
	/// earlier keys. With nothing built, it falls back to the entry at index MAX_LEVEL. Values are
	/// unboxed as long before narrowing to int, since a boxed value unboxes only to its exact type.
	/// </summary>
	private void UpdateTechTreeConfig()
	{
		string skillId = "bombard";
		if(MapSelect.gameData ==null)
		{
			return;
		}
		
		int[] techTree  =MapSelect.gameData.upgrades;
		List<object> listConfig = UnitConfig.GetUpgradeConfig(skillId);
		bool built =false;
		int i=0;
		for(;i<TechTree.MAX_LEVEL;i++)
		{
			built = i< techTree[5];
			if(!built)
			{
				break;
			}
			Dictionary<string,object> config  = (Dictionary<string,object>)listConfig[i];
			if(config.ContainsKey("hit"))
			{
				hit =(int)(long) config["hit"];
			}
			if(config.ContainsKey("damageMin"))
			{
				damageMin =(int)(long) config["damageMin"];
			}
			if(config.ContainsKey("damageMax"))
			{
				damageMax= (int)(long)config["damageMax"];
			}
			if(config.ContainsKey("aoe"))
			{
				aoe=(int)(long)config["aoe"];
			}
			if(config.ContainsKey("burntime"))
			{
				burnTime=(int)(long)config["burntime"];
			}
			if(config.ContainsKey("burndamage"))
			{
				burnDamage=(int)(long)config["burndamage"];
			}
			if(config.ContainsKey("recharge"))
			{
				recharge=(int)(long)config["recharge"];
			}
		}
		if(i==0)
		{
			Dictionary<string,object> config  = (Dictionary<string,object>)listConfig[TechTree.MAX_LEVEL];
			if(config.ContainsKey("hit"))
			{
				hit =(int)(long) config["hit"];
			}
			if(config.ContainsKey("damageMin"))
			{
				damageMin =(int)(long) config["damageMin"];
			}
			if(config.ContainsKey("damageMax"))
			{
				damageMax= (int)(long)config["damageMax"];
			}
			if(config.ContainsKey("aoe"))
			{
				aoe=(int)(long)config["aoe"];
			}
			if(config.ContainsKey("burntime"))
			{
				burnTime=(int)(long)config["burntime"];
			}
			if(config.ContainsKey("burndamage"))
			{
				burnDamage=(int)(long)config["burndamage"];
			}
			if(config.ContainsKey("recharge"))
			{
				recharge=(int)(long)config["recharge"];
			}
		}
	}
	// Update is called once per frame
	public override void Update () {
		
		base.Update ();
	}
	
	private void ActiveBomb(Vector3 pos,int i)
	{
		
		// Flying enemies and enemies below y -1 are skipped. A collider without an Enemy is
		// checked for a Portal instead.
		Collider[] colliders = Physics.OverlapSphere(pos,aoe,gameManager.enemyLayer.value);
		foreach(Collider c in colliders)
		{
			Enemy target =c.gameObject.GetComponent<Enemy>();
			if(target!=null)
			{
				if(target.IsFly())
				{
					continue;
				}
				if(target.transform.position.y<-1)
				{
					continue;
				}
				
				// Integer Random.Range excludes its upper bound, so the +1 makes damageMax
				// reachable. Each target rolls its own damage.
				int damage = Random.Range(damageMin,damageMax+1);
				target.OnAttacked(damage,0,0);
			}
			else
			{
				Portal portal = c.GetComponent<Portal>();
				if(portal!=null)
				{
					int damage = Random.Range(damageMin,damageMax+1);
					portal.OnAttacked(damage);
				}
			}
		}
		if(burnTime>0){
		// burnDamage is a percentage of a fresh roll: with burnDamage 20 and a roll of 25, the
		// area deals floor(0.2 × 25) = 5 per tick.
		int burnDamageValue = 	Mathf.FloorToInt((float)burnDamage /100*Random.Range(damageMin, damageMax+1));
			GameObject obj =Instantiate(GameManager.GetPrefabs("BurnArea"),pos,Quaternion.identity) as GameObject;
			BurnArea area = obj.GetComponent<BurnArea>();
			area.SetDamage(burnDamageValue);
			area.SetTime(burnTime);		
			obj.AddComponent<FogOfWarRevealer>().radius=10f;
			if(burnParticles ==null)
			{
				burnParticles = new ArrayList();
			}
			GameObject burnParticle;
			// Effects are pooled by bomb index, so bomb i reuses the i-th object from an earlier
			// volley. Only indices not seen before create a new object.
			if(i>= burnParticles.Count)
			{
				burnParticle =Instantiate(GameManager.GetParticlePrefabs("BombardBurning")) as GameObject;
				burnParticles.Add(burnParticle);
			}
			else
			{
				burnParticle = burnParticles[i] as GameObject;
				burnParticle.SetActive(true);
			}
			burnParticle.transform.position = pos +Vector3.up*1f;
			burnParticle.GetComponent<ParticleSystem>().Play(true);
			StartCoroutine(InactiveParticle(burnParticle,burnTime));
		}
		if(bombardParticles ==null)
		{
			bombardParticles = new ArrayList();
		}
		GameObject particle;
		if(i>= bombardParticles.Count)
		{
			particle =Instantiate(GameManager.GetParticlePrefabs("P_SKILL_Bombard_mark")) as GameObject;
			bombardParticles.Add(particle);
		}
		else
		{
			particle = bombardParticles[i] as GameObject;
			particle.SetActive(true);
		}
		particle.transform.position = pos +Vector3.up*1f;
		FogOfWarRevealer fowr =particle.GetComponent<FogOfWarRevealer>();
		if(fowr ==null)
		{
			fowr =particle.AddComponent<FogOfWarRevealer>();
		}
		fowr.radius = aoe+10f;
		particle.GetComponent<ParticleSystem>().Play(true);
		StartCoroutine(InactiveParticle(particle,4f));
	}
	
	public override void Use (Vector3 point)
	{
		base.Use ( point );
		StartCoroutine(SpawBombs(point));
	}
	
	void SpawBomb(Vector3 point,int i)
	{
		Vector3 center = point;
		// Bomb 0 lands on the point, bombs 1 to 4 land at an integer offset of -4 to 3 on x and z,
		// and bombs from index 5 land at a random map point. With the default hit of 3, only the
		// first two cases occur.
		if(i<5)
		{
			if(i!=0)
			{
				center =point +new Vector3(Random.Range(-4,4),0,Random.Range(-4,4));
			}
		}
		else
		{
			
				center = gameManager.GetMap().GetRandomPointInMap();
			
		}
		
		ActiveBomb(center,i);
	}
	
	IEnumerator SpawBombs(Vector3 point)
	{
		for(int i =0;i< hit;i++)
		{
			SpawBomb(point,i);
			yield return new WaitForSeconds(0.6f);
		}
	}
}
