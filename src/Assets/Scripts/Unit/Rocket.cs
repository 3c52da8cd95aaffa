/*
 * Guides a damage rocket. It climbs to height 20, then homes on its target while the target is
 * alive, or on the last known position after that. It explodes within 4 units or after 15 seconds,
 * hitting only the target or every unit of targetTeam within aoe.
 */
using UnityEngine;

public class Rocket : MonoBehaviour
{
	public Unit target;
	public GameManager gameManager;
	public int speed;
	public int damage;
	public int aoe;
	public int targetTeam;
	public Vector3 targetPos;

	private bool exploded;
	public bool preparing = true;

	private float timeToLive = 15;

	void Start() {
		transform.LookAt (transform.position + new Vector3(0, 40, 40));
	}

	void Update() {
		if (exploded)
			return;

		if (preparing) {
			if (transform.position.y >= 20) {
				preparing = false;
			}
		}
		else {
			if(target != null)
				targetPos = target.transform.position;
			float distance = Vector3.Distance(transform.position, targetPos);

			Vector3 direction = targetPos - transform.position;
			Vector3 newDirection = Quaternion.LookRotation(direction).eulerAngles;

			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(newDirection), 4 * Time.deltaTime);
		
			if(distance < 4) {
				Explode();
				return;
			}
		}

		transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.Self);

		// The 15-second lifetime ends a chase whose target keeps moving away.
		timeToLive -= Time.deltaTime;
		if(timeToLive <= 0) {
			Explode();
		}
	}
	void Explode() {
		exploded = true;

		// An aoe of 0 means single-target damage, which is lost if the target is already gone.
		if(aoe == 0) {
			if(target != null)
				target.OnAttacked(damage);
		}
		else {
			Collider[] targets = Physics.OverlapSphere(transform.position, aoe);

			foreach(Collider target in targets) {
				Unit unit = target.gameObject.GetComponent<Unit>();

				// Matching on the team recorded at launch means the blast spares units of other
				// teams.
				if(unit != null && unit.GetTeam() == targetTeam)
					unit.OnAttacked(damage);
			}
		}

		GameObject explosion = Instantiate (GameManager.GetParticlePrefabs ("ClusterLauncherExplosion")) as GameObject;
		explosion.transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
		Destroy (explosion, 3.0f);

		Destroy (gameObject);
	}
}
