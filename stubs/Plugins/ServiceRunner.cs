// Shared part of the service stand-ins (Play Games, ads, billing, Facebook/Twitter): the local account and a runner that delivers their answers on a later frame, as the real services answer asynchronously.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

internal class ServiceRunner : MonoBehaviour {
	static ServiceRunner runner;
	readonly Queue<Action> due = new Queue<Action>();

	public static bool Online { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

	// The person at this device: "id name" from account.txt in persistentDataPath, else the system user.
	public static string[] Account() {
		string file = Path.Combine(Application.persistentDataPath, "account.txt");
		string line = File.Exists(file) ? File.ReadAllText(file).Trim() : string.Empty;
		string[] parts = line.Split(new char[] { ' ' }, 2);
		return parts.Length == 2 ? parts : new string[] { "local", Environment.UserName };
	}

	public static void NextFrame(Action answer) {
		if (runner == null) {
			GameObject go = new GameObject("ServiceStandIns");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<ServiceRunner>();
		}
		runner.due.Enqueue(answer);
	}

	void Update() {
		for (int n = due.Count; n > 0; n--) {
			due.Dequeue()();
		}
	}
}
