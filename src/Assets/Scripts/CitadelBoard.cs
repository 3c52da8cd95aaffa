/*
 * Drives the popup for a selected citadel. One action button repairs an unrepaired citadel or,
 * once it is repaired, buys a soldier, and the move button appears only after repair. Each action
 * takes two clicks: the first marks the button and shows the range ring and a description, and a
 * second click on the same button performs it.
 */
using UnityEngine;

public class CitadelBoard : MonoBehaviour
{

  public GameManager gameManager;
  public GameObject moveButton;
  public GameObject fixButton;
  public UILabel costText;
  private GameObject markButton;
  private Citadel citadel;
  // Use this for initialization
  void Start()
  {

  }

  public void Show(Citadel citadel, int gold) {
    this.citadel = citadel;
    int cost = 0;
    bool isMax = false; 
    UISprite buttonIcon = fixButton.transform.FindChild("Icon").GetComponent<UISprite>();
    string spriteName= string.Empty;
    if (citadel.fix) {
      spriteName = "buy";
      cost = citadel.unitCost;
      isMax = citadel.IsMax();
    } else {
      spriteName = "fix";
      cost = UnitConfig.GetBarrackCost(citadel.name);
    }
    // With cost 50 and gold 40, a repaired citadel shows "buy_disable" and the button is disabled.
    // A full citadel disables it whatever the gold.
    if (cost > gold || isMax){
      spriteName += "_disable";
    }
    buttonIcon.spriteName = spriteName;
    buttonIcon.MakePixelPerfect();

    fixButton.GetComponent<UIImageButton>().enabled = (cost <= gold && !isMax);
    gameObject.SetActive(true);

    moveButton.SetActive(citadel.fix);
    UpdateStatus(citadel, gold);

    // Cleared after every Show, so reopening the board always needs a fresh confirming click.
    markButton = null;
  }

  public void UpdateStatus(Citadel citadel, int gold) {
    int cost = 0;
    bool isMax = false; 
    string spriteName = string.Empty;
    if (citadel.fix) {
      cost = citadel.unitCost;
      isMax = citadel.IsMax();
      spriteName = "buy";
    } else {
      spriteName = "fix";
      cost = UnitConfig.GetBarrackCost(citadel.name);
    }

    UISprite buttonIcon = fixButton.transform.FindChild("Icon").GetComponent<UISprite>();
    if (cost > gold || isMax){
      spriteName += "_disable";
    }
    buttonIcon.spriteName = spriteName;
    buttonIcon.MakePixelPerfect();
    fixButton.GetComponent<UIImageButton>().enabled = (cost <= gold && !isMax);
    // The label keeps showing the cost even while the button is disabled.
    costText.text = string.Empty + cost;
  }
  
  public void OnMoveBtnClick(GameObject button)
  {
    gameManager.OnMoveBarrackClick();
    gameManager.towerDescription.ShowMoveDesctiption(transform.localPosition);
  }

  void SetMarkButton(GameObject button) {
    markButton = button;
    // The "mark_selected" icon stays until Show or UpdateStatus rewrites it.
    UISprite buttonIcon = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
    buttonIcon.spriteName = "mark_selected";
    buttonIcon.MakePixelPerfect();
  }

  public void OnFixBtnClick(GameObject button)
  {
    if (!button.GetComponent<UIImageButton>().enabled) {
      return;
    }
    // Equal only when the previous click marked this same button and nothing has reset the mark
    // since.
    if (markButton == button) {
      if (!citadel.fix){
        gameManager.FixCitadel(citadel);
      }
      else {
        citadel.SpawUnit();
        // The soldier is spawned before the GameManager is told its cost.
        gameManager.OnBuyCitadelSolider(citadel.unitCost);
      }
      markButton = null;
    } else {
      this.SetMarkButton(button);
      gameManager.ShowRangeRing(citadel.GetRange());
      if (!citadel.fix)
      {
        gameManager.towerDescription.ShowCitaldelFixDesctiption(transform.localPosition);
      }
      else {
        gameManager.towerDescription.ShowCitaldelBuyDesctiption(transform.localPosition);
      }
    }
  }

  // Update is called once per frame
  void Update()
  {

  }
}
