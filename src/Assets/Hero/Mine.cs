/*
 * Mine left by Detonate: it counts down its fuse and then explodes, hurting non-flying
 * negative-team units within aoe and setting off other unexploded mines it overlaps. Exploding
 * removes the collider, idle effect and this script, plays the blast effect, destroys the object
 * after 4 seconds and frees a Detonate slot.
 */
using UnityEngine;

public class Mine : MonoBehaviour {

	public GameObject normalParticle;
	public GameObject explodeParticle;
	int aoe = 10;
	int damage = 60;
	float time = 20;
	Detonate detonate;

	BoxCollider boxCollider;
	float delta = 0.1f;

	public bool exploded;

	// Use this for initialization
	void Awake ()
	{
		this.transform.localScale = new Vector3(3,3,3);
		boxCollider = this.GetComponent<BoxCollider>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// delta flips sign each frame, so the collider depth alternates between its size and 0.1
		// more.
		boxCollider.size += new Vector3 (0, 0, delta);
		delta = - delta;
		time -= Time.deltaTime;
		if (time <= 0) {
			this.Explode();
		}
	}
	
	public void Explode() {
		exploded = true;
		var list = Physics.OverlapSphere (this.transform.position, aoe);
		foreach (var c in list) {
			var u = c.gameObject.GetComponent<Unit>();
			if (u != null && u.GetTeam() < 0 && !u.IsFly()) {
				u.OnAttacked(damage);
			}
			var m = c.GetComponent<Mine>();
			if (m != null && !m.exploded) {
				m.Explode();
			}
		}
		Destroy(boxCollider);
		Destroy(this.normalParticle);
		Destroy(this);
		explodeParticle.GetComponent<ParticleSystem>().Play();
		Destroy(this.gameObject, 4);
		if (detonate != null) {
			detonate.count --;
		}
	}

	public void SetAoe(int aoe) {
		this.aoe = aoe;
	}

	public void SetTime(int time) {
		this.time = time;
	}

	public void SetDamage(int damage) {
		this.damage = damage;
	}

	public void SetDetonate(Detonate detonate) {
		this.detonate = detonate;
	}
}
