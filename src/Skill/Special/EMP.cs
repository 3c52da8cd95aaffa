using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fires a homing projectile at one visible non-boss enemy per reload. On arrival it sets that
/// enemy's damage and armor to 0.
/// </summary>
public class EMP : SpecialSkill
{
    Tower tower;
    protected int reload = 0;
    float SPEED = 100;
    Enemy target;
    GameObject projectTile;
    public float attackTime;
    GameManager gameManager;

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
            reload = (int)((long)skillConfig["reload"]);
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
            int countTarget = 0;

            Collider[] colliders = Physics.OverlapSphere(transform.position, tower.GetRange(), tower.GetGameManager().enemyLayer.value);

            foreach (Collider nearCollider in colliders)
            {
                Enemy nearUnit = nearCollider.gameObject.GetComponent<Enemy>();
                if (nearUnit != null && nearUnit.IsBoss() == false && nearUnit.IsShowed())
                {
                    target = nearUnit;
                    // Time for the projectile to arrive at SPEED. For example, 50 units away gives
                    // 0.5 s.
                    float delay = Vector3.Distance(transform.position, nearUnit.transform.position) / SPEED;
                    projectTile = Instantiate(
                        GameManager.GetParticlePrefabs("EMP_Projectile")) as GameObject;
                    projectTile.transform.position = transform.position;
                    // Parented to the target's model so that the final snap below can use local
                    // coordinates.
                    projectTile.transform.parent = target.GetModel();

                    StartCoroutine(Active(delay));
                    countTarget++;

                    if (skillConfig.ContainsKey("sound"))
                    {
                        gameManager.PlaySound(skillConfig["sound"] as string, transform.position);
                    }

                    // Only one enemy is affected per cycle.
                    break;
                }
            }

            attackTime = reload;
        }

        // Steers the projectile every frame toward the top centre of the target's box collider.
        if (projectTile != null)
        {
            if (target != null)
            {
                Vector3 targetPosition = target.transform.position + target.GetBoxCollider().center + new Vector3(0, target.GetBoxCollider().size.y / 2, 0);
                projectTile.transform.LookAt(targetPosition);
            }
            projectTile.transform.position += projectTile.transform.forward * SPEED * Time.deltaTime;
        }

    }

    IEnumerator Active(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (target != null)
        {
            target.SetDamage(0);
            target.SetArmor(0);
			tower.GetGameManager().OnUseEMP(1);

            Vector3 targetPos = target.GetBoxCollider().center + new Vector3(0, target.GetBoxCollider().size.y / 2, 0);
            // localPosition is relative to the target's model, which is the projectile's parent.
            projectTile.transform.localPosition = targetPos;
            // Clearing both references stops the homing. The projectile stays attached to the
            // enemy.
            target = null;
            projectTile = null;

        }else
        {
            // If the target is gone before arrival, the projectile is destroyed instead.
            Destroy(projectTile);
        }
    }

}
