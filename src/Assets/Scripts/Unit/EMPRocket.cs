/*
 * Flies a lock rocket. It first climbs on a 45° up-forward heading until it reaches height 20,
 * then turns toward a fixed target point. Within 4 units it tests for a tower on the line to that
 * point and rolls to lock it.
 */
using System;
using UnityEngine;

public class EMPRocket : MonoBehaviour
{
	public Vector3 target;
	public GameManager gameManager;
	public int speed;

	public int time;
	public int chance;
	
	public bool preparing = true;
	void Start() {
		transform.LookAt (transform.position + new Vector3(0, 40, 40));
	}

	void Update() {
		if (preparing) {
			if (transform.position.y >= 20) {
				preparing = false;
			}
		}
		else {
			float distance = Vector3.Distance(transform.position, target);
			
			Vector3 direction = target - transform.position;
			Vector3 newDirection = Quaternion.LookRotation(direction).eulerAngles;
			
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(newDirection), 4 * Time.deltaTime);
			
			if(distance < 4) {
				Explode();
				return;
			}
		}
		
		transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.Self);
	}
	void Explode() {
		RaycastHit hit;
		if (Physics.Linecast (transform.position, target, out hit)) {
			Tower tower = hit.transform.GetComponent<Tower> ();
			if(tower != null) {
				// Random.value spans 0 to 1, so chance works as a percent; chance 30 locks about
				// 30% of hits.
				float ran = UnityEngine.Random.value * 100;
				
				if(ran < chance) {
					tower.SetLock(time);
				}
			}
		}

		GameObject explosion = Instantiate (GameManager.GetParticlePrefabs ("ClusterLauncherExplosion")) as GameObject;
		// The effect is dropped to ground level and removed after 3 seconds.
		explosion.transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
		Destroy (explosion, 3.0f);
		
		Destroy (gameObject);
	}
}
