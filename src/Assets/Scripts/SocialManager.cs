/*
 * Posts scores to, and lists them from, a leaderboard for each level and mode, turning only the
 * user's own score and friends' scores into rows.
 */
using UnityEngine;
using System.Collections.Generic;
using Social;

public class SocialManager : MonoBehaviour
{
	public static SocialManager instance;

	public int m_iRewardFriendStar;

	public GameObject friendScorePref;

	public Transform leaderBoard;

	List<GameObject> rows = new List<GameObject> ();

	void Awake ()
	{
		instance = this;
	}

	string GetBoardName (int level, int mode)
	{
		// Level 0 in mode 1 gives "level1_heroic".
		return "level" + (level + 1) + "_" + MapSelect.GAME_MODE [mode].ToLower ();
	}

	public void SetMyScore (int level, int mode, int score)
	{
		SocialNetwork.PostScore (GetBoardName (level, mode), SocialNetwork.MyId, score);
	}

	public void RefreshLeaderBoard ()
	{
		// Old rows go before the null check, so they are cleared even when there is no leaderBoard
		// to fill.
		foreach (GameObject row in rows)
		{
			Destroy (row);
		}
		rows.Clear ();
		if (leaderBoard == null)
		{
			return;
		}

		foreach (KeyValuePair<string, int> score in SocialNetwork.GetScores (GetBoardName (MapSelect.level, MapSelect.mode)))
		{
			string name = GetPlayerName (score.Key);
			if (name == null)
			{
				continue;
			}
			GameObject row = Instantiate (friendScorePref) as GameObject;
			row.transform.parent = leaderBoard;
			// The rank comes from the rows already shown, so skipped unknown players leave no gap
			// and the first listed score is "1"; the last argument marks the user's own row.
			row.GetComponent<FriendScoreDV> ().Set (rows.Count, string.Empty + (rows.Count + 1), name, string.Empty + score.Value, score.Key == SocialNetwork.MyId);
			rows.Add (row);
		}
	}

	string GetPlayerName (string id)
	{
		if (id == SocialNetwork.MyId)
		{
			return SocialNetwork.MyName;
		}
		foreach (Friend friend in SocialNetwork.Friends)
		{
			if (friend.Id == id)
			{
				return friend.Name;
			}
		}
		return null;
	}
}
