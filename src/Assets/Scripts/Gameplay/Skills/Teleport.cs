/*
 * Periodically teleports a handful of enemies within the owning tower's range back along their
 * path, as a special skill of that tower. UpdateLevel reads the skill's per-level settings from
 * the tower config. Update counts down the reload timer and then gathers targets. TeleportUnits
 * freezes each moving target and starts a TeleportEnemy coroutine, which moves the enemy back,
 * breaks any melee engagement and restores its speed. Start must run before the other methods,
 * because they all use the tower and game manager it caches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Teleport : SpecialSkill
{
	private Tower tower;
	protected int reload;
	protected int distanceMin;
	protected int distanceMax;
	protected int count;
	public float attackTime;
	GameManager gameManager;
	
	// Use this for initialization
	public override void Start ()
	{
		tower = GetComponent<Tower> ();
		gameManager = tower.GetGameManager ();
	}

	protected override void UpdateLevel()
	{
		// The config is nested as special → skill name → list of per-level tables. skillName must
		// therefore already be set to a key of the "special" table.
		Dictionary<string, object> config = tower.GetConfig ();
		Dictionary<string, object> skillDefine = config ["special"] as Dictionary<string, object>;
		List<object> skillList = skillDefine [skillName] as List<object>;
		
		// Only levels 1 through the list length are valid. For any other level, the values from
		// the previous call are kept.
		if(level > skillList.Count || level <= 0)
		{
			return;
		}
		
		skillConfig = skillList[level -1] as Dictionary<string, object>;
		
		// The config numbers are boxed as long, so each one is unboxed to long before it is
		// narrowed to int.
		count = (int)(long)skillConfig["count"];
		List<object> temp = skillConfig["distance"] as List<object>;
		// The "distance" entry is a two-item list, read as [min, max].
		distanceMin = (int)(long)temp[0];
		distanceMax = (int)(long)temp[1];
		reload = (int)(long)skillConfig["reload"];
		// Resetting the timer makes the first cast after a level change wait a full reload.
		attackTime = reload;
	}

	// Update is called once per frame
	public override void Update ()
	{
		if(level == 0)
		{
			return;
		}

		// The countdown stops at or below zero, and a cast happens on the frame it gets there.
		if(attackTime > 0)
		{
			attackTime -= Time.deltaTime;
		}

		if(attackTime <= 0)
		{
			ArrayList list = new ArrayList();
			Collider[] cols = Physics.OverlapSphere(transform.position, tower.GetRange(), gameManager.enemyLayer.value);
			foreach(Collider col in cols)
			{
				Enemy enemy = col.gameObject.GetComponent<Enemy>();
				if(enemy != null && !enemy.IsBoss() && enemy.IsShowed())
				{
					list.Add(enemy);
					// Gathering stops once count enemies are taken. Bosses and enemies that are
					// not shown are never taken.
					if(list.Count == count)
					{
						break;
					}
				}
			}
			// Random.Range with int arguments excludes the upper bound, so the +1 makes
			// distanceMax reachable. For example, 20 and 40 give a distance from 20 to 40
			// inclusive.
			int distance = UnityEngine.Random.Range(distanceMin, distanceMax + 1);
			TeleportUnits(list, distance);
			// The reload restarts even when no enemy was found.
			attackTime = reload;
		}
	}

    public void TeleportUnits(ArrayList list, int distance)
    {
        if (list.Count == 0)
            return;

        foreach (object obj in list)
        {
            Enemy enemy = obj as Enemy;
            GameObject effect = Instantiate(GameManager.GetParticlePrefabs(skillName)) as GameObject;
            effect.transform.position = enemy.transform.position;
            Destroy(effect, 1);

            // Enemies with speed 0 get the effect but are not moved. They are still counted in the
            // total sent to OnTeleportEnemies.
            if (enemy.GetSpeed() != 0)
            {
                int speed = enemy.GetSpeed();
                // The enemy is frozen during the 0.5 s delay, and the coroutine receives its old
                // speed so it can restore it afterwards.
                enemy.SetSpeed(0);
                StartCoroutine(TeleportEnemy(enemy, distance, speed));
            }
        }

        if (skillConfig.ContainsKey("sound"))
        {
            gameManager.PlaySound((string)skillConfig["sound"], transform.position);
        }

        gameManager.OnTeleportEnemies(list.Count);
    }

    IEnumerator TeleportEnemy(Enemy enemy, int distance, int oldSpeed)
    {
        yield return new WaitForSeconds(0.5f);
        // The enemy may have been destroyed during the wait.
        if (enemy != null)
        {
            // The random offset spreads enemies within ±radian/3 on X and Z, so teleported groups
            // do not stack on one point.
            Vector3 deltaPos = new Vector3(UnityEngine.Random.Range(-enemy.GetPath().radian / 3, enemy.GetPath().radian / 3), 0, UnityEngine.Random.Range(-enemy.GetPath().radian / 3, enemy.GetPath().radian / 3));
            int index = enemy.GetPathIndex();
            int i = index;
            float totalDistance = 0;
            Vector3 originPoint = enemy.transform.position;
            // This walks backward through the path points from the current index, adding up
            // segment lengths. For example, with distance 30, a first leg of 10 and a second of
            // 25, the sum reaches 10, then 10+25 exceeds 30, so the point is placed 20 units along
            // the second leg. If the points run out first, i ends at -1 and the enemy sits on
            // point 0.
            for (i = index; i >= 0; i--)
            {
                Vector3 nextPoint = enemy.GetPath().points[i];
                float d = Vector3.Distance(originPoint, nextPoint);
                if (totalDistance + d > distance)
                {
                    Vector3 point = originPoint + (nextPoint - originPoint).normalized * (distance - totalDistance);
                    originPoint = point;
                    break;
                }
                totalDistance += d;
                originPoint = nextPoint;
            }
            enemy.transform.position = originPoint + deltaPos;
            enemy.SetPathIndex(i);
            enemy.ApplyPathIndex();

            // The melee lock is broken on both sides: the enemy drops its target, that unit drops
            // the enemy, and any ally unit within 50 units still aiming at this enemy drops it
            // too.
            if (enemy.GetTarget() != null)
            {
                Unit allyUnit = enemy.GetTarget();
                enemy.SetTarget(null);

                allyUnit.SetTarget(null);
                Collider[] nearCollider = Physics.OverlapSphere(allyUnit.transform.position, 50);
                foreach (Collider collider in nearCollider)
                {
                    AllyUnit unit = collider.GetComponent<AllyUnit>();
                    if (unit != null && unit.GetTarget() == enemy)
                    {
                        unit.SetTarget(null);
                    }
                }
            }

            GameObject effect = Instantiate(GameManager.GetParticlePrefabs(skillName)) as GameObject;
            effect.transform.position = enemy.transform.position;
            enemy.SetSpeed(oldSpeed);
            Destroy(effect, 1);
        }
    }
}
