/*
 * Shows a progress bar that fills from empty to full over the time given to SetTime and then
 * destroys itself. Each frame it follows the screen position of worldPos, so the bar stays over a
 * point in the 3D scene.
 */
using UnityEngine;

public class BuildBar : MonoBehaviour {
	public UISprite bar;
	private float percent;
	private int height;
	private float time;
	public Vector3 worldPos;
	public UIRoot root;
	private int maxTime;
	// Use this for initialization
	void Start () {
		transform.localScale = new Vector3(1,1,1);
		height = root.manualHeight;
		SetPercent(0);
		UpdatePostiton();
	}
	
	// Update is called once per frame
	void Update () {
		// If SetTime was never called, time starts at 0, so the bar destroys itself on its first
		// frame. For example, after SetTime(5) and 2 seconds, time is 3 and the fill is 1 - 3/5 =
		// 0.4.
		time -= Time.deltaTime;
		if (time <= 0){
			Destroy(gameObject);
		}else{
			SetPercent(1 - time/maxTime);
		}
		UpdatePostiton();
	}

	void UpdatePostiton(){
		Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
		// Converts screen pixels to UI units by scaling by manualHeight/Screen.height, then adds
		// 10 units upward. For example, with 640 and 1280, a screen point (400,600) maps to
		// (200,310).
		transform.localPosition = new Vector3(screenPos.x*height*1f/Screen.height, 
		                                   screenPos.y*height*1f/Screen.height + 10, 0);
	}
	
	public void SetPercent(float percent){
		this.percent = percent;
		bar.fillAmount = percent;
	}

	public void SetTime(int time){
		this.time = time;
		maxTime = time;
	}
}
