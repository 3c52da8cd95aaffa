/*
 * Counts lifeTime down every frame and destroys the ally unit once it drops below zero.
 */
using UnityEngine;

public class SkillAllyUnit : AllyUnit
{
    public float lifeTime;

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        lifeTime -= Time.deltaTime;

        if (lifeTime < 0)
        {
            DestroySelf();
        }
    }

}
