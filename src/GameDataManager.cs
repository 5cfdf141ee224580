using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// The saved game data as XML documents: GameData.xml (coins, powers, settings, progress),
/// LevelManager.xml (each level's results) and GoalData.xml (the goals behind the achievements).
/// Each is read from persistentDataPath when saved there, otherwise from the bundled default.
/// </summary>
public class GameDataManager : MonoBehaviour
{
	public static GameDataManager sInstance = null;
	public static XDocument xDocGameData;
	public static XDocument xDocLevelData;
	public static XDocument xDocGoalData;
	public static string gameDataURL;
	public static string levelDataURL;
	public static string goalDataURL;
	public static List<GamePlay_goalList> mList_GamePlay_GoalList;
	public static int ad_showed = 0;
	public static int rate_us_showed = 0;

	void Awake()
	{
		sInstance = this;
		ad_showed = 0;
		rate_us_showed = 0;
		gameDataURL = Application.persistentDataPath + "/GameData.xml";
		levelDataURL = Application.persistentDataPath + "/LevelManager.xml";
		goalDataURL = Application.persistentDataPath + "/GoalData.xml";
		loadDocuments();
		GetGamePlay_GoalList();
		// The saved progress and settings come back into the game.
		Constants.COINS = getStatus(xDocGameData, "coins", "value", 1);
		Constants.SOUND_STATUS = getStatus(xDocGameData, "soundStatus", "value", 1);
		Constants.MUSIC_STATUS = getStatus(xDocGameData, "musicStatus", "value", 1);
		Constants.LAST_UNLOCKED_LEVEL = Mathf.Max(1, getStatus(xDocGameData, "lastcompleted", "levelid", 1));
	}

	void loadDocuments()
	{
		xDocGameData = load(gameDataURL, "DataFiles/GameDataXML/GameData");
		xDocLevelData = load(levelDataURL, "DataFiles/GameDataXML/LevelManager");
		xDocGoalData = load(goalDataURL, "DataFiles/GameDataXML/GoalData");
	}

	static XDocument load(string path, string resource)
	{
		if (File.Exists(path))
		{
			return XDocument.Load(path);
		}
		return XDocument.Parse(Resources.Load(resource).ToString());
	}

	/// <summary>
	/// Re-reads the saved files (the cloud sync replaces them) and rebuilds what the game keeps from them.
	/// </summary>
	public void parseXML()
	{
		loadDocuments();
		if (XMLParser.sInstance != null)
		{
			XMLParser.sInstance.Level_Parser();
			XMLParser.sInstance.power_parser();
		}
		GetGamePlay_GoalList();
	}

	/// <summary>
	/// The int attribute of the node element with that id, 0 when there is none.
	/// </summary>
	public int getStatus(XDocument doc, string node, string attribute, int id)
	{
		XElement element = findById(doc, node, id);
		if (element == null || element.Attribute(attribute) == null)
		{
			return 0;
		}
		return int.Parse(element.Attribute(attribute).Value);
	}

	public void setStatus_Gamedata(string node, string attribute, int id, int value)
	{
		XElement element = findById(xDocGameData, node, id);
		if (element == null)
		{
			element = new XElement(node, new XAttribute("id", id));
			xDocGameData.Root.Add(element);
		}
		element.SetAttributeValue(attribute, value);
		xDocGameData.Save(gameDataURL);
	}

	static XElement findById(XDocument doc, string node, int id)
	{
		return doc.Descendants(node).FirstOrDefault(e => (string)e.Attribute("id") == id.ToString());
	}

	/// <summary>
	/// Pads a level document to 100 levels with levels not played yet.
	/// </summary>
	public XDocument AddLevelDataToDocument(XDocument doc)
	{
		for (int id = doc.Descendants("level").Count() + 1; id <= 100; id++)
		{
			doc.Root.Add(new XElement("level", new XAttribute("id", id), new XAttribute("bubbles", 0), new XAttribute("badbubbles", 0),
				new XAttribute("status", 0), new XAttribute("ratings", 0), new XAttribute("time", 0), new XAttribute("keys", 0),
				new XAttribute("score", 0), new XAttribute("best", 0), new XAttribute("retry", 0)));
		}
		return doc;
	}

	#region Goals
	public XElement getGoalNode(string googleId)
	{
		return xDocGoalData.Descendants("goal").FirstOrDefault(g => g.Attribute("idgoogle").Value.Contains(googleId));
	}

	static int goalValue(XElement goal, string attribute)
	{
		return int.Parse(goal.Attribute(attribute).Value);
	}

	/// <summary>
	/// The goals not completed yet, counted during play.
	/// </summary>
	public static void GetGamePlay_GoalList()
	{
		mList_GamePlay_GoalList = xDocGoalData.Descendants("goal").Where(g => goalValue(g, "status") == 0)
			.Select(g => new GamePlay_goalList(g.Attribute("idgoogle").Value, goalValue(g, "totalcount"), 0)).ToList();
	}

	/// <summary>
	/// Counts count more of goalType (5 infection cured, 6 joker blasted, 7 bubble blasted) on each open goal of that type.
	/// </summary>
	public static void setGameplayGoals(int goalType, int count)
	{
		foreach (GamePlay_goalList item in mList_GamePlay_GoalList)
		{
			XElement goal = sInstance.getGoalNode(item.goalId);
			if (item.status == 0 && goalValue(goal, "type") == goalType)
			{
				item.totalcount = Mathf.Min(item.totalcount + count, goalValue(goal, "limit"));
				if (item.totalcount == goalValue(goal, "limit"))
				{
					item.status = 1;
				}
			}
		}
	}

	/// <summary>
	/// Saves a goal's count and status and reports the new progress to the achievements service.
	/// </summary>
	public static void setGoalDetails(string goalId, int totalcount, int status)
	{
		XElement goal = sInstance.getGoalNode(goalId);
		int savedCount = goalValue(goal, "totalcount");
		if (savedCount == totalcount && goalValue(goal, "status") == status)
		{
			return;
		}
		goal.SetAttributeValue("totalcount", totalcount);
		goal.SetAttributeValue("status", status);
		xDocGoalData.Save(goalDataURL);
		Constants.setMyAchivement(goalId, totalcount - savedCount, status == 1, totalcount, goalValue(goal, "limit"), true);
	}

	/// <summary>
	/// Unlocks on the service the goals completed on this device.
	/// </summary>
	public static void GetCompletedGoal()
	{
		foreach (XElement goal in xDocGoalData.Descendants("goal").Where(g => goalValue(g, "status") == 1))
		{
			Constants.setMyAchivement(goal.Attribute("idgoogle").Value, 0, true, goalValue(goal, "totalcount"), goalValue(goal, "limit"));
		}
	}

	/// <summary>
	/// Sends to the service the progress made on this device on the goals not completed yet.
	/// </summary>
	public static void GetUnCompletedGoal()
	{
		foreach (XElement goal in xDocGoalData.Descendants("goal").Where(g => goalValue(g, "status") == 0 && goalValue(g, "totalcount") > 0))
		{
			Constants.setMyAchivement(goal.Attribute("idgoogle").Value, goalValue(goal, "totalcount"), false, goalValue(goal, "totalcount"), goalValue(goal, "limit"));
		}
	}
	#endregion
}
