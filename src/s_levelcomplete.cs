using UnityEngine;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

/// <summary>
/// The level-complete screen (p_levelComplete, p_levelComplete_funMode): shows the level's result, saves
/// it in LevelManager.xml and GameData, unlocks the next level and the modes, submits the score, and
/// offers the next level, a replay and the map. Like the game-over screen, it holds an ad object while
/// no purchase is recorded, which the shop removes when it opens over it.
/// </summary>
public class s_levelcomplete : MonoBehaviour
{
	GameObject bannerObject;
	Ray ray;
	RaycastHit hit;
	bool allowTouch = true;
	float delay = 1f;

	void OnEnable()
	{
		if (PlayerPrefs.GetInt("AnyInAppDone", 0) == 0)
		{
			bannerObject = new GameObject("SpotAd");
			bannerObject.transform.parent = transform;
		}
		Gesture.onShortTapE += shortTapEvent;
		// The bonus button stays while the mega bonus runs (s_bonusTinypopup hides it once it is over).
		transform.Find("container/btn_bonus").gameObject.SetActive(s_megaBonusManager.currentDay <= 28);
	}

	void OnDisable()
	{
		Gesture.onShortTapE -= shortTapEvent;
	}

	public void Destroy_BannerObject()
	{
		if (bannerObject != null)
		{
			Destroy(bannerObject);
			bannerObject = null;
		}
	}

	/// <summary>
	/// Stars from the time left: half the level's time or more gives 3, a quarter 2, else 1.
	/// </summary>
	static int getStars(int timeLeft, int levelTime)
	{
		if (timeLeft * 2 >= levelTime)
		{
			return 3;
		}
		return timeLeft * 4 >= levelTime ? 2 : 1;
	}

	/// <summary>
	/// Shows and saves the result of the level in Constants.CURRENT_LEVEL.
	/// </summary>
	public void set_data(int score, int keys, int timeTaken, int timeLeft, int coins)
	{
		PopupManager.logFlurryEvent("Game Play", "1_Levels_Complete", "Level_" + Constants.CURRENT_LEVEL);
		int stars = getStars(timeLeft, Levelmanager.LevelList[0].time);
		XElement level = GameDataManager.xDocLevelData.Descendants("level").Where(levelIndex => int.Parse(levelIndex.Attribute("id").Value) == Constants.CURRENT_LEVEL).First();
		int best = Mathf.Max(int.Parse(level.Attribute("best").Value), score);
		if (level.Attribute("status").Value != "0")
		{
			level.Attribute("retry").Value = (int.Parse(level.Attribute("retry").Value) + 1).ToString();
		}
		level.Attribute("status").Value = "1";
		level.Attribute("ratings").Value = Mathf.Max(int.Parse(level.Attribute("ratings").Value), stars).ToString();
		level.Attribute("score").Value = score.ToString();
		level.Attribute("best").Value = best.ToString();
		level.Attribute("time").Value = (int.Parse(level.Attribute("time").Value) + timeTaken).ToString();
		level.Attribute("keys").Value = keys.ToString();
		level.Attribute("bubbles").Value = Constants.CLASSIC_BUBBLES.ToString();
		level.Attribute("badbubbles").Value = Constants.CLASSIC_BADBUBBLES.ToString();
		GameDataManager.xDocLevelData.Save(GameDataManager.levelDataURL);

		GameDataManager data = GameDataManager.sInstance;
		data.setStatus_Gamedata("gamedata", "bubbles", 1, data.getStatus(GameDataManager.xDocGameData, "gamedata", "bubbles", 1) + Constants.CLASSIC_BUBBLES);
		data.setStatus_Gamedata("gamedata", "badbubbles", 1, data.getStatus(GameDataManager.xDocGameData, "gamedata", "badbubbles", 1) + Constants.CLASSIC_BADBUBBLES);
		unlockNextLevel();
		// The level's life comes back when it is won.
		if (Constants.CURRENT_LEVEL > 5)
		{
			Constants.energy = Mathf.Min(Constants.energy + 1, Constants.FULL_ENERGY);
			PlayerPrefs.SetInt("energy", Constants.energy);
		}
		PlayerPrefs.SetInt("levelCompleteShowSpotAd", 1);
		if (GameDataManager.mList_GamePlay_GoalList != null)
		{
			foreach (GamePlay_goalList g in GameDataManager.mList_GamePlay_GoalList)
			{
				GameDataManager.setGoalDetails(g.goalId, g.totalcount, g.status);
			}
		}
		if ((Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung") && PlayGameServices.isSignedIn())
		{
			PlayGameServices.submitScore(XMLParser.sInstance.getLeaderBoardId(Constants.CURRENT_LEVEL), score);
		}

		Transform container = transform.Find("container");
		container.Find("txt_level").GetComponent<TextMesh>().text = Constants.CURRENT_LEVEL.ToString();
		container.Find("txt_score").GetComponent<TextMesh>().text = score.ToString();
		container.Find("txt_best").GetComponent<TextMesh>().text = best.ToString();
		container.Find("txt_keys").GetComponent<TextMesh>().text = keys + "/" + Levelmanager.LevelList[0].keys;
		container.Find("txt_time").GetComponent<TextMesh>().text = timeTaken.ToString();
		container.Find("txt_coins").GetComponent<TextMesh>().text = coins.ToString();
		for (int i = 1; i <= 3; i++)
		{
			tk2dSprite star = container.Find("star" + i).GetComponent<tk2dSprite>();
			star.spriteId = star.GetSpriteIdByName(i <= stars ? "star-active" : "star-disable");
		}

		XmlDocument xDoc = new XmlDocument();
		xDoc.Load(Application.persistentDataPath + "/GameData.xml");
		StartCoroutine(CloudDataController.UpdateLevelData(xDoc.InnerXml, 0));
		XmlDocument xDoc1 = new XmlDocument();
		xDoc1.Load(Application.persistentDataPath + "/LevelManager.xml");
		StartCoroutine(CloudDataController.UpdateLevelData(xDoc1.InnerXml, 1));
	}

	/// <summary>
	/// Shows the result of a fun level and submits its score to the fun mode leaderboard (102); a fun
	/// level unlocks nothing and keeps no level data, and levelfun already points at the next one.
	/// </summary>
	public void set_funModeData(int score, int coins)
	{
		if ((Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung") && PlayGameServices.isSignedIn())
		{
			PlayGameServices.submitScore(XMLParser.sInstance.getLeaderBoardId(102), score);
		}
		Transform container = transform.Find("container");
		container.Find("txt_score").GetComponent<TextMesh>().text = score.ToString();
		container.Find("txt_coins").GetComponent<TextMesh>().text = coins.ToString();
	}

	/// <summary>
	/// The next level opens (up to the last); multiplayer from level 10 and fun mode from level 7 are
	/// unlocked and announced on the map (s_levelscreen.checkUnlockPopup).
	/// </summary>
	void unlockNextLevel()
	{
		int next = Mathf.Min(Constants.CURRENT_LEVEL + 1, Constants.LAST_LEVEL);
		if (next > Constants.LAST_UNLOCKED_LEVEL)
		{
			Constants.LAST_UNLOCKED_LEVEL = next;
			GameDataManager.sInstance.setStatus_Gamedata("lastcompleted", "levelid", 1, next);
		}
		if (Constants.MarketPlace != "samsungtest" && Constants.MarketPlace != "amazon")
		{
			if (Constants.LAST_UNLOCKED_LEVEL >= 10 && PlayerPrefs.GetInt("multiplayerUnlocked", 0) == 0)
			{
				PlayerPrefs.SetInt("multiplayerUnlocked", 1);
			}
			if (Constants.LAST_UNLOCKED_LEVEL >= 7 && PlayerPrefs.GetInt("funModeUnlocked", 0) == 0)
			{
				PlayerPrefs.SetInt("funModeUnlocked", 1);
			}
		}
	}

	void shortTapEvent(Vector2 pos)
	{
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		if (!allowTouch || PopupManager.sInstance.getTopScreen() != gameObject || !Physics.Raycast(ray, out hit, 20f, ~(1 << 9)))
		{
			return;
		}
		string name = hit.transform.name;
		if (name == "btn_next")
		{
			onButtonClick(hit.transform.gameObject);
			Invoke("OnNextClick", delay / 2f);
		}
		else if (name == "btn_replay")
		{
			onButtonClick(hit.transform.gameObject);
			Invoke("OnReplayClick", delay / 2f);
		}
		else if (name == "btn_menu")
		{
			onButtonClick(hit.transform.gameObject);
			Invoke("OnMenuClick", delay / 2f);
		}
		else if (name == "btn_bonus")
		{
			onButtonClick(hit.transform.gameObject);
			Invoke("OnBonusClick", delay / 2f);
		}
	}

	void onButtonClick(GameObject go)
	{
		allowTouch = false;
		PopupManager.sInstance.AddButtonTapEffect(go, delay / 2f);
		PopupManager.sInstance.disableClick(delay);
		Invoke("Enable_Click", delay);
	}

	void Enable_Click()
	{
		allowTouch = true;
	}

	void closeScreen()
	{
		Destroy(PopupManager.sInstance.popScreen());
	}

	/// <summary>
	/// The next level starts on the same gameplay screen; after the last level the all-levels-complete
	/// screen comes instead, over the finished level that its buttons close with it.
	/// </summary>
	void OnNextClick()
	{
		if (Constants.CURRENT_LEVEL >= Constants.LAST_LEVEL)
		{
			closeScreen();
			Constants.isGamePlayMode = false;
			PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_Alllevelcomplete"));
			return;
		}
		playLevel(Constants.CURRENT_LEVEL + 1);
	}

	void OnReplayClick()
	{
		playLevel(Constants.CURRENT_LEVEL);
	}

	/// <summary>
	/// A level above 5 needs a life: without one the map comes back with the out-of-lives popup.
	/// </summary>
	void playLevel(int level)
	{
		if (Constants.energy <= 0 && level > 5)
		{
			OnMenuClick();
			PopupManager.sInstance.callpopuponDelay("p_No_Energy_Left");
			return;
		}
		closeScreen();
		Constants.CURRENT_LEVEL = level;
		s_classic_gameplay.sInstance.callReset();
	}

	/// <summary>
	/// Back to the map (to the main menu from fun mode): this screen and the gameplay screen close.
	/// </summary>
	void OnMenuClick()
	{
		closeScreen();
		Destroy(PopupManager.sInstance.popScreen());
		Constants.isGamePlayMode = false;
		PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", Constants.GAMEMODETYPE == GameMode.FUN ? "p_mainscreen" : "p_levelScreen"));
	}

	void OnBonusClick()
	{
		PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_bonusPopup"));
	}
}
