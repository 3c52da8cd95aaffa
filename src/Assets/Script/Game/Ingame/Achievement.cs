/*
 * Pops an achievement banner: Show fills the name, the description and the icon sprite named id +
 * 1, replays any attached position tween and starts a countdown, and Update hides the object once
 * showTime seconds of game time have passed.
 */
using UnityEngine;

public class Achievement : MonoBehaviour {
	public UISprite icon;
	public new UILabel name;
	public UILabel description;
	public float showTime = 3;
	float hideTime;

	public void Show(int id) {
		NGUITools.SetActive(gameObject, true);
		name.text = UnitConfig.GetAchievementName(id);
		description.text = UnitConfig.GetAchievementDescription(id);
		icon.spriteName = "" + (id + 1);
		icon.MakePixelPerfect();
		TweenPosition tween = GetComponent<TweenPosition>();
		if(tween != null) {
			tween.Reset();
			tween.Play(true);
		}
		hideTime = showTime;
	}

	void Update() {
		hideTime -= Time.deltaTime;
		if(hideTime <= 0) {
			NGUITools.SetActive(gameObject, false);
		}
	}
}
