using UnityEngine;

public class InviteButton : MonoBehaviour
{

	public InviteFriendsPanel panel;

	// Use this for initialization
	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnClick ()
	{
		// Does nothing until the panel and its friend list exist.
		if (panel == null || panel.FriendList == null) {
			return;
		}
		panel.InviteSelectedFriends();
	}
}
