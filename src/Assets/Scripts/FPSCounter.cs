/*
 * Once a second, shows how many frames ran during that second, the number of children under
 * enemyGroup and the whole seconds since the battle time. The battle time reads 0 until
 * GetBattleTime returns a positive value.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
  public GUIText guiText;
  public Transform enemyGroup;
  public GameManager gameManager;

  float time;
  int count;
  // Use this for initialization
  void Start()
  {
    guiText = GetComponent<GUIText>();
    time = 1;
  }

  // Update is called once per frame
  void Update()
  {
    time -= Time.deltaTime;
    count ++;
    if (time <= 0) {
      int gameTime = 0;
      if (gameManager.GetBattleTime() > 0){
        gameTime = Mathf.FloorToInt(Time.time - gameManager.GetBattleTime());
      }
      guiText.text = "Count: " + enemyGroup.GetChildCount() + " FPS: " + count + "\nTime: " + gameTime;
      time = 1;
      count = 0;
    }
  }
}
