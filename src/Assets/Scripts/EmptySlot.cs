/*
 * Marks an unbuilt tower spot. A press and release on it opens the build menu for it, and
 * SetEnable switches its collider and fog revealer together.
 */
using UnityEngine;

public class EmptySlot : Building
{

  public Slot slot;
  

  public EmptySlot(){

  }

  public override void Start() {
    base.Start();
    name = "EmptySlot";
    // Reveals fog ten units beyond its range.
    fogOfWarRevealer.radius = this.range + 10;
    if (slot.IsBuilded()) {
    }
  }

	// Update is called once per frame
	void Update () {
		
	}

  public void SetGameManager(GameManager gameManager) {
    this.gameManager = gameManager;
  }

  void OnMouseDown()
  {
    mouseDown = true;
  }

  public override void OnMouseUp() {
    if (mouseDown) {
      gameManager.ShowBuildGroup(this);
    }
    mouseDown = false;
  }

  public void SetEnable(bool enable) {
    GetComponent<BoxCollider>().enabled = enable;
    fogOfWarRevealer.enabled = enable;
  }

}
