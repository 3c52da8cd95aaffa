/*
 * Fills a result panel from win and star, then sends its two buttons to a loading fade. Start sets
 * inited and calls OnEnable itself, so the first UpdateData runs in Start and later re-enables
 * refresh at once. win and star must be set before the panel is enabled again.
 */
using UnityEngine;

public class ResultBoard : MonoBehaviour {

	public GameObject menuButton;
	public GameObject restartButton;
	public GameObject starGroup;
	
	public UISprite resultText;
	public UISprite nextButtonText;
	public UISprite menuButtonText;
	
	public bool win=false;
	public int star =0;
	bool inited = false;
	// Use this for initialization
	void Start () {
		inited = true;
		OnEnable();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnEnable()
	{
		// Unity calls OnEnable before Start on first activation, and this guard skips that call so
		// UpdateData waits for Start.
		if(!inited)
		{
			return;
		}
		
		UpdateData();
	}
	
	public void UpdateData()
	{
		UILabel menuButtonLabel  = menuButton.GetComponentInChildren<UILabel>();
		
		starGroup.SetActive(win);
		
		if(win)
		{
			//menu button
			
			nextButtonText.spriteName = "result_text_next";
			this.menuButtonText.spriteName = "result_text_replay";
			
				
			resultText.spriteName ="result_text_victory";
			
			// Star children are shown by index: with star 2 and three children, children 0 and 1
			// show and child 2 hides. Each icon is chosen by MapSelect.mode.
			for(int i=0;i<starGroup.transform.childCount;i++)
			{
				Transform child = starGroup.transform.GetChild(i);
				child.gameObject.SetActive(i<star);
				
				UISprite sprite = child.GetComponent<UISprite>();
				
				
				sprite.spriteName ="icon_star";
				if(MapSelect.mode == MapSelect.HEROIC)
				{
					sprite.spriteName = "battle_icon_heroic";
				}
				
				if(MapSelect.mode == MapSelect.IRON)
				{
					sprite.spriteName = "battle_icon_iron";
				}
				
			}
		}
		else
		{
			
			//menu button

			nextButtonText.spriteName="result_text_menu";
			resultText.spriteName = "result_text_defeat";
			this.menuButtonText.spriteName = "result_text_replay";
		}
		
		menuButtonText.MakePixelPerfect();
		nextButtonText.MakePixelPerfect();
	}
	
	
	public void OnRestartButtonClick()
	{
		// Clicks are ignored while the loading overlay is active, so a second click cannot start
		// another fade.
		if(LoadingGroup.instance != null && LoadingGroup.instance.gameObject.activeSelf)
		{
			return;
		}
		Time.timeScale = 1f;
		LoadingGroup.nextPanelId = 8;
		LoadingGroup.instance.FadeIn();
		//restart
	}
	
	public void OnMenuButtonClick()
	{
		if(LoadingGroup.instance != null && LoadingGroup.instance.gameObject.activeSelf)
		{
			return;
		}
		Time.timeScale = 1f;
		LoadingGroup.nextPanelId = 2;
		LoadingGroup.instance.FadeIn();
		//menu
	}
}
