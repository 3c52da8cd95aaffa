/*
 * Keeps map-select state in statics that outlive this object: the loaded save and the chosen
 * level, mode and slot. Awake sets up options, unit config and the save only when they are absent.
 * Map buttons mirror each map's enabled flag, a map tap opens the battle board for that map, and
 * the other boards are shown and hidden on request. SaveData writes the save and flushes
 * PlayerPrefs, and it also runs when the hero board closes and on quit.
 */
using UnityEngine;

public class MapSelect : MonoBehaviour
{
	public const int CAMPAIGN = 0;
	public const int HEROIC = 1;
	public const int IRON = 2;

	/// <summary>
	/// Difficulties start at 1 so they index GAME_DIFFICULT, whose entry 0 is empty.
	/// </summary>
	public const int EASY = 1;
	public const int NORMAL = 2;
	public const int HARD = 3;

	public static string[] GAME_MODE = new string[] { "Campaign", "Heroic", "Iron" };
	public static string[] GAME_DIFFICULT = new string[] { "", "Easy", "Normal", "Hard" };
	public static int LEVEL_COUNT = GameData.MAP_COUNT;

	public static GameData gameData;
	public static int level;
	public static int mode;
	public static int slot;

	public Transform mapButtons;
	public BattleBoard battleBoard;
	public HeroBoard heroBoard;
	public EncyclopediaBoard encyclopediaBoard;
	public AchievementsBoard achievementsBoard;
	public InviteFriendsPanel inviteFriendsPanel;
	public TechTree techTree;
	public UILabel starText;

	void Awake ()
	{
		// Each piece is made only when absent, so returning to this scene keeps the save in memory
		// instead of reloading it.
		if (Options.options == null)
		{
			Options.options = new Options ();
		}
		if (!UnitConfig.loaded)
		{
			UnitConfig.LoadConfig ();
		}
		if (gameData == null)
		{
			gameData = GameData.Load ();
		}
	}

	void Start ()
	{
		UpdateMapButtons ();
	}

	public void UpdateMapButtons ()
	{
		for (int i = 0; i < GameData.MAP_COUNT; i++)
		{
			// Buttons are children named "1" up to MAP_COUNT; a missing one is skipped.
			Transform button = mapButtons.FindChild (string.Empty + (i + 1));
			if (button != null)
			{
				button.GetComponent <UIImageButton>().SetEnabled (gameData.maps [i].enabled);
			}
		}
		starText.text = string.Empty + GameData.GetUnusedStar (slot);
	}

	public void OnMapButtonClick (GameObject button)
	{
		// A button named "3" gives map index 2.
		int index = int.Parse (button.name) - 1;
		if (!gameData.maps [index].enabled)
		{
			return;
		}
		level = index;
		battleBoard.mapData = gameData.maps [level];
		// Off then on, so a board that is already open is re-enabled with the new map.
		NGUITools.SetActive (battleBoard.gameObject, false);
		NGUITools.SetActive (battleBoard.gameObject, true);
	}

	public void HideBattleBoard ()
	{
		NGUITools.SetActive (battleBoard.gameObject, false);
	}

	public void ShowHeroBoard ()
	{
		NGUITools.SetActive (heroBoard.gameObject, true);
	}

	public void HideHeroBoard ()
	{
		NGUITools.SetActive (heroBoard.gameObject, false);
		SaveData ();
	}

	public void ShowEncyclopediaBoard ()
	{
		NGUITools.SetActive (encyclopediaBoard.gameObject, true);
	}

	public void HideEncyclopediaBoard ()
	{
		NGUITools.SetActive (encyclopediaBoard.gameObject, false);
	}

	public void ShowAchievementsBoard ()
	{
		NGUITools.SetActive (achievementsBoard.gameObject, true);
	}

	public void HideAchievementsBoard ()
	{
		NGUITools.SetActive (achievementsBoard.gameObject, false);
	}

	public void ShowTechTreeBoard ()
	{
		NGUITools.SetActive (techTree.gameObject, true);
	}

	public void HideTechTreeBoard ()
	{
		NGUITools.SetActive (techTree.gameObject, false);
	}

	public void ShowInviteFriendsPanel ()
	{
		NGUITools.SetActive (inviteFriendsPanel.gameObject, true);
	}

	public void HideInviteFriendsPanel ()
	{
		NGUITools.SetActive (inviteFriendsPanel.gameObject, false);
	}

	public static void SaveData ()
	{
		if (gameData != null)
		{
			GameData.Save (gameData);
			PlayerPrefs.Save ();
		}
	}

	void OnApplicationQuit ()
	{
		SaveData ();
	}
}
