/*
 * Every cooldown, if the hero has a target and is not in SPAWING status, drops count bombs one
 * delay apart, starting at the target and stepping back along its path toward index 0. Bombs are
 * range (twice aoe) apart measured along the path, and each hurts negative-team units within aoe.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BombingRun : HeroSkill {
	int count;
	int damage;
	int aoe;
	int coolDown;
	float delay;
	int range;
	public float attackTime = 0;

	public override void Start ()
	{
		base.Start();
	}

	public override void UpdateLevelData ()
	{
		// Levels are 1-based; a missing key or a value not boxed as long or double throws.
		var data = levelConfig[level -1] as Dictionary<string, object>;
		count = (int)((long)data["count"]);
		damage = (int)((long)data["damage"]);
		aoe = (int)((long)data["aoe"]);
		delay = (float)((double)data["delay"]);
		coolDown = (int)((long)data["cooldown"]);
		range = 2*aoe;
		attackTime = coolDown;
	}

	public override void Update ()
	{
		attackTime -= Time.deltaTime;
		if (attackTime <= 0) {
			if (hero.GetStatus() != Unit.SPAWING && hero.GetTarget() != null) {
				this.Attack ((Enemy)hero.GetTarget());
			}
			attackTime = coolDown;
		}
	}

	IEnumerator ActiveBombLeft(Vector3 point, int pathIndex, MapPath path) {
		// Starting distance at range makes the first bomb land on the target itself, since range -
		// distance is 0.
		float distance = range;
		Vector3 nextPoint = path.points[pathIndex];
		Vector3 currentPoint = point;
		for (int i = 0; i < count;) {
			float d = Vector3.Distance(currentPoint, nextPoint);
			if (distance + d >= range) {
				Vector3 delta = (nextPoint - currentPoint).normalized * (range - distance);
				this.ActiveBomb(currentPoint + delta, aoe);
				yield return new WaitForSeconds(delay);
				currentPoint += delta;
				distance = 0;
				i ++;
				if (i == count) {
					yield break;
				}
			} else {
				distance += d;
				// Running past index 0 ends the run with fewer than count bombs; with aoe 3, bombs
				// fall every 6 units of path.
				pathIndex --;
				if (pathIndex < 0) {
					yield break;
				}
				currentPoint = nextPoint;
				nextPoint = path.points[pathIndex];
			}
		}
	}

	public void Attack(Enemy target) {
		MapPath path = target.GetPath();
		int pathIndex = target.GetPathIndex();
		StartCoroutine (ActiveBombLeft(target.transform.position, pathIndex, path));
	}

	void ActiveBomb(Vector3 point, int aoe) {
		var cluster = Instantiate (GameManager.GetParticlePrefabs("ClusterLauncherExplosion"), 
		                             point, 
		                             Quaternion.identity) 
			as GameObject;
		var particle = cluster.GetComponent<ParticleSystem>();
		particle.Play(true);

		var list = Physics.OverlapSphere (cluster.transform.position, aoe);
		foreach (var c in list) {
			var u = c.gameObject.GetComponent<Unit>();
			if (u != null && u.GetTeam() < 0) {
				u.OnAttacked(damage);
			}
		}

		Destroy (cluster, 1);
	}
}
