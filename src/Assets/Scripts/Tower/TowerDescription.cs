/*
 * Places a popup for building actions: each text variant sets the title and text and clears the
 * info line, then the popup moves to the given local position plus offset and is activated.
 */
using UnityEngine;

public class TowerDescription : MonoBehaviour {
	public new UILabel name;
	public UILabel desctiption;
	public UILabel info;
	public Vector3 offset = new Vector3(0, 150, 0);

	/// <summary>
	/// Only moves and shows the popup, keeping whatever texts were set before.
	/// </summary>
	public void Show(Vector3 position){
		// Position (100, 20, 0) with the default offset lands at (100, 170, 0).
		transform.localPosition = position + offset;
		gameObject.SetActive(true);
	}

	void Show(string title, string text, Vector3 position){
		name.text = title;
		desctiption.text = text;
		info.text = string.Empty;
		Show(position);
	}

	public void ShowLockDesctiption(Vector3 position){
		Show("Locked", "Not available on this map.", position);
	}

	public void ShowCannotSellDesctiption(Vector3 position){
		Show("Sell", "This building can't be sold.", position);
	}

	public void ShowSellDescription(int cost, Vector3 position){
		Show("Sell", "Sell this building for " + cost + " gold.", position);
	}

	public void ShowMoveDesctiption(Vector3 position){
		Show("Rally point", "Tap the road to move the rally point.", position);
	}

	public void ShowCitaldelFixDesctiption(Vector3 position){
		Show("Repair", "Repair the citadel to train soldiers in it.", position);
	}

	public void ShowCitaldelBuyDesctiption(Vector3 position){
		Show("Soldier", "Train one more soldier in the citadel.", position);
	}
}
