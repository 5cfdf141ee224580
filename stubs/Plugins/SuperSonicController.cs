// Stand-in for the ads service behind the game's SuperSonicController: a rewarded video is available while online and counts as watched on the next frame; there are no interstitials. Shows nothing.
using System;
using UnityEngine;

public class SuperSonicController {
	public static readonly SuperSonicController Instance = new SuperSonicController();
	public static event Action OnAdVideoCompleted;

	public bool IsVideoAvailable(bool rewarded) {
		return ServiceRunner.Online;
	}

	public void ShowVideoAd(float delay = 0, bool b = false, bool c = false) {
		if (!IsVideoAvailable(true)) return;
		Debug.Log("Ads stand-in: rewarded video shown");
		ServiceRunner.NextFrame(() => {
			if (OnAdVideoCompleted != null) OnAdVideoCompleted();
		});
	}

	public bool IsInterstitialAvailable(bool b) {
		return false;
	}

	public void ShowInterstitial(float delay) {
		Debug.Log("Ads stand-in: no interstitial to show");
	}
}
