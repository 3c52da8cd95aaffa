/*
 * Pause-menu buttons: resume hides the menu, while restart and menu start LoadingGroup's fade
 * toward panel 8 or panel 2.
 */
using UnityEngine;

public class MenuIngame : MonoBehaviour {

	public void OnResumeButtonClick() {
		GameManager.instance.HideMenuIngame();
	}

	public void OnRestartButtonClick() {
		LoadPanel(8);
	}

	public void OnMenuButtonClick() {
		LoadPanel(2);
	}

	void LoadPanel(int panelId) {
		if(LoadingGroup.instance.gameObject.activeSelf) {
			return;
		}
		// The fade counts Time.deltaTime, which stays zero while timeScale is zero.
		Time.timeScale = 1;
		LoadingGroup.nextPanelId = panelId;
		LoadingGroup.instance.FadeIn();
	}
}
