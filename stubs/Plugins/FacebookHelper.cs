// Stand-in for the Facebook and Twitter services behind the game's FacebookHelper: the local account (ServiceRunner.Account) logs in while online; friends are read from fb_friends.txt in Application.persistentDataPath ("id name" a line) when it exists, else there are none; requests, posts and follows are printed and answered done on the next frame. No profile pictures.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class FacebookHelper : MonoBehaviour {
	public class FacebookFriendsData {
		public string id, name;
		public int level;
		public bool isImageLoaded;
		public Texture2D photoTexture;

		public void OfflineSet(string level, string id, string name, bool isImageLoaded) {
			this.level = int.Parse(level);
			this.id = id;
			this.name = name;
			this.isImageLoaded = isImageLoaded;
		}
	}

	public static FacebookHelper facebookInstance;
	public static TwitterHelper twitterInstance = new TwitterHelper();
	public static List<FacebookFriendsData> fb_Data = new List<FacebookFriendsData>();
	public static List<FacebookFriendsData> fb_InviteData = new List<FacebookFriendsData>();
	public static List<object> appRequestsData = new List<object>();
	public static string MeId = string.Empty;
	public static string MeName = string.Empty;
	static bool loggedIn;

	void Awake() {
		facebookInstance = this;
	}

	public bool IsUserLogedIn() { return loggedIn; }

	public void Login(Action<bool> callback) {
		ServiceRunner.NextFrame(() => {
			if (ServiceRunner.Online && !loggedIn) {
				string[] me = ServiceRunner.Account();
				loggedIn = true;
				MeId = me[0];
				MeName = me[1];
				FacebookFriendsData self = new FacebookFriendsData();
				self.OfflineSet("0", MeId, MeName, false);
				fb_Data.Add(self);
			}
			Debug.Log("Facebook stand-in: login " + (loggedIn ? "succeeded" : "failed (offline)"));
			callback(loggedIn);
		});
	}

	public void Logout() {
		loggedIn = false;
		MeId = MeName = string.Empty;
		fb_Data.Clear();
		fb_InviteData.Clear();
		Debug.Log("Facebook stand-in: logged out");
	}

	public void getAllFriendData() {
		string file = Path.Combine(Application.persistentDataPath, "fb_friends.txt");
		if (!loggedIn || !ServiceRunner.Online || !File.Exists(file)) return;
		fb_InviteData.Clear();
		foreach (string line in File.ReadAllLines(file)) {
			string[] parts = line.Trim().Split(new char[] { ' ' }, 2);
			if (parts.Length < 2) continue;
			FacebookFriendsData friend = new FacebookFriendsData();
			friend.OfflineSet("0", parts[0], parts[1], false);
			fb_InviteData.Add(friend);
		}
	}

	// Friends' pictures would be fetched here; this stand-in has none, so every friend keeps isImageLoaded false.
	IEnumerator InvitedownloadImage() {
		Debug.Log("Facebook stand-in: no pictures for " + fb_InviteData.Count + " friends");
		yield break;
	}

	public static void appRequests(string title, string message, List<string> to, string data, string excludeIds, List<string> filters, Action<bool> callback) {
		Done("request \"" + data + "\" to " + string.Join(",", to) + ": " + title + " / " + message, loggedIn, callback);
	}

	public void PostDialog(string message, string link, string name, string picture, string caption, Action<bool> callback) {
		Done("post \"" + caption + ": " + message + "\" " + link, loggedIn, callback);
	}

	internal static void Done(string what, bool loggedIn, Action<bool> callback) {
		bool done = loggedIn && ServiceRunner.Online;
		Debug.Log("Social stand-in: " + what + (done ? " (done)" : " (not sent)"));
		ServiceRunner.NextFrame(() => callback(done));
	}
}

// The object behind FacebookHelper.twitterInstance.
public class TwitterHelper {
	bool loggedIn, following;

	public bool isUserLoggin() { return loggedIn; }

	public void Login(Action<bool> callback) {
		ServiceRunner.NextFrame(() => {
			loggedIn |= ServiceRunner.Online;
			Debug.Log("Twitter stand-in: login " + (loggedIn ? "succeeded" : "failed (offline)"));
			callback(loggedIn);
		});
	}

	public void PostDialog(string message, Action<bool> callback) {
		FacebookHelper.Done("tweet \"" + message + "\"", loggedIn, callback);
	}

	public void FollowUsStatus(Action<bool> callback) {
		bool follows = following;
		ServiceRunner.NextFrame(() => callback(follows));
	}

	public void MakeFollowUs(Action<bool> callback) {
		following |= loggedIn && ServiceRunner.Online;
		FacebookHelper.Done("follow", following, callback);
	}
}
