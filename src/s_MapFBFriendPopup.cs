using UnityEngine;

/// <summary>
/// The map popup over a group photo: the names of the friends who are at that level.
/// </summary>
public class s_MapFBFriendPopup : MonoBehaviour
{
	public void MapFBFriend(int level)
	{
		string names = "";
		foreach (FacebookHelper.FacebookFriendsData friend in FacebookHelper.fb_Data.FindAll(f => f.level == level))
		{
			names += friend.name + "\n";
		}
		transform.Find("00_bg-mainborder/txt_name").GetComponent<TextMesh>().text = names.TrimEnd('\n');
	}
}
