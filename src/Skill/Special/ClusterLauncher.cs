/*
 * Fires cluster bombs from a tower along the enemy path. Every reload seconds, if the tower's
 * target is an Enemy, one bomb lands at the nearest point on the target's current path segment.
 * Two walks then place bombCount / 2 more bombs each, backward and forward along the path, one
 * every range units. Each bomb launches a ClusterLaucherBomb projectile that arcs from the tower
 * to its point over delay seconds, then explodes and damages enemies within aoe. ActiveBomb reads
 * the skillConfig that UpdateLevel sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClusterLaucherBomb : MonoBehaviour
{
    public Vector3 targetPostion;
    public Vector3 startPostion;
    public float liveTime;
    public float totalTime;

    /// <summary>
    /// The y speed starts at 49 and gravity is 98, so height above the start is 49t - 49t². With
    /// totalTime 1, the projectile peaks about 12.25 up at 0.5 s and is back at start height at 1
    /// s.
    /// </summary>
    private float AY = 9.8f * 10;
    private float VY = 4.9f * 10;
    private float vY;

    void Start()
    {
        // ActiveBomb sets these fields right after Instantiate, before Start runs, so totalTime is
        // known here.
        liveTime = totalTime;
        transform.position = startPostion;
        vY = VY;
    }

    void Update()
    {
        liveTime -= Time.deltaTime;

        Vector3 point = Vector3.Lerp(startPostion, targetPostion, (totalTime - liveTime) / totalTime);
        
        // The horizontal position follows the lerp while height comes only from the arc, so the
        // bomb ends near the start height rather than the target's.
        point.y = transform.position.y;

        point.y += vY * Time.deltaTime;

        vY -= AY * Time.deltaTime;

        transform.position = point;

        if (liveTime <= 0)
        {
            Destroy(this.gameObject);
        }
    }

}

public class ClusterLauncher : SpecialSkill
{
    Tower tower;
    public int damageMin;
    public int damageMax;
    public int bombCount = 3;
    public int range = 7;
    public int aoe = 5;
    GameManager gameManager;
    public float attackTime = 3;
    protected int reload = 3;
    float delay = 1;

    public override void Start()
    {
        tower = GetComponent<Tower>();
        gameManager = tower.GetGameManager();
    }

    protected override void UpdateLevel()
    {
        Dictionary<string, object> towerConfig = tower.GetConfig();
        if (towerConfig.ContainsKey("special"))
        {
            Dictionary<string, object> special = towerConfig["special"] as Dictionary<string, object>;
            List<object> skillDetail = special[skillName] as List<object>;

            if (level > skillDetail.Count || level <= 0)
            {
                return;
            }

            skillConfig = skillDetail[level - 1] as Dictionary<string, object>;
            List<object> damage = skillConfig["damage"] as List<object>;
            damageMin = (int)((long)damage[0]);
            damageMax = (int)((long)damage[1]);
            reload = (int)((long)skillConfig["reload"]);
            bombCount = (int)((long)skillConfig["bomb"]);

            // Resetting the timer makes the first volley wait a full reload after each level
            // change.
            attackTime = reload;
        }

    }

    public override void Update()
    {
        if (level == 0)
        {
            return;
        }

        if (attackTime > 0)
        {
            attackTime -= Time.deltaTime;
        }

        if (attackTime <= 0)
        {
            Enemy target = tower.GetTarget() as Enemy;
            if (target != null)
            {
                // bomb on current path
                MapPath path = target.GetPath();
                int pathIndex = target.GetPathIndex();

                // This uses the segment from points[pathIndex] to points[pathIndex + 1], so the
                // target's index needs a following point.
                Vector3 point = Ulti.GetClosestPoint(target.transform.position, path.points[pathIndex], path.points[pathIndex + 1]);
                StartCoroutine(ActiveBomb(point, aoe));


                // bomb on left path
                StartCoroutine(ActiveBombLeft(point, pathIndex, path));

                // bomb on right path
                StartCoroutine(ActiveBombRight(point, pathIndex, path));

            }
            attackTime = reload;
        }
    }


    IEnumerator ActiveBombLeft(Vector3 point, int pathIndex, MapPath path)
    {
        // Integer division: bombCount 3 gives 1 bomb per side, 3 in total; bombCount 4 gives 2 per
        // side, 5 in total.
        int count = Mathf.FloorToInt((bombCount / 2));
        float distance = 0;

        Vector3 nextPoint = path.points[pathIndex];
        Vector3 currentPoint = point;
        for (int i = 0; i < count; )
        {
            float nextDistance = Vector3.Distance(currentPoint, nextPoint);
            // distance carries the length already walked past corners. With range 7, a 4-unit
            // stretch to a vertex adds 4, and the next 5-unit segment reaches 9 ≥ 7. The bomb then
            // lands 3 units into that segment and distance resets to 0.
            if (distance + nextDistance >= range)
            {
                Vector3 delta = (nextPoint - currentPoint).normalized * (range - distance);
                // Each side bomb waits 0.2 s before launching, so a side's bombs are staggered.
                yield return new WaitForSeconds(0.2f);
                StartCoroutine(ActiveBomb(currentPoint + delta, aoe));

                currentPoint = currentPoint + delta;
                distance = 0;

                i++;
                if (i == count)
                {
                    break;
                }
            }
            else
            {
                distance += nextDistance;

                // The backward walk ends at the path's first point or at a point with negative y.
                pathIndex--;
                if (pathIndex  < 0)
                {
                    break;
                }

                currentPoint = nextPoint;
                nextPoint = path.points[pathIndex];

                if (nextPoint.y < 0)
                {
                    break;
                }
            }
        }
    }

    IEnumerator ActiveBombRight(Vector3 point, int pathIndex, MapPath path)
    {
        int count = Mathf.FloorToInt((bombCount / 2));
        float distance = 0;

        Vector3 nextPoint = path.points[pathIndex + 1];
        Vector3 currentPoint = point;
        for (int i = 0; i < count; )
        {
            float nextDistance = Vector3.Distance(currentPoint, nextPoint);
            if (distance + nextDistance >= range)
            {
                Vector3 delta = (nextPoint - currentPoint).normalized * (range - distance);
                yield return new WaitForSeconds(0.2f);
                StartCoroutine(ActiveBomb(currentPoint + delta, aoe));

                currentPoint = currentPoint + delta;
                distance = 0;

                i++;
                if (i == count)
                {
                    break;
                }
            }
            else
            {
                distance += nextDistance;

                pathIndex++;
                currentPoint = nextPoint;
                // The forward walk ends past the last point or at a point with negative y.
                if (pathIndex == path.points.Length)
                {
                    break;
                }
                nextPoint = path.points[pathIndex];

                if (nextPoint.y < 0)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The projectile flight and the explosion share delay, so damage lands as the projectile
    /// arrives; the sound plays at launch, from the tower.
    /// </summary>
    IEnumerator ActiveBomb(Vector3 point, int aoe)
    {
        // set particle
        GameObject obj = Instantiate(GameManager.GetParticlePrefabs("ClusterLauncher")) as GameObject;
        ClusterLaucherBomb laucherBomb = obj.GetComponent<ClusterLaucherBomb>();
        laucherBomb.startPostion = transform.position;
        laucherBomb.targetPostion = point;
        laucherBomb.totalTime = delay;

        if (skillConfig.ContainsKey("sound"))
        {
            gameManager.PlaySound(skillConfig["sound"] as string, transform.position);
        }

        yield return new WaitForSeconds(delay);

        GameObject bomb = Instantiate(
            GameManager.GetParticlePrefabs("ClusterLauncherExplosion"), 
            point + Vector3.up, 
            Quaternion.identity
            ) as GameObject;

        // Only colliders on the enemy layer within aoe of the point are hit.
        Collider[] colliders = Physics.OverlapSphere(point, aoe, tower.GetGameManager().enemyLayer.value);
        foreach (Collider nearCollider in colliders)
        {
            Enemy nearUnit = nearCollider.gameObject.GetComponent<Enemy>();
            if (nearUnit != null)
            {
                // int Random.Range excludes its upper bound, so + 1 makes damageMax reachable:
                // with 1 and 2, the damage is 1 or 2.
                int damage = Random.Range(damageMin, damageMax + 1);
                nearUnit.OnAttacked(damage);
            }
        }

        Destroy(bomb, 5);
        // GameManager is notified once per bomb.
        tower.GetGameManager().OnUseCluster();
    }
}
