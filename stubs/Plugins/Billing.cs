// Stand-in for the billing service behind the game's s_inapp_manager: there is no store, so every purchase answers unpaid and a restore finds nothing; no prices are known.
// Test hook: s_inapp_manager.paidForTest — only a test sets it to true, and then purchases answer paid. Default false (unpaid).
using System;
using System.Collections.Generic;
using UnityEngine;

public class s_inapp_manager {
	public static bool paidForTest;
	public static Dictionary<string, string> Inappprice_localize = new Dictionary<string, string>();

	public static void PurchaseProduct(string productId, bool consumable, Action<bool, string> callback) {
		bool paid = paidForTest;
		Debug.Log("Billing stand-in: purchase of " + productId + (paid ? " paid (test hook)" : " not paid"));
		ServiceRunner.NextFrame(() => callback(paid, productId));
	}

	// The restore answer: the game's short notice that nothing was found, then the settings screen that asked gets its OnRestoreResponse.
	public static void RestoreNonConsumableInApps() {
		Debug.Log("Billing stand-in: restore found no purchases");
		ServiceRunner.NextFrame(() => {
			GameObject.Find("PopupManager").SendMessage("Show_tiny_Message", "restore_NothingFound");
			GameObject screen = GameObject.Find("p_settingscreen");
			if (screen != null) screen.SendMessage("OnRestoreResponse", SendMessageOptions.DontRequireReceiver);
		});
	}
}
