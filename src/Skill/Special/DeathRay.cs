/*
 * Gives a tower a periodic chance to instantly kill one non-boss enemy in range. Every reload
 * seconds, Update rolls Random.Range(0, 100) and fires when the roll is below chance, so chance 25
 * succeeds on 25 of the 100 values. The timer resets whether or not anything is hit. KillAnEnemy
 * kills the first non-boss Enemy among the colliders within tower range, plays the sound, notifies
 * GameManager and stretches the child DeathRay particle toward it.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeathRay : SpecialSkill
{
    Tower tower;

    public int chance = 0;
    public float attackTime = 0;
    protected int reload = 0;
    GameManager gameManager;

    public override void Start()
    {
        tower = GetComponent<Tower>();
        gameManager = tower.GetGameManager();

        // The beam particle is found by name among the children; without one, kills still happen
        // but no beam is shown.
        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in particles)
        {
            if (particle.name == "DeathRay")
            {
                particleSystem = particle;
                break;
            }
        }
    }

    protected override void UpdateLevel()
    {
        Dictionary<string, object> towerConfig = tower.GetConfig();
        Dictionary<string, object> special = towerConfig["special"] as Dictionary<string, object>;
        List<object> skillDetail = special[skillName] as List<object>;

        if (level > skillDetail.Count || level <= 0)
        {
            return;
        }

        skillConfig = skillDetail[level - 1] as Dictionary<string, object>;
        chance = (int)((long)skillConfig["chance"]);
        reload = (int)((long)skillConfig["reload"]);

        // The first roll waits a full reload after each level change.
        attackTime = reload;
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
            int r = Random.Range(0, 100);
            if (r < chance)
            {
                KillAnEnemy();
            }

            attackTime = reload;
        }
    }

    void KillAnEnemy()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, tower.GetRange());

        foreach (Collider nearCollider in colliders)
        {
            Enemy enemy = nearCollider.gameObject.GetComponent<Enemy>();
            if (enemy != null && enemy.IsBoss() == false)
            {
                enemy.Killed();

                if (skillConfig.ContainsKey("sound"))
                {
                    gameManager.PlaySound(skillConfig["sound"] as string, transform.position);
                }
				
				gameManager.OnUseDeathRay();

                if (particleSystem == null)
                {
                    Debug.Log("Miss prefab death ray");
                    return;
                }

                particleSystem.Play();

                ParticleSystemRenderer particleRender = particleSystem.renderer as ParticleSystemRenderer;
                particleSystem.transform.LookAt(enemy.transform.position);
                // LookAt aims the forward axis at the enemy, and the 180-degree x rotation then
                // flips it.
                particleSystem.transform.Rotate(new Vector3(180f, 0, 0));
                // The particles are stretched to the beam length: an enemy 20 units away with
                // startSize 2 gives lengthScale 10.
                particleRender.lengthScale = Vector3.Distance(particleSystem.transform.position, enemy.transform.position) / particleSystem.startSize;
                // Only one enemy is killed per activation.
                break;
            }
        }
    }

}
