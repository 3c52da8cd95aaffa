/*
 * A temporary turret that searches for a visible enemy once per second, turns its joint toward it,
 * fires when aligned and off cooldown, and destroys itself when its time runs out. The setters run
 * right after Instantiate, before Start, so Start's fog radius of range+10 already uses the
 * configured range.
 */
using UnityEngine;
public class MobilTurret : Tower {

	// Use this for initialization
	
	float time;
	public MobilTurret()
	{
		
	}
	void Start () {
		buildingType =-1;
		gameManager = GameManager.instance;
		 rangeRing = gameManager.selectRing.transform;
		fogOfWarRevealer =this.gameObject.AddComponent<FogOfWarRevealer>();
		fogOfWarRevealer.radius = range+10f;
		ParticleSystem[] particles =GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem p in particles)
		{
			p.playOnAwake =false;
			if(p.name =="attack")
			{
				attackParticles.Add(p);
				attackPostion  = p.transform.position;
			}
			
			if(p.name =="Stun")
			{
				stunParticle = p.gameObject;
				p.playOnAwake =true;
			}
		}
		// Clip names are read in animation order. Update plays index 0 as the rest clip and index
		// 1 when firing, so at least two clips are needed.
		animNames = new string[animation.GetClipCount()];
		int index=0;
		foreach(AnimationState anim in animation)
		{
			animNames[index] = anim.name;
			index++;
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		if(fireTime>0)
		{
			fireTime -=Time.deltaTime;
		}
		// Returns to clip 0 half a second into the cooldown: with rof 0.5, fireTime starts at 2
		// and this check passes once it drops below 1.5.
		if(fireTime< (1/rof-0.5f ) || fireTime<=0)
		{
			animation.Play(animNames[0]);
		}
		if(target ==null)
		{
			if(fireTime< (1/rof-0.5f ) || fireTime<=0)
			{
				animation.Play(animNames[0]);
			}
			findTargetTime -=Time.deltaTime;
			
			if(findTargetTime<=0)
			{
				Collider[] colliders = Physics.OverlapSphere(this.transform.position,range,gameManager.enemyLayer.value);
				
				foreach(Collider c in colliders)
				{
					Enemy e =c.gameObject.GetComponent<Enemy>();
					if(e!=null)
					{
						if(!e.IsShowed())
						{
							continue;
						}
						
						// Takes the first shown enemy whose flying state matches the ground or air
						// flags. The next search waits a second even when nothing matched.
						if((attackGround && !e.IsFly())||( attackAir && e.IsFly()))
						{
							target = e;
							break;
						}
					}
				}
				findTargetTime =1f;
			}
		}
		else{
			if(!((Enemy)target).IsShowed())
			{
				target = null;
				findTargetTime  =0f;
				
				return;
			}
			float  distance =Vector3.Distance(target.transform.position,this.transform.position);
			// Three extra units keep a target that drifts just past the range. Beyond that the
			// target is dropped, and findTargetTime 0 forces a new search on the next frame.
			if(distance<=range+3)
			{
				Vector3 delta = target.transform.position-this.transform.position;
				Vector3 targetAngle =Quaternion.LookRotation(delta).eulerAngles +new Vector3(0,90,0);
				float offsetAngle =0;
				if(rotateJnt !=null)
				{
					rotateJnt.transform.rotation = Quaternion.Slerp(rotateJnt.transform.rotation,Quaternion.Euler(targetAngle),10*Time.deltaTime);
					offsetAngle =( targetAngle - rotateJnt.transform.rotation.eulerAngles).y %360;
				}
				if(fireTime<=0)
				{
					if((offsetAngle<5 && offsetAngle>-5) || offsetAngle>355)
					{
						Fire();				
						fireTime =1/rof;
						animation.Play(animNames[1]);
					}
				}				
				
			}
			else{
				target=null;
				findTargetTime =0f;
			}
		}
		
		time-=Time.deltaTime;
		if(time<=0)
		{
			Destroy(gameObject);
		}
	}
	
	void Fire()
	{
		
		int damage = Random.Range(damageMin,damageMax+1);
		target.OnAttacked(damage);
		foreach(ParticleSystem p in attackParticles)
		{
			p.Simulate(0);
			p.Play();
		}
	}
	public void SetTime(int time)
	{
		this.time =time;
	}
	
	public void SetRof(float rof)
	{
		this.rof =rof;
	}
	
	public void SetDamage(int min,int max)
	{
		damageMin = min;
		damageMax =max;
	}
	
	public void SetAttack(bool gr,bool air)
	{
		attackGround = gr;
		attackAir = air;
	}
	
	
	public void SetRange(int range)
	{
		this.range =range;
	}
}
