/*
 * Builds a selectable row for each social-network friend whenever the panel is enabled, and sends
 * a single invite that covers every ticked row.
 */
using UnityEngine;
using System.Collections.Generic;
using Social;

public class InviteFriendsPanel : MonoBehaviour
{
	public GameObject friendItemPref;

	public Transform friendGrid;

	public List<FriendSelectItem> FriendList;

	void OnEnable ()
	{
		// Rows from the last opening are destroyed first, so reopening rebuilds the list instead
		// of adding to it.
		if (FriendList != null)
		{
			foreach (FriendSelectItem item in FriendList)
			{
				Destroy (item.gameObject);
			}
		}
		FriendList = new List<FriendSelectItem> ();

		foreach (Friend friend in SocialNetwork.Friends)
		{
			GameObject obj = Instantiate (friendItemPref) as GameObject;
			obj.transform.parent = friendGrid;
			obj.transform.localScale = Vector3.one;
			// Rows stack downward 60 units apart: the third row sits at -120.
			obj.transform.localPosition = new Vector3 (0, -60 * FriendList.Count, 0);
			FriendSelectItem item = obj.GetComponent<FriendSelectItem> ();
			item.FacebookId = friend.Id;
			item.SetName (friend.Name);
			if (!string.IsNullOrEmpty (friend.AvatarUrl))
			{
				item.SetAvatar (friend.AvatarUrl);
			}
			FriendList.Add (item);
		}
	}

	public void InviteSelectedFriends ()
	{
		List<string> ids = new List<string> ();
		foreach (FriendSelectItem item in FriendList)
		{
			if (item.IsSelected)
			{
				ids.Add (item.FacebookId);
			}
		}
		// No invite is sent when nothing is ticked.
		if (ids.Count > 0)
		{
			SocialNetwork.Invite (ids);
		}
	}
}
