/*
 * Buys StoreKit products and applies successful ones to the save: the hero products unlock heroes
 * 3 to 5 and the skill products fill skill slots 2 and 3. The save is then written, and an open
 * hero board or game manager refreshes.
 */
using UnityEngine;
using Prime31;

public class MyStoreKitGUIManager : MonoBehaviour
{
	public const string HERO_1 = "hero_1";
	public const string HERO_2 = "hero_2";
	public const string HERO_3 = "hero_3";
	public const string SKILL_1 = "skill_1";
	public const string SKILL_2 = "skill_2";

	public static MyStoreKitGUIManager instance;

	void Awake ()
	{
		instance = this;
	}

	void OnEnable ()
	{
		// Purchase events reach this object only while it is enabled.
		StoreKitManager.purchaseSuccessfulEvent += OnPurchaseSuccessful;
		StoreKitManager.purchaseFailedEvent += OnPurchaseFailed;
	}

	void OnDisable ()
	{
		StoreKitManager.purchaseSuccessfulEvent -= OnPurchaseSuccessful;
		StoreKitManager.purchaseFailedEvent -= OnPurchaseFailed;
	}

	public void PurchaseProduct (string productId)
	{
		StoreKitBinding.purchaseProduct (productId, 1);
	}

	void OnPurchaseSuccessful (StoreKitTransaction transaction)
	{
		GameData data = MapSelect.gameData;
		string id = transaction.productIdentifier;
		if (id == HERO_1)
		{
			data.enabledHeroes [3] = true;
		}
		if (id == HERO_2)
		{
			data.enabledHeroes [4] = true;
		}
		if (id == HERO_3)
		{
			data.enabledHeroes [5] = true;
		}
		if (id == SKILL_1)
		{
			data.skills [2] = Skill.MOBITURRET;
		}
		if (id == SKILL_2)
		{
			data.skills [3] = Skill.OVERCHARGE;
		}
		// Saves on every successful event, including one with an unrecognised product id.
		MapSelect.SaveData ();

		if (HeroBoard.instance != null)
		{
			HeroBoard.instance.UpdateData ();
			HeroBoard.instance.UpdateSelectButton ();
		}
		if (GameManager.instance != null)
		{
			GameManager.instance.UpdateSkills ();
		}
	}

	void OnPurchaseFailed (string error)
	{
		Debug.Log ("Purchase failed: " + error);
	}
}
