/*
 * A timed ground fire that damages non-flying enemies inside its trigger about once a second until
 * its time runs out. SetDamage and SetTime set the damage and the lifetime.
 */
using UnityEngine;

public class BurnArea : MonoBehaviour {

	private float burnTime ;
	private int damage=20;
	private BoxCollider boxCollider;
	private float time =100f;
	private float delta =0.1f;
	// Use this for initialization
	void Start () {
		name = "BurnArea";
		burnTime =1f;
		boxCollider = GetComponent<BoxCollider>();
	}
	
	// Update is called once per frame
	void Update () {
		boxCollider.size+= new Vector3(0,0,delta);
		delta = -delta;
		// burnTime falls from 1 to just below 0, and OnTriggerStay deals damage only in that
		// window, before the next frame resets it to 1.
		if(burnTime>0)
		{
			burnTime -=Time.deltaTime;
		}
		else
		{
			burnTime =1f;
		}
		time -=Time.deltaTime;
		if(time<0)
		{
			Destroy(gameObject);
		}
	}
	
	public void OnTriggerStay(Collider other)
	{
		
		if(burnTime<0)
		{
		Enemy unit = other.GetComponent<Enemy>();
			if(unit !=null&& !unit.IsFly())
			{
				unit.OnAttacked(damage);
			}
		}
	}
	
	public void SetDamage(int damage)
	{
		this.damage =damage;
	}
	
	public void SetTime(int time)
	{
		this.time =time;
	}
}
