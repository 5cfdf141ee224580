// Stand-in for the Play Games plugin (PlayGameServices, GPGManager, GPG* types): one local account (ServiceRunner.Account) signs in while online, and again by itself at init on later launches until it signs out (signed_in.txt); scores, achievements and saved-state text are kept in files in Application.persistentDataPath and given back as stored. No server, no UI, no profile images.
// achievements.txt holds "id<TAB>completedSteps unlocked(0/1) numberOfSteps"; numberOfSteps is 0 (unknown) unless a host or test writes it, and then an increment reaching it unlocks.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum GPGLeaderboardTimeScope { Today, Week, AllTime }

public class GPGScore {
	public string leaderboardId, playerId, displayName, avatarUrl;
	public long value;
}

public class GPGPlayerInfo {
	public string playerId, name, avatarUri;
}

public class GPGAchievementMetadata {
	public string achievementId;
	public int completedSteps, numberOfSteps;
	public float progress;
}

public static class GPGManager {
	public static event Action<string> authenticationSucceededEvent, authenticationFailedEvent, loadCloudDataForKeyFailedEvent, profileImageLoadedAtPathEvent;
	public static event Action<int, string> loadCloudDataForKeySucceededEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;

	internal static void Authenticated(bool ok, string text) {
		Action<string> e = ok ? authenticationSucceededEvent : authenticationFailedEvent;
		if (e != null) e(text);
	}

	internal static void CloudLoaded(int key, string text, string error) {
		if (error == null) {
			if (loadCloudDataForKeySucceededEvent != null) loadCloudDataForKeySucceededEvent(key, text);
		} else if (loadCloudDataForKeyFailedEvent != null) {
			loadCloudDataForKeyFailedEvent(error);
		}
	}

	internal static void ScoresLoaded(List<GPGScore> scores) {
		if (loadScoresSucceededEvent != null) loadScoresSucceededEvent(scores);
	}
}

public static class PlayGameServices {
	static bool signedIn;

	static string DataFile(string name) { return Path.Combine(Application.persistentDataPath, name); }

	static Dictionary<string, string> Read(string name) {
		Dictionary<string, string> table = new Dictionary<string, string>();
		if (File.Exists(DataFile(name))) {
			foreach (string line in File.ReadAllLines(DataFile(name))) {
				string[] kv = line.Split('\t');
				if (kv.Length == 2) table[kv[0]] = kv[1];
			}
		}
		return table;
	}

	static void Write(string name, Dictionary<string, string> table) {
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, string> kv in table) lines.Add(kv.Key + "\t" + kv.Value);
		File.WriteAllLines(DataFile(name), lines);
	}

	static int[] Achievement(Dictionary<string, string> table, string id) {
		int[] a = new int[3];
		string text;
		if (table.TryGetValue(id, out text)) {
			string[] parts = text.Split(' ');
			for (int i = 0; i < parts.Length && i < 3; i++) int.TryParse(parts[i], out a[i]);
		}
		return a;
	}

	static void SetAchievement(Dictionary<string, string> table, string id, int[] a) {
		if (a[2] > 0 && a[0] >= a[2]) a[1] = 1;
		table[id] = a[0] + " " + a[1] + " " + a[2];
		Write("achievements.txt", table);
		Debug.Log("Play Games stand-in: achievement " + id + " steps " + a[0] + (a[1] == 1 ? ", unlocked" : string.Empty));
	}

	public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews) {
		Debug.Log("Play Games stand-in: init for " + clientId);
		signedIn = false;
		if (File.Exists(DataFile("signed_in.txt"))) {
			signedIn = ServiceRunner.Online;
			authenticate();
		}
	}

	public static void authenticate() {
		ServiceRunner.NextFrame(() => {
			signedIn = ServiceRunner.Online;
			if (signedIn) File.WriteAllText(DataFile("signed_in.txt"), ServiceRunner.Account()[0]);
			Debug.Log("Play Games stand-in: sign-in " + (signedIn ? "succeeded" : "failed (offline)"));
			GPGManager.Authenticated(signedIn, signedIn ? ServiceRunner.Account()[0] : "offline");
		});
	}

	public static bool isSignedIn() { return signedIn; }

	public static void signOut() {
		signedIn = false;
		File.Delete(DataFile("signed_in.txt"));
		Debug.Log("Play Games stand-in: signed out");
	}

	public static GPGPlayerInfo getLocalPlayerInfo() {
		if (!signedIn) return null;
		string[] me = ServiceRunner.Account();
		return new GPGPlayerInfo { playerId = me[0], name = me[1] };
	}

	public static void submitScore(string leaderboardId, long score) {
		if (!signedIn) return;
		Dictionary<string, string> best = Read("scores.txt");
		string old;
		// Only a higher value replaces the stored one, whatever the leaderboard; Google Play Games
		// leaderboards can be set up so that lower scores are better, and those keep the lowest.
		if (!best.TryGetValue(leaderboardId, out old) || score > long.Parse(old)) {
			best[leaderboardId] = score.ToString();
			Write("scores.txt", best);
		}
		Debug.Log("Play Games stand-in: score " + score + " submitted to " + leaderboardId);
	}

	// Only the local account's best score is kept, with no date: every time scope gives it.
	public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow) {
		ServiceRunner.NextFrame(() => {
			if (!signedIn || !ServiceRunner.Online) {
				Debug.Log("Play Games stand-in: scores of " + leaderboardId + " not loaded (" + (signedIn ? "offline" : "not signed in") + ")");
				return;
			}
			List<GPGScore> scores = new List<GPGScore>();
			string value;
			if (Read("scores.txt").TryGetValue(leaderboardId, out value)) {
				string[] me = ServiceRunner.Account();
				scores.Add(new GPGScore { leaderboardId = leaderboardId, playerId = me[0], displayName = me[1], value = long.Parse(value) });
			}
			GPGManager.ScoresLoaded(scores);
		});
	}

	public static void incrementAchievement(string achievementId, int numSteps) {
		if (!signedIn) return;
		Dictionary<string, string> table = Read("achievements.txt");
		int[] a = Achievement(table, achievementId);
		// Steps are added with no upper bound, so completedSteps can pass numberOfSteps. Google
		// Play Games instead stops an incremental achievement's steps at its total.
		a[0] += numSteps;
		SetAchievement(table, achievementId, a);
	}

	/// <summary>
	/// Any id is stored as unlocked here, even one never set up for the game. Google Play Games
	/// accepts only the achievements defined for the game.
	/// </summary>
	public static void unlockAchievement(string achievementId, bool showsCompletionNotification) {
		if (!signedIn) return;
		Dictionary<string, string> table = Read("achievements.txt");
		int[] a = Achievement(table, achievementId);
		a[1] = 1;
		SetAchievement(table, achievementId, a);
	}

	public static List<GPGAchievementMetadata> getAllAchievementMetadata() {
		List<GPGAchievementMetadata> list = new List<GPGAchievementMetadata>();
		Dictionary<string, string> table = Read("achievements.txt");
		foreach (string id in table.Keys) {
			int[] a = Achievement(table, id);
			list.Add(new GPGAchievementMetadata { achievementId = id, completedSteps = a[0], progress = a[1], numberOfSteps = a[2] });
		}
		return list;
	}

	public static void showAchievements() {
		Debug.Log("Play Games stand-in: achievements list");
		foreach (GPGAchievementMetadata a in getAllAchievementMetadata()) {
			Debug.Log("Play Games stand-in: achievement " + a.achievementId + " steps " + a.completedSteps + (a.progress == 1 ? ", unlocked" : string.Empty));
		}
	}

	public static void showLeaderboards() {
		Debug.Log("Play Games stand-in: leaderboards list");
		foreach (KeyValuePair<string, string> kv in Read("scores.txt")) {
			Debug.Log("Play Games stand-in: leaderboard " + kv.Key + " best " + kv.Value);
		}
	}

	// Saved-state text of each key is kept in cloud_<key>.txt.
	public static void setStateData(string data, int key) {
		if (!signedIn) return;
		File.WriteAllText(DataFile("cloud_" + key + ".txt"), data);
		Debug.Log("Play Games stand-in: saved state for key " + key);
	}

	public static void loadCloudDataForKey(int key, bool useRemoteDataForConflictResolution) {
		ServiceRunner.NextFrame(() => {
			string file = DataFile("cloud_" + key + ".txt");
			string error = !ServiceRunner.Online ? "offline" : !signedIn ? "not signed in" : !File.Exists(file) ? "no saved state for key " + key : null;
			Debug.Log("Play Games stand-in: load of key " + key + (error == null ? " succeeded" : " failed: " + error));
			GPGManager.CloudLoaded(key, error == null ? File.ReadAllText(file) : null, error);
		});
	}

	// No profile images here: nothing is raised, so the callers' timeouts move on.
	public static void loadProfileImageForUri(string uri) {
		Debug.Log("Play Games stand-in: no profile image for " + uri);
	}
}
