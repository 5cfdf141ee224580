using UnityEngine;

/// <summary>
/// The small map popup over a Facebook friend's photo: the friend's name and level.
/// </summary>
public class s_MapFBPopup : MonoBehaviour
{
	public void Set_DisplayData(string friendId)
	{
		FacebookHelper.FacebookFriendsData friend = FacebookHelper.fb_Data.Find(f => f.id == friendId);
		if (friend != null)
		{
			transform.Find("00_bg-mainborder/txt_name").GetComponent<TextMesh>().text = friend.name + " - " + friend.level;
		}
	}
}
