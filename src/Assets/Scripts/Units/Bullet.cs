/*
 * Moves a projectile toward its target, aiming 10 units above it. It steps speed×deltaTime each
 * frame, capped at the remaining distance, and on coming within 4 units it damages the target if
 * it still exists and destroys itself.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {
	public int damage;
	public int speed;
	public Vector3 targetPos;
	public Unit target;
	public int aoe;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Once the target is gone, the bullet keeps flying to the last position it recorded.
		if (target != null){
			targetPos = target.transform.position + new Vector3(0, 10, 0);
		}
		float moveDistance = speed * Time.deltaTime;
		float distance = Vector3.Distance(transform.position, targetPos);
		Vector3 dir = targetPos - transform.position;
		transform.LookAt(targetPos);
		if (distance < moveDistance) {
			moveDistance = distance;
		}
		transform.Translate(moveDistance*dir.normalized, Space.World);
		if (distance <= 4.0f){
			Explode ();
		}
	}
	private void Explode(){
		if (target!= null){
			target.OnAttacked (damage);
		}
		Destroy(gameObject);
	}
}
