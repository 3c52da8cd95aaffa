/*
 * Draws a fill bar over a world point: SetPosition lifts the point by size.y and projects it into
 * UI space, and SetRate sets the fill and picks green, yellow or red.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
		public UISprite bar;
		public Vector3 size;
		float rate;
		float deltaY;
		public GameManager gameManager;

		// Use this for initialization
		void Start ()
		{
				deltaY = size.y;
				float scale = size.x / 4;
				if (scale < 1) {
					scale = 1;
				}

				this.transform.localScale = new Vector3 (scale, 1, 1);
				SetRate (1);
		}
	
		// Update is called once per frame
		void Update ()
		{
		}

		public void SetRate (float rate)
		{
				if (this.rate == rate) {
						return;
				}
				this.rate = rate;
				bar.fillAmount = rate;
				if (rate >= 0.7f) {
						bar.color = Color.green;
				} else if (rate >= 0.3f) {
						bar.color = Color.yellow;
				} else {
						bar.color = Color.red;
				}
		}

		public void SetPosition (Vector3 p)
		{
				p.y = p.y + deltaY;
				Vector3 pos = Camera.main.WorldToScreenPoint (p);
				// Screen pixels times manualHeight / Screen.height give UI units: with 720 and
				// 1080, screen y 540 becomes 360, then it is lifted 10 more.
				this.transform.localPosition = new Vector3 (pos.x * gameManager.root.manualHeight * 1f / Screen.height,
            pos.y * gameManager.root.manualHeight * 1f / Screen.height + 10, 0);
		}
}
