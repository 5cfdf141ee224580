// Stand-in for the local-notification plugin: prints the notifications the game schedules; the app counts as started from a notification only when the host says which one was opened.
// Host hook: LocalNotificationPlugin.opened — the payload of the notification that opened the app ("id|type|data", as scheduled and printed); it is handed over once.
using UnityEngine;

public class LocalNotificationPlugin {
	public static string opened = string.Empty;

	public void setNotification(float delaySeconds, string title, string message, string type, string data, string category, string icon, string sound, int id, bool flag) {
		string payload = id + "|" + type + "|" + data;
		Debug.Log("Notification stand-in: in " + delaySeconds + " s \"" + title + ": " + message + "\" (" + payload + ")");
	}

	public bool checkStartedFromNotification() {
		return !string.IsNullOrEmpty(opened);
	}

	public string getRewardData() {
		string data = opened;
		opened = string.Empty;
		return data;
	}
}
