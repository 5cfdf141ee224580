/*
 * Loads XML text assets from Resources and turns them into score, power, level and game-data
 * lists, plus documents used for help, in-app and leaderboard lookups. Start parses the scoring
 * and message files right away. After a half-second wait it parses the help, leaderboard and
 * in-app files, then reads the four power entries from GameDataManager. Level_Parser rebuilds the
 * game-data and level lists on demand and refreshes Constants.COINS. Each lookup method stores its
 * match in the shared currentHelpNode, so the last lookup made wins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Linq;

/// <summary>
/// Tags which one of clsGameData's typed properties is filled. It has one value per element kind
/// that LoadGameDataXML reads.
/// </summary>
public enum AttributeInfo
{
    checkpoint,
    coins,
	FBFirstLogin,
	gamedata,
	lastcompleted,
	levelFailed,
	powerCount,
	soundStatus,
	musicStatus,
}
	
public class XMLParser : MonoBehaviour 
{
	//#########################################################################################################################
	//# FOR SINGLETON CLASS
	//#########################################################################################################################
	public static XMLParser sInstance = null ;
	
	/// <summary>
	/// The Message element whose id parses to 1 in the Messages file, set at the end of
	/// score_parser.
	/// </summary>
	public XElement messageNode;
	
	//#########################################################################################################################
	//# HIGH SCORE
	//#########################################################################################################################
	
	XDocument leaderBoard_node = null;
	XDocument help_node = null;
	XDocument inappManager = null;

	//############## LIST TO HOLD HIGH SCORES ###################
	public Camera UICamera;
	
	/// <summary>
	/// Scoring rows from LevelScoring, in document order. The list is replaced on each score_parser
	/// call.
	/// </summary>
	public List<score_details> mlist_mode1_score;
	//############## LIST TO HOLD HIGH SCORES END################
	
	public  List<power_details> mlist_PowerDetails;
	
	/// <summary>
	/// Rebuilt from scratch by every Level_Parser call, so older references keep the previous list.
	/// </summary>
	public static List<Level_details> lstLevels;
	public static List<clsGameData> lstGameData;
	public static string Inapp_locale_key;
	
	private XMLParser()
	{
	}
	
	//#########################################################################################################################
	//# INSTANCE FUNCTION
	//#########################################################################################################################
	
	private XMLParser getInstance()
	{
		// If sInstance is already set, it is returned as is. Otherwise UICamera must be assigned,
		// or the GetComponent call fails.
		if(sInstance == null)
			sInstance = this.UICamera.GetComponent<XMLParser>();
		
		return sInstance;
	}//end of getInstance()

	
	//#########################################################################################################################
	//# MONOBEHAVIOUR FUNCTIONS
	//#########################################################################################################################
	
	// Use this for initialization
	void Awake () 
	{
		// Awake runs before any Start, so other scripts can reach sInstance from their own Start.
		sInstance = getInstance();
	}
	
	/// <summary>
	/// Read by inappPriceLocalization during its Awake, which treats a null or empty dictionary as
	/// having no prices.
	/// </summary>
	public static Dictionary<string, string> InappPrices = null;
	
	
	/// <summary>
	/// Runs as a coroutine. Scores and messages are ready after the first frame of Start; the other
	/// three documents and the power list are ready only after the wait.
	/// </summary>
	IEnumerator Start()
	{
		score_parser();

		// Until this wait ends, getInappId, getLeaderBoardLevelId and getLeaderBoardId find their
		// documents null and return their fallbacks.
		yield return new WaitForSeconds(0.5f);
		help_node = XDocument.Parse(Resources.Load("DataFiles/GameDataXML/help").ToString());
		leaderBoard_node = XDocument.Parse(Resources.Load("DataFiles/GameDataXML/leaderBoardManager").ToString());
		inappManager = XDocument.Parse(Resources.Load("DataFiles/GameDataXML/inappmanager").ToString());	
		// Needs GameDataManager.sInstance and its xDocGameData to be ready by the time the wait
		// ends.
		power_parser();
	}//
	
	
	public void power_parser ()
	{	
		mlist_PowerDetails = new List<power_details>();
		// Indices 1 to 4 give exactly four entries, with powerid equal to the index. The count and
		// coins values come from the powerCount entry at that same index.
		for(int i=1;i<5;i++)
		{
			int countPower = GameDataManager.sInstance.getStatus(GameDataManager.xDocGameData,"powerCount","count",i);
			int coins 	 	= GameDataManager.sInstance.getStatus(GameDataManager.xDocGameData,"powerCount","coins",i);
			mlist_PowerDetails.Add(new power_details(i , coins,countPower));
		}
	}

	
	/// <summary>
	/// Game data is loaded first, so lstGameData is current before the level list and the coin
	/// total are rebuilt.
	/// </summary>
	public void Level_Parser()
	{
		LoadGameDataXML();
		
		lstLevels = new List<Level_details>();
		
		var gameObjList = GameDataManager.xDocLevelData.Descendants("Resources");
		// Descendants() walks every nested level, so each element under a Resources node becomes a
		// level. Each one must carry all ten attributes, or reading .Value throws.
		foreach(var element in gameObjList.Descendants())
		{
			                   
			lstLevels.Add(new Level_details(element.Attribute("id").Value,	
			                                element.Attribute("bubbles").Value,
			                                element.Attribute("badbubbles").Value,
			                                element.Attribute("status").Value,
			                                element.Attribute("ratings").Value,
			                                element.Attribute("time").Value,
			                                element.Attribute("keys").Value,
			                                element.Attribute("score").Value,
			                                element.Attribute("best").Value,
			                                element.Attribute("retry").Value
			                                ));
		}
		gameObjList = null;

		// Coins are read from the coins entry at index 1 through GameDataManager.getStatus.
		Constants.COINS = GameDataManager.sInstance.getStatus(GameDataManager.xDocGameData,"coins","value",1);
	}
	
	/// <summary>
	/// Builds lstGameData as a flat, tagged list. All checkpoints come first, then coins,
	/// FBFirstLogin, gamedata, lastcompleted, levelFailed, powerCount, soundStatus and musicStatus,
	/// each group in document order. Every entry sets attributeInfo plus only the matching
	/// property.
	/// </summary>
	public void LoadGameDataXML()
	{
		lstGameData = new List<clsGameData>();

		var gameObjList = GameDataManager.xDocGameData.Descendants("Resources");
		
		// The query is deferred: attributes are read only when the foreach below enumerates it. A
		// missing attribute throws at that point.
		IEnumerable<checkpoint> checkpointlist =
			from t in gameObjList.Descendants("checkpoint")
				select new checkpoint{
				id = t.Attribute("id").Value,
				levelid = t.Attribute("levelid").Value,
				datecompleted = t.Attribute("datecompleted").Value,
				status = t.Attribute("status").Value
				};
		
		foreach(checkpoint value in checkpointlist)
		{
			lstGameData.Add(new clsGameData
			{                
				attributeInfo = AttributeInfo.checkpoint,                
				CheckPoint = value          
			}); 
		}//foreach(checkpoint value in checkpointlist)
		
		IEnumerable<coins> coinslist =
			from t in gameObjList.Descendants("coins")
				select new coins{
				id = t.Attribute("id").Value,
				value = t.Attribute("value").Value
               };
		foreach(coins value in coinslist)
		{
	
			lstGameData.Add(new clsGameData
			{                
				attributeInfo = AttributeInfo.coins,                
				Coins = value          
			});    
		}
		


		IEnumerable<FBFirstLogin> FBFirstLoginlist =
			from t in gameObjList.Descendants("FBFirstLogin")
				select new FBFirstLogin{
				id = t.Attribute("id").Value,
				value = t.Attribute("value").Value
				};
		foreach(FBFirstLogin value in FBFirstLoginlist)
		{
	
			lstGameData.Add(new clsGameData
			{                
				attributeInfo = AttributeInfo.FBFirstLogin,                
				FBFirstLogin = value          
			});    
		}
		
		
		
		IEnumerable<gamedata> gamedatalist =
			from t in gameObjList.Descendants("gamedata")
				select new gamedata{
				id = t.Attribute("id").Value,
				bubbles = t.Attribute("bubbles").Value,
				badbubbles = t.Attribute("badbubbles").Value
				};
		foreach(gamedata value in gamedatalist)
		{
	
			lstGameData.Add(new clsGameData
			{                
				attributeInfo = AttributeInfo.gamedata,                
				Gamedata = value          
			});    
		}
		
		
		
		
		IEnumerable<lastcompleted> lastcompletedlist =
			from t in gameObjList.Descendants("lastcompleted")
				select new lastcompleted{
				id = t.Attribute("id").Value,
				levelid = t.Attribute("levelid").Value
				};
		foreach(lastcompleted value in lastcompletedlist)
		{
	
			lstGameData.Add(new clsGameData
			{                
				attributeInfo = AttributeInfo.lastcompleted,                
				LastCompleted = value          
			});    
		}
		
		
		
		IEnumerable<levelFailed> levelFailedlist =
			from t in gameObjList.Descendants("levelFailed")
				select new levelFailed{
				id = t.Attribute("id").Value,
				failedCount = t.Attribute("failedCount").Value
				};
		foreach(levelFailed value in levelFailedlist)
		{
	
			lstGameData.Add(new clsGameData
			{                
				attributeInfo = AttributeInfo.levelFailed,                
				LevelFailed = value          
			});    
		}
		
		
		
		
		
		IEnumerable<powerCount> powerCountlist =
			from t in gameObjList.Descendants("powerCount")
				select new powerCount{
			
				
				id = t.Attribute("id").Value,
				count = t.Attribute("count").Value,
				coins = t.Attribute("coins").Value
				};
		foreach(powerCount value in powerCountlist)
		{
	
			lstGameData.Add(new clsGameData
			{                
				attributeInfo = AttributeInfo.powerCount,                
				PowerCount = value          
			});    
		}
		
		
		
		IEnumerable<soundStatus> soundStatuslist =
			from t in gameObjList.Descendants("soundStatus")
				select new soundStatus{
				id = t.Attribute("id").Value,
				value = t.Attribute("value").Value
				};
		foreach(soundStatus value in soundStatuslist)
		{
	
			lstGameData.Add(new clsGameData
			{                
				attributeInfo = AttributeInfo.soundStatus,                
				SoundStatus = value          
			});    
		}
		
		
		
		IEnumerable<musicStatus> musicStatuslist =
			from t in gameObjList.Descendants("musicStatus")
				select new musicStatus{
				id = t.Attribute("id").Value,
				value = t.Attribute("value").Value
				};
		foreach(musicStatus value in musicStatuslist)
		{
	
			lstGameData.Add(new clsGameData
			{                
				attributeInfo = AttributeInfo.musicStatus,                
				MusicStatus = value          
			});    
		}
	}
	#region SCORE
	/// <summary>
	/// Replaces mlist_mode1_score with one score_details per element under Resources in
	/// LevelScoring. It then caches the first Message whose id is 1.
	/// </summary>
	public void score_parser ()
	{
		
		mlist_mode1_score = new List<score_details>( );
		
		XDocument doc = XDocument.Parse(Resources.Load("DataFiles/GameDataXML/LevelScoring").ToString());
		var gameObjList = doc.Descendants("Resources");
		foreach(var element in gameObjList.Descendants())
			
		{
			
			// The id, default, onfire and onpower attributes go through int.Parse. A non-integer
			// value throws and aborts the rest of the parse.
			mlist_mode1_score.Add(new score_details(
				element.Attribute("name").Value, 
				int.Parse(element.Attribute("id").Value),
				int.Parse(element.Attribute("default").Value) ,
				int.Parse(element.Attribute("onfire").Value),
				int.Parse(element.Attribute("onpower").Value)
				)); 
		}
		doc = null;
		gameObjList = null;
		
		doc = XDocument.Parse(Resources.Load("DataFiles/GameDataXML/Messages").ToString());
		// First throws if no Message has id 1. Every Message's id must also parse as an integer,
		// because each one is tested until a match is found.
		messageNode=doc.Descendants("Message").Where(Index=>int.Parse(Index.Attribute("id").Value)==1).First();
		doc=null;
	}//end of score_parser()
	#endregion
	
	/// <summary>
	/// Shared output of getLevelNode, getInappId, getLeaderBoardLevelId and getLeaderBoardId. A
	/// lookup that finds nothing sets it to null.
	/// </summary>
	public XElement currentHelpNode;

	/// <summary>
	/// Returns 1 and keeps the levelHelp element whose id equals levelId in currentHelpNode, or
	/// returns 0 when there is none.
	/// </summary>
	public int getLevelNode (int levelId)
	{
		currentHelpNode = help_node.Descendants("levelHelp").Where(Index=> int.Parse(Index.Attribute("id").Value)==levelId).FirstOrDefault();
		if (currentHelpNode != null)
		{
			return 1;
		}
		else
		{
			return 0;
		}
	}
	
	public string getInappId (string idname)
	{
		if (inappManager != null) 
		{
			// Matches on the name attribute. Every inapp element scanned before a match must have
			// that attribute.
			currentHelpNode = inappManager.Descendants ("inapp").Where(Index => Index.Attribute ("name").Value.ToString () == idname).FirstOrDefault();
			if (currentHelpNode != null)
			{
				// The attribute name is "id" followed by Constants.MarketPlace. An element without
				// that attribute throws here instead of falling through to the empty result.
				string retValue = currentHelpNode.Attribute ("id" + Constants.MarketPlace + string.Empty).Value.ToString();
				if (retValue != null && retValue != string.Empty)
				{
					return retValue;
				}
				else
				{
					return string.Empty;
				}
			} 
		}
		return string.Empty;
	}
		
	/// <summary>
	/// The reverse of getLeaderBoardId: it finds the leaderboard whose market-specific id equals
	/// leaderboardKey and parses its plain id. It returns -1 when the document is not loaded or
	/// nothing matches.
	/// </summary>
	public int getLeaderBoardLevelId(string leaderboardKey)
	{
		if (leaderBoard_node != null)
		{
			currentHelpNode = leaderBoard_node.Descendants("leaderboard").Where(Index=> 
                                     Index.Attribute("id"+Constants.MarketPlace).Value==leaderboardKey).FirstOrDefault();
			if (currentHelpNode != null)
			{
			return int.Parse(currentHelpNode.Attribute("id").Value);
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Selects the leaderboard whose integer id equals levelid. Like getInappId, it returns an
	/// empty string when the document, the element or the value is missing.
	/// </summary>
	public string getLeaderBoardId (int levelid)
	{
		if (leaderBoard_node != null)
		{
			if (levelid != 103)
			{
				currentHelpNode = leaderBoard_node.Descendants ("leaderboard").Where (Index => int.Parse (Index.Attribute ("id").Value) == levelid).FirstOrDefault();
			}
			else
			{
				currentHelpNode = leaderBoard_node.Descendants ("leaderboard").
					Where (Index => int.Parse (Index.Attribute ("id").Value) == 103).FirstOrDefault();
			}
			// The market-specific attribute is built the same way as in getInappId.
			if (currentHelpNode != null)
				{
					string retValue = currentHelpNode.Attribute ("id" + Constants.MarketPlace + string.Empty).Value;
					if (retValue != null && retValue != string.Empty) {
							return retValue;
					} else {
						return string.Empty;
					}
				} 
		}
		return string.Empty;
	}
	
	
}


/// <summary>
/// One power slot built by power_parser: the slot index, its coin value and its count.
/// </summary>
public class power_details
{
	public int powerid;
	public int coins;
	public int count;	
	
	public power_details (int _powerid, int _coins, int _count)
		{
			powerid = _powerid;
			this.coins 			= _coins;
			count				= _count;			
		}//end of power_details constructor	
}

//@@ CLASS TO HOLD THE PLAYER SCORE DETAILS
public class score_details
{

	/// <summary>
	/// Holds the name attribute. The four integers that follow come from the id, default, onfire
	/// and onpower attributes.
	/// </summary>
	public string object_type;
	public int type_id;
	public int default_score;
	public int onfire_score;
	public int onpower_score;
	
public score_details (string _object_type, int _type_id,int _default_score, int _onfire_score, int _onpower_score)
	{
		object_type = _object_type;
		type_id 			= _type_id;
		default_score		= _default_score;
		onfire_score		= _onfire_score;
		onpower_score		= _onpower_score;
	}//end of player_score_details constructor	
}//end of player_score_details class


/// <summary>
/// Keeps every level attribute as the raw string from the XML, so callers must parse numbers
/// themselves.
/// </summary>
public class Level_details
{
	
	public string id;
	public string bubbles;
	public string badbubbles;
	public string status;
	public string ratings;
	public string time;
	public string keys;
	public string score;
	public string best;
	public string retry;


public Level_details (string _id,string _bubbles,string _badbubbles,string _status,string _ratings, string _time,string _keys,string _score,
                      	string _best,string _retry)
	{
		id = _id;
		bubbles = _bubbles;
		badbubbles = _badbubbles;
		status			= _status;
		ratings = _ratings;
		time = _time;	
		keys = _keys;
		score = _score;
		best = _best;
		retry = _retry;
	}
}

/// <summary>
/// Each of the small classes that follow copies one game-data element kind. Every property holds
/// the string value of the attribute with the same name.
/// </summary>
public class checkpoint
{
	public string id
	{ get;set;}
	public string levelid
	{ get;set;}
	
	public string status
	{ get;set;}
	
	public string datecompleted
	{ get;set;}
	
}

public class powerCount
{
	public string id
	{ get;set;}
	public string count
	{ get;set;}
	public string coins
	{ get;set;}
}

public class FBFirstLogin
{
	public string id
	{ get;set;}
	public string value
	{ get;set;}
}


public class lastcompleted
{
	public string id
	{ get;set;}
	public string levelid
	{ get;set;}
}

public class levelFailed
{
	public string id
	{ get;set;}
	public string failedCount
	{ get;set;}
}
public class coins
{
	public string id
	{ get;set;}
	public string value
	{ get;set;}
}
public class gamedata
{
	public string id
	{ get;set;}
	public string bubbles
	{ get;set;}
	public string badbubbles
	{ get;set;}
}
public class soundStatus
{
	public string id
	{ get;set;}
	public string value
	{ get;set;}
}
public class musicStatus
{
	public string id
	{ get;set;}
	public string value
	{ get;set;}
}

/// <summary>
/// One game-data record. attributeInfo tells which single property LoadGameDataXML filled; the
/// others stay null.
/// </summary>
public class clsGameData
{
    public AttributeInfo attributeInfo {get;set;}
	public checkpoint CheckPoint {get;set;}
	public powerCount PowerCount {get;set;}
	public FBFirstLogin FBFirstLogin {get;set;}
	public lastcompleted LastCompleted {get; set;}
	public levelFailed LevelFailed {get; set;}
	public coins Coins {get; set;}
	public gamedata Gamedata {get; set;}
	public soundStatus SoundStatus {get; set;}	
	public musicStatus MusicStatus {get; set;}	
}
