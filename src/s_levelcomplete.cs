using UnityEngine;

/// <summary>
/// The level-complete screen (p_levelComplete, p_levelComplete_funMode): like the game-over screen,
/// it holds an ad object while no purchase is recorded, which the shop removes when it opens over it.
/// </summary>
public class s_levelcomplete : MonoBehaviour
{
	GameObject bannerObject;

	void OnEnable()
	{
		if (PlayerPrefs.GetInt("AnyInAppDone", 0) == 0)
		{
			bannerObject = new GameObject("SpotAd");
			bannerObject.transform.parent = transform;
		}
	}

	public void Destroy_BannerObject()
	{
		if (bannerObject != null)
		{
			Destroy(bannerObject);
			bannerObject = null;
		}
	}
}
