/*
 * Flies a missile in two phases. While preparing, it moves straight along its starting facing,
 * which Start tilts toward +40 y and +40 z, until it reaches y 20. After that, each frame it
 * refreshes its aim point from a live target, turns toward it, and explodes once within 4 units.
 * It always moves forward at speed, and it also explodes after 15 seconds or on reaching y 0 or
 * lower. Explode damages the single target when aoe is 0, otherwise every enemy of targetTeam in
 * the radius. It then spawns an impact effect and removes both after one second.
 */
using UnityEngine;

public class HomingRocketMissible : MonoBehaviour {
	
	public Unit target;
	
	public GameManager gameManager;
	
	public int speed;
	public int damage;
	
	public int aoe;
	
	public int targetTeam;
	
	public Vector3 targetPos;
	
	/// <summary>
	/// Once set, this stops all movement and damage during the one second before the object is
	/// destroyed.
	/// </summary>
	private bool exploded = false;
	public bool preparing = true;
	
	private float timeToLive = 15;

	void Start () {
		transform.LookAt (transform.position + new Vector3 (0, 40, 40));
	}
	
	// Update is called once per frame
	void Update () {		
		
		 if(exploded)
			return;
		
		
		if (preparing) {
			if (transform.position.y >= 20) {
				preparing = false;			
			}
		} else {
			// If the target is gone, the missile keeps heading for the last stored aim point.
			if (target != null)				
				targetPos = target.transform.position + 
							target.GetBoxCollider().center + 
							new Vector3(0, target.GetBoxCollider().size.y/2, 0);;
								
			
			float distance = Vector3.Distance(transform.position, targetPos);	
			Vector3 lookVector = targetPos - this.transform.position;			
			Vector3 eulerAngleToTarget = Quaternion.LookRotation(lookVector).eulerAngles;			
			// Slerp moves a share of the remaining turn each frame. At 60 fps that is about 20/60
			// = 0.33 when close and 4/60 = 0.067 when far, so the turn tightens near the target.
			if (distance < 20) {
            	transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.Euler (eulerAngleToTarget), 20 * Time.deltaTime);           

			} else {
				transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.Euler (eulerAngleToTarget), 4 * Time.deltaTime);           
			}
			
			// Returning here skips the forward move and the lifetime check for this frame.
			if (distance < 4) {
				Explode ();
				return;
			}
		}
			
		transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.Self);
		
		timeToLive -= Time.deltaTime;
		
		if(timeToLive <=0 || transform.position.y <=0)
		{
			Explode ();
		}
	}
	
	
	void Explode()
	{  
		exploded = true;
		 
		// With aoe 0 only the stored target is hit, and only if it still exists.
		if(aoe ==0)
		{
			if(target!=null)
			{				
				target.OnAttacked(damage);	
			}	
		}
		else
		{
			// Enemies of any other team inside the radius are ignored.
			Collider[] colliders = Physics.OverlapSphere(transform.position, aoe, gameManager.enemyLayer.value);
			foreach(Collider nearCollider in colliders)
			{
				Enemy nearUnit =  nearCollider.gameObject.GetComponent<Enemy>();
				if(nearUnit!=null && nearUnit.GetTeam() == targetTeam)
				{				
					nearUnit.OnAttacked(damage);					
				}
			}
		}
		
		 
		
		GameObject impact = Instantiate (GameManager.GetParticlePrefabs ("HomingRocket_Imp"), 
						this.transform.position + new Vector3(0,1,0), 
						Quaternion.identity) as GameObject;		
	
		Destroy( this.gameObject, 1);
		Destroy(impact, 1);
	}
	
}
