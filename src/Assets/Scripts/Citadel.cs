/*
 * Spawns up to four allied soldiers, one at a time, and keeps them in a 2×2 formation around a
 * rally point. Start loads the config by GameObject name, builds the formation offsets and puts
 * the rally point at the nearest path point. SetSpawnPoint moves the rally point and re-sends
 * every living unit. CitadelBoard reads fix to choose between repairing and buying soldiers, and
 * SetFix records the repair.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Citadel : Building
{
  public const int MAX_UNIT_COUNT = 4;
  private Vector3 spawnPoint;
  protected string unitName = "CitadelSolider";
  protected AllyUnit[] units = new AllyUnit[MAX_UNIT_COUNT];
  protected Vector3[] deltaPos = new Vector3[MAX_UNIT_COUNT];
  public GameObject fireParticle;
  public bool movingFlag;
  public bool fix;

  public string displayName = string.Empty;

  public int unitCost;

  public override void Start(){
    base.Start();
    fogOfWarRevealer.radius = RANGE_FOG;
    UpdateCitadelConfig();
    for (int i = 0; i < MAX_UNIT_COUNT; i++) {
      // The column comes from i / 2 and the row from i % 2, each offset by ±DELTA_POS. Slot 0 sits
      // at (-D, 0, -D) and slot 3 at (+D, 0, +D).
      float deltaX = ((i / 2) - 0.5f) * Barrack.DELTA_POS * 2;
      float deltaY = ((i % 2) - 0.5f) * Barrack.DELTA_POS * 2;
      deltaPos[i] = new Vector3(deltaX, 0, deltaY);
    }
    spawnPoint = gameManager.GetMap().GetClosestPointInPath(transform.position);
  }

  /// <summary>
  /// A slot also counts as empty once its unit is destroyed, since Unity's == treats destroyed
  /// objects as null.
  /// </summary>
  public bool IsMax() {
    foreach (var unit in units){
      if (unit == null) 
        return false;
    }
    return true;
  }

  /// <summary>
  /// Fills only the lowest empty slot and does nothing when all four are taken. The ready sound
  /// plays 0.05 seconds after the spawn.
  /// </summary>
  public void SpawUnit() {
    bool flag = true;
    for (int i = 0; i < MAX_UNIT_COUNT; ++i)
    {
      if (units[i] == null) {
        GameObject unitObject = Instantiate(GameManager.GetPrefabs(unitName), transform.position, Quaternion.identity) as GameObject;
        AllyUnit unit = unitObject.GetComponent<AllyUnit>();
        unit.name = unitName;
        units[i] = unit;
        Vector3 position = spawnPoint + deltaPos[i];
        unit.transform.LookAt(position);
        unit.SetSpawnPosition(position);
        unit.SetMoveRange(range);
        unit.transform.parent = gameManager.allyGroup;
        if (flag) {
          StartCoroutine(PlaySpawSound(unit));
          flag = false;
        }
        break;
      }
    }
  }

  public void SetSpawnPoint(Vector3 spawPoint) {
    spawnPoint = spawPoint;
    for (int i = 0; i < MAX_UNIT_COUNT; ++i)
    {
      if (units[i] != null){
        units[i].SetSpawnPosition(spawnPoint + deltaPos[i]);
        units[i].PlaySound("move");
      }
    }
  }

  private IEnumerator PlaySpawSound(Unit unit) {
    yield return new WaitForSeconds(0.05f);
    unit.PlaySound("ready");
  }

  public void SetFix(){
    fix = true;
    Destroy(fireParticle);
  }

  private void UpdateCitadelConfig() {
    this.config = UnitConfig.GetBarrackConfig(name);

    // Without a config, the defaults stay, including unitName "CitadelSolider" and an empty
    // displayName.
    if (this.config == null) {
      return;
    }
    Dictionary<string, object> display = this.config["display"] as Dictionary<string, object>;
    this.displayName = display["name"] as string;
    if (config.ContainsKey("sound")){
      this.soundConfig = this.config["sound"] as Dictionary<string, object>;
    }

    unitName = UnitConfig.GetBarrackUnit(name);
    // Config numbers are unboxed as long before narrowing to int, so a value boxed as any other
    // type throws InvalidCastException.
    range = (int)((long)this.config["range"]);
    unitCost = (int)(long)this.config["unitcost"];
  }


  public override void OnMouseUp(){
    // The board opens only when the press began on this object.
    if (mouseDown) {
      gameManager.ShowCitadelBoard(this);
      gameManager.OnBuildingClick(this);
    }
    mouseDown = false;
  }

  public void ShowMoveRange() {
    rangeRing.gameObject.SetActive(true);
    rangeRing.position = transform.position + new Vector3(0, 2, 0);
    rangeRing.localScale = new Vector3(range / RANGE_RATE * 100, 1, range / RANGE_RATE * 100);
    movingFlag = true;
  }

  public string GetUnitName() {
    return unitName;
  }

  // Update is called once per frame
  void Update()
  {
    
  }
}
