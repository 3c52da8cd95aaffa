/*
 * Moves an enemy along a MapPath, aiming at each point with a random offset. After the final point
 * it removes itself and reports the loss to the GameManager. Update adds knockback, re-targeting
 * when idle and timed healing, and LateUpdate hides or shows the model and effects from fog-of-war
 * visibility. SetPath must come before Start, which sets the team to -1 and records the first
 * sighting of this enemy type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : Unit {

  protected int pop = 1;

  MapPath path;
  public int pathIndex = 0;

  Vector3 knockbackPoint;
  int knockbackIndex = 0;

  FogOfWar fow;

  public bool hided = true;

  public Enemy()
  {

  }

  void Start()
  {
    SetTeam(-1);
    base.Start();
    fow = gameManager.fow;
    MoveToPoint(pathIndex + 1);
    int enemyId = UnitConfig.GetUnitIdByName(name);

    // A false entry means this enemy type is seen for the first time, so the flag is set and the
    // GameManager is notified.
    if (MapSelect.gameData.encyclopedia.units[enemyId] == false)
    {
      MapSelect.gameData.encyclopedia.units[enemyId] = true;
      gameManager.OnNewEnemyApear(enemyId);
    }
    gameObject.layer = LayerMask.NameToLayer("Enemy");
  }

  IEnumerator UpdateAnimStatus(float delay)
  {
    yield return new WaitForSeconds(delay);
    UpdateStatus();
  }

  public void SetPath(MapPath path)
  {
    this.path = path;
  }

  public void Killed()
  {
    if (IsDied())
    {
      return;
    }
    SetDie();
    gameManager.GetBonusGold(this.GetBounty());
  }

  public override void SetDie()
  {
    gameManager.OnEnemyDie(this);
    base.SetDie();
  }





  protected void MoveToPoint(int index)
  {
    // Each axis is jittered by up to a quarter of path.radian, so a radian of 8 gives offsets in
    // [-2, 2].
    float deltaX = UnityEngine.Random.Range(-path.radian / 4, path.radian / 4);
    float deltaZ = UnityEngine.Random.Range(-path.radian / 4, path.radian / 4);
    Vector3 pathPoint = new Vector3(deltaX, 0, deltaZ);
    endPos = path.points[index] + pathPoint;

    if (index == 1)
    {
      transform.LookAt(endPos);
    }

    MoveTo(endPos);
    SetStatus(MOVE);
  }

  public override void OnMoveComplete()
  {
    base.OnMoveComplete();
    pathIndex++;
    // With 5 points, reaching point 4 makes pathIndex 4, which is not below 4, so the enemy is
    // removed and reported as lost.
    if (pathIndex < path.size - 1)
    {
      MoveToPoint(pathIndex + 1);
    }
    else
    {
      DestroySelf();
      gameManager.OnLostEnemy(this);
    }
  }



  public override void Update()
  {

    // Knockback slides the enemy back at ten times its speed, one path point at a time, down to
    // knockbackPoint at knockbackIndex. From pathIndex 5 with knockbackIndex 3, it visits points 5
    // and 4, then knockbackPoint, then walks on toward point 4. Nothing happens here once
    // pathIndex is below knockbackIndex.
    if (status == KNOCKING_BACK && pathIndex >= knockbackIndex)
    {
      float offset = 10 * speed * Time.deltaTime;
      Vector3 point = path.points[pathIndex];
      if (pathIndex == knockbackIndex)
        point = knockbackPoint;
      float distance = Vector3.Distance(transform.position, point);
      Vector3 direct = transform.position - point;
      // Zero distance is reached through the snap below, which lands on the point when less than
      // one step remains.
      if (distance == 0)
      {
        if (pathIndex > knockbackIndex)
        {
          pathIndex--;
        }
        else
        {
          foreach (AnimationState anim in mAnimation)
          {
            anim.speed = anim.normalizedSpeed;
          }
          ApplyPathIndex();
        }

        return;
      }
      if (distance < offset)
      {
        transform.position = point;
      }
      else
      {
        transform.position -= offset * direct.normalized;
      }
      if (direct != Vector3.zero)
      {
        // direct points away from the target, so the enemy keeps facing along the path while it
        // slides backwards.
        Vector3 eularRotation = Quaternion.LookRotation(direct).eulerAngles;
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(eularRotation), 10 * Time.deltaTime);
      }
    }

    base.Update();
    if (status == IDLE)
    {
      // If the position projects past the next point along the current segment, the enemy skips to
      // the point after it. The bound keeps pathIndex + 2 inside the array.
      int index = pathIndex + 1;
      if (pathIndex < path.points.Length - 2)
      {
        Vector3 p = Ulti.GetProject(transform.position, path.points[pathIndex], path.points[pathIndex + 1]);
        if (Vector3.Distance(p, path.points[pathIndex]) > Vector3.Distance(path.points[pathIndex], path.points[pathIndex + 1]))
        {
          index = pathIndex + 2;
        }
      }
      MoveToPoint(index);
    }



    //heal
    if (healUnit != null)
    {
      healTime -= Time.deltaTime;
      if (healTime <= 0)
      {
        health += healUnit.hp;
        if (health > healthMax)
        {
          health = healthMax;
        }

        healTime = healUnit.time;
      }
    }
    else
    {
      // Holding healTime at 1 without a healer makes the first heal arrive one second after one is
      // set. Later heals repeat every healUnit.time seconds, capped at healthMax.
      healTime = 1;
    }
  }

  void LateUpdate()
  {
    if (fow!=null && fow.UpdateFog)
    {
      bool isVisible = fow.IsVisible(transform.position);
      // Anything below y -1 counts as hidden, whatever the fog says.
      if (transform.position.y < -1)
        isVisible = false;
      if (model.gameObject.activeSelf && !isVisible)
      {
        Hide();
      }
      if (!model.gameObject.activeSelf && isVisible)
      {
        Show();
      }

      if (gameManager.GetFocusUnit() == this && !isVisible)
      {
        gameManager.SetSelectedUnit(null);
      }
    }
  }

  public void SetPathIndex(int pathIndex)
  {
    this.pathIndex = pathIndex;
  }

  public void ApplyPathIndex()
  {
    MoveToPoint(pathIndex + 1);
  }

  public int GetPathIndex()
  {
    return pathIndex;
  }

  public MapPath GetPath()
  {
    return path;
  }

  public int GetLastIndex()
  {
    // Counts the points left, including the current one: 10 points at pathIndex 3 gives 7.
    return path.points.Length - pathIndex;
  }

  public void SetKnockBack(Vector3 point, int index)
  {
    knockbackPoint = point;
    knockbackIndex = index;
    SetTarget(null);
    status = KNOCKING_BACK;
  }

  public void OnTriggerEnter(Collider other){
    if (other.name == "Mine") {
      Mine mine = other.GetComponent<Mine>();
      mine.Explode();
    }
  }

  public void Show()
  {
    model.gameObject.SetActive(true);
    if (healthBar != null)
      healthBar.gameObject.SetActive(true);
    if (burning && burnParticle != null)
      burnParticle.SetActive(true);
    if (slowing && slowParticle != null)
      slowParticle.SetActive(true);
    if (weaking && weakenParticle != null)
      weakenParticle.SetActive(true);
    if (stunning && stunParticle != null)
      stunParticle.SetActive(true);
    UpdateStatus();
  }

  public void Hide()
  {
    model.gameObject.SetActive(false);
    if (healthBar != null)
      healthBar.gameObject.SetActive(false);
    if (burning && burnParticle != null)
      burnParticle.SetActive(false);
    if (slowing && slowParticle != null)
      slowParticle.SetActive(false);
    if (weaking && weakenParticle != null)
      weakenParticle.SetActive(false);
    if (stunning && stunParticle != null)
      stunParticle.SetActive(false);
  }

  public override void OnMouseDown() {
    if (!model.gameObject.activeSelf) {
      return;
    }
    base.OnMouseDown();
  }
  
  public bool IsShowed() {
    return model.gameObject.activeSelf;
  }

  public override void OnMouseUp() {
    base.OnMouseUp();
  }
}
