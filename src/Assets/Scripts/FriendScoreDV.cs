/*
 * Fills one row of a friends score list, places it by index and shows the player's own row in red.
 */
using UnityEngine;

public class FriendScoreDV : MonoBehaviour {
	public UILabel m_FriendRank;
	public UILabel m_FriendName;
	public UILabel m_FriendScore;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Set (int idx, string rank, string name, string score, bool isMe)
	{
		// Rows step 45 units down from -100, so idx 0 sits at -100 and idx 2 at -190. Only isMe
		// changes colours; otherwise the labels keep their current colours.
		Vector3 pos = new Vector3 (36.0f, -100 - 45 * idx, 0.0f);
		this.gameObject.transform.localScale = Vector3.one;
		this.gameObject.transform.localPosition = pos;
		
		m_FriendRank.text = rank;
		m_FriendName.text = name;
		m_FriendScore.text = score;

		if (isMe == true) {
			m_FriendRank.color = new Color(1.0f, 0.0f, 0.0f);
			m_FriendName.color = new Color(1.0f, 0.0f, 0.0f);
			m_FriendScore.color = new Color(1.0f, 0.0f, 0.0f);
		}
	}
}
