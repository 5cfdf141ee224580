/*
 * Loads the settings for the current level and mode and opens the matching gameplay screen.
 * startLevel first requests a leaderboard score, then finds or spawns the screen object for the
 * mode. It calls one of the two XML loaders to rebuild the three static lists, and only then hands
 * control to the screen's onLevelStart or, for multiplayer, to the automatch screen. Each loader
 * reads a level-settings document and a level-design document and picks the rows for
 * Constants.CURRENT_LEVEL. It fills LevelList with one settings entry, leveldesignList with one
 * entry per board and inGamePowerList with the level's powers. Constants.CURRENT_LEVEL and
 * Constants.GAMEMODETYPE must be set before startLevel is called.
 */
using System.Linq;
using System.IO;
using System.Xml.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;
public class Levelmanager : MonoBehaviour
{
	/// <summary>
	/// Holds exactly one entry after a successful load, built from the attributes of the matched
	/// settings row.
	/// </summary>
	public static List<level_init_details> LevelList;//To get all the level detail from XML File
	
	/// <summary>
	/// Holds one entry per board_N attribute found on the matched design row, and is replaced by a
	/// new list on every load.
	/// </summary>
	public static List<leveldesign_details> leveldesignList;//To get level design list from XML File
	/// <summary>
	/// Stays empty when the level has no InGamePowers element or when reading the powers throws.
	/// </summary>
	public static List<GamePowers> inGamePowerList;//To get In Game Power List
	

	/// <summary>
	/// This will fetch score from leaderboard ( only for Google and Samsung platform )
	/// </summary>
	private static void FetchLeaderboardScore(){
		// The classic leaderboard is keyed by the level number itself, while the other modes pass
		// fixed ids below.
		int mLeaderboardId = Constants.CURRENT_LEVEL;

		// Without a connection or a signed-in player, no leaderboard request is made.
		if(PopupManager.sInstance.isInternetAvailable()){
			if(Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung") {
				if(PlayGameServices.isSignedIn()){
					if(Constants.GAMEMODETYPE == GameMode.CLASSIC){
						GooglePlayGameServices.sinstance.GetGoogleLeaderboard(mLeaderboardId,false);
					}else if(Constants.GAMEMODETYPE == GameMode.MULTIPLAYER){
						// The second argument is true only for the multiplayer board.
						GooglePlayGameServices.sinstance.GetGoogleLeaderboard(103,true);
					}else if(Constants.GAMEMODETYPE == GameMode.FUN){	
						GooglePlayGameServices.sinstance.GetGoogleLeaderboard(102,false);
					}
				}
			}else if(Constants.MarketPlace == "amazon"){	
				
			}
		}
	}

	/// <summary>
	/// This will start Level game play
	/// </summary>
	public static void startLevel(){
		// Runs before any level data is loaded, so in multiplayer it sees CURRENT_LEVEL as the
		// caller left it, not the 501-505 value set further down.
		FetchLeaderboardScore();

		if (Constants.GAMEMODETYPE == GameMode.CLASSIC) {
			GameObject gameplay_object=null;
			// An existing screen is reused, and only a freshly spawned one is pushed onto the
			// popup manager.
			if(GameObject.Find("p_gameplay_classic")==null){
				gameplay_object = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_gameplay_classic");
				PopupManager.sInstance.pushScreen (gameplay_object);
			}else{
				gameplay_object=GameObject.Find("p_gameplay_classic");
			}
			
			// The loading indicator is switched on before the XML is parsed.
			gameplay_object.GetComponent<s_classic_gameplay> ().Loading.gameObject.SetActive (true);
			Constants.isGamePlayMode=true;
			// Level 12 goes through the help loader for as long as the bar_help preference is 0,
			// and this method never changes that preference.
			if (Constants.CURRENT_LEVEL == 12 && PlayerPrefs.GetInt ("bar_help", 0) == 0) { //for helpscreen in last level
				getValuesFromXMLForHelp ();
			} else {
				getValuesFromXML ();
			}
			// Called only after the loader has replaced the static lists, so the screen starts
			// with this level's data.
			gameplay_object.GetComponent<s_classic_gameplay>().onLevelStart();
		}else if(Constants.GAMEMODETYPE == GameMode.MULTIPLAYER){
			GameObject gameplay_object=null;
			if(GameObject.Find("p_gameplay_dual")==null){
				gameplay_object = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_gameplay_dual");
				PopupManager.sInstance.pushScreen (gameplay_object);
			}else{
				gameplay_object=GameObject.Find("p_gameplay_dual");
			}

			// This is the default for any rematchCount outside 0 to 4, because the switch then
			// leaves it unchanged. For example, a count of 2 gives 503 and a count of 7 gives 501.
			Constants.CURRENT_LEVEL=501;
			switch(PlayerPrefs.GetInt("rematchCount",0)){
			case 0:
				Constants.CURRENT_LEVEL=501;
				break;
			case 1:
				Constants.CURRENT_LEVEL=502;
				break;
			case 2:
				Constants.CURRENT_LEVEL=503;
				break;
			case 3:
				Constants.CURRENT_LEVEL=504;
				break;
			case 4:
				Constants.CURRENT_LEVEL=505;
				break;
			}
			
			// Loads the multiplayer rows using the mapped level id.
			getValuesFromXML();
			// Unlike the other modes, onLevelStart is not called here, and the automatch screen is
			// pushed on top instead.
			PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs","p_automatchscreen"));
			// Records that multiplayer has been started at least once.
			PlayerPrefs.SetInt("multiplayer_played",1);
		}
		else if(Constants.GAMEMODETYPE == GameMode.FUN) {
			GameObject gameplay_object=null;
			if(GameObject.Find("p_gameplay_fun")==null){
				gameplay_object = PopupManager.sInstance.SpawnObjectFromResource ("prefabs", "p_gameplay_fun");
				PopupManager.sInstance.pushScreen (gameplay_object);
			}else{
				gameplay_object=GameObject.Find("p_gameplay_fun");
			}
			
			// The fun screen is driven by the same s_classic_gameplay component as the classic
			// screen.
			gameplay_object.GetComponent<s_classic_gameplay> ().Loading.gameObject.SetActive (true);
			Constants.isGamePlayMode=true;
			// The integer overload of Random.Range excludes its upper bound, so the theme is one
			// of 0 to 4.
			Constants.GamePlay_theme=UnityEngine.Random.Range(0,5);
			getValuesFromXML();
			gameplay_object.GetComponent<s_classic_gameplay>().onLevelStart();
		}
	}

	/// <summary>
	/// This will get current level values from XML filr
	/// </summary>
	public static void getValuesFromXML ()
	{
		// Fresh lists are created on each call, so a list reference taken before the load keeps
		// the previous level's data.
		LevelList =null;
		leveldesignList=null;
		inGamePowerList=null;
		LevelList = new List<level_init_details> ();
		leveldesignList=new List<leveldesign_details>();
		inGamePowerList=new List<GamePowers>();
		XDocument parent=null;
		XDocument parentLevelDesign=null;
		string levelFile=string.Empty;
		string levelDesignFile=string.Empty;

		// Holds the mode suffix for the file names: empty for classic, -multi for multiplayer and
		// -fun for fun mode.
		string fileExtra=string.Empty;
		
		if(Constants.GAMEMODETYPE==GameMode.CLASSIC){
			fileExtra=string.Empty;
		}else if(Constants.GAMEMODETYPE==GameMode.MULTIPLAYER){
			fileExtra="-multi";
		}else if(Constants.GAMEMODETYPE==GameMode.FUN){
			fileExtra="-fun";
		}
		
		if (Constants.game_test_mode_enabled) {

			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
				levelFile="D:/Unity Games Level/BubbleCrusher/Working/Level"+fileExtra+".xml";
				levelDesignFile="D:/Unity Games Level/BubbleCrusher/Working/Level-design"+fileExtra+".xml";
			}else if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer){
				levelFile="/Users/"+System.Environment.UserName+"/Library/Caches/BubbleCrusher/Working/Level"+fileExtra+".xml";
				levelDesignFile="/Users/"+System.Environment.UserName+"/Library/Caches/BubbleCrusher/Working/Level-design"+fileExtra+".xml";
			}
		} else {
			levelFile="http://192.168.0.252/and-apk/Unity/devuser/BUBBLE-CRUSHER-LEVEL_FILES/Level"+fileExtra+".xml";
			levelDesignFile="http://192.168.0.252/and-apk/Unity/devuser/BUBBLE-CRUSHER-LEVEL_FILES/Level-design"+fileExtra+".xml";
		}

		if (parent == null) {
			Constants.LoadFromServer=false;
			if(Constants.LoadFromServer) { // reading XML from online server
				parent = XDocument.Parse (XDocument.Load (levelFile).ToString ());
				parentLevelDesign = XDocument.Parse (XDocument.Load (levelDesignFile).ToString ());

			} else { // reading XML from offline
							// The bundled text assets are turned into strings and parsed, and the
							// same two assets are read whatever the mode.
							parent = XDocument.Parse (Resources.Load ("DataFiles/LevelXML/Level").ToString ());
							parentLevelDesign = XDocument.Parse (Resources.Load ("DataFiles/LevelXML/Level-design").ToString ());
			}
		}


		// The design row is matched through an integer cast of its id attribute, so ids seen
		// before the match must read as integers. First throws when no row matches.
		XElement leveldesign_descendants = (from levelIndex in parentLevelDesign.Descendants ("Level")
                                   where (int)levelIndex.Attribute ("id") == Constants.CURRENT_LEVEL
                                               select levelIndex).First ();

		// The settings row is compared as text, which lets non-numeric ids such as 11-1 sit in
		// that document.
		XElement level_descendants = (from levelIndex in parent.Descendants ("Level")
		                               where levelIndex.Attribute ("id").Value == Constants.CURRENT_LEVEL.ToString ()
		                               select levelIndex).First ();
		
		//for getting detail from level-design xml
		for(int i=1;i<=int.Parse(leveldesign_descendants.LastAttribute.Name.LocalName.Split(new char[]{'_'})[1]);i++)
		{
			// The loop bound comes from the row's last attribute name. With a last attribute
			// board_7, Split('_')[1] gives 7 and boards 1 to 7 are tried. Missing numbers are
			// skipped, and every entry carries the row's totalBoard.
			if (leveldesign_descendants.Attribute ("board_" + i) != null)
				leveldesignList.Add (new leveldesign_details (int.Parse(leveldesign_descendants.Attribute ("totalBoard").Value), leveldesign_descendants.Attribute ("board_" + i).Value));
		}
		
		//In Game power
		try
		{
			// Powers load only when the level has an InGamePowers element. Once GiftUnlock is
			// non-zero, the InGamePowersInapp element is read instead. A missing one makes First
			// throw, and the surrounding catch absorbs that.
			XElement igamePower=level_descendants.Element ("InGamePowers");
		if (igamePower != null) {

				XElement inGamePowerElements;

				if(PlayerPrefs.GetInt("GiftUnlock",0) == 0){
					inGamePowerElements = (from inGamePower in level_descendants.Descendants ("InGamePowers") select inGamePower).First ();
				}else{
					inGamePowerElements = (from inGamePower in level_descendants.Descendants ("InGamePowersInapp") select inGamePower).First ();
				}
				int type, progress, id;
				// Each child gives a type attribute, its text as the id, and a progress attribute.
				// For example, a child with type 2, progress 30 and text 5 becomes GamePowers(2,
				// 30, 5).
				foreach (var powerElement in inGamePowerElements.Elements()) {
					// Only child elements are read, so a comment among the powers is skipped.
					type = int.Parse (powerElement.Attribute ("type").Value);
					id = int.Parse (powerElement.Value);
					progress=int.Parse (powerElement.Attribute ("progress").Value);
					inGamePowerList.Add (new GamePowers (type, progress, id));
				}
			}
		}catch{}
		
		//for getting design detail which is not present in level-design
		LevelList.Add (new level_init_details (
			int.Parse (level_descendants.Attribute ("time").Value),
			int.Parse (level_descendants.Attribute ("keys").Value),
			int.Parse (level_descendants.Attribute ("skull").Value),
			int.Parse (level_descendants.Attribute ("skullMove").Value),
			int.Parse (level_descendants.Attribute ("refillBubble").Value),
			int.Parse (level_descendants.Attribute ("barFillValue").Value),
			int.Parse (level_descendants.Attribute ("timeaddbubble").Value),
			int.Parse (level_descendants.Attribute ("timeontap").Value),
			int.Parse (level_descendants.Attribute ("doublebubble").Value),
			int.Parse (level_descendants.Attribute ("joker").Value),
			int.Parse (level_descendants.Attribute ("infectionTime").Value),
			int.Parse (level_descendants.Attribute ("infectionBubble").Value),
			int.Parse (level_descendants.Attribute ("freezeBubble").Value),
			int.Parse (level_descendants.Attribute ("clownBubble").Value),
			int.Parse (level_descendants.Attribute ("totalBoard").Value),
			int.Parse (level_descendants.Attribute ("statBoard").Value),
			int.Parse (level_descendants.Attribute ("blastBubble").Value),
			int.Parse (level_descendants.Attribute ("coinBubble").Value),
			int.Parse (level_descendants.Attribute ("coinValue").Value)
			));
		
	}

	/// <summary>
	/// This one is used for getting XML for help screen. (Parsing last level design whine user first time played 11-1 level design )
	/// </summary>
	public static void getValuesFromXMLForHelp(){
		// The settings and board lists are rebuilt here, and the in-game power list is emptied, as
		// "11-1" offers no powers.
		LevelList =null;
		leveldesignList=null;
		inGamePowerList=null;
		LevelList = new List<level_init_details> ();
		leveldesignList=new List<leveldesign_details>();
		inGamePowerList=new List<GamePowers>();
		XDocument parent=null;
		XDocument parentLevelDesign=null;
		string levelFile=string.Empty;
		string levelDesignFile=string.Empty;
		// Only classic and multiplayer set a suffix here, so fun mode keeps the empty one.
		string fileExtra=string.Empty;
		
		if(Constants.GAMEMODETYPE==GameMode.CLASSIC){
			fileExtra=string.Empty;
		}else if(Constants.GAMEMODETYPE==GameMode.MULTIPLAYER){
			fileExtra="-multi";
		}
		
		if (Constants.game_test_mode_enabled) {
			
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
				levelFile="D:/Unity Games Level/BubbleCrusher/Working/Level"+fileExtra+".xml";
				levelDesignFile="D:/Unity Games Level/BubbleCrusher/Working/Level-design"+fileExtra+".xml";
			}else if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer){
				levelFile="/Users/"+System.Environment.UserName+"/Library/Caches/BubbleCrusher/Working/Level"+fileExtra+".xml";
				levelDesignFile="/Users/"+System.Environment.UserName+"/Library/Caches/BubbleCrusher/Working/Level-design"+fileExtra+".xml";
			}
		} else {
			levelFile="http://192.168.0.252/and-apk/Unity/devuser/BUBBLE-CRUSHER-LEVEL_FILES/Level"+fileExtra+".xml";
			levelDesignFile="http://192.168.0.252/and-apk/Unity/devuser/BUBBLE-CRUSHER-LEVEL_FILES/Level-design"+fileExtra+".xml";
		}
		
		if (parent == null) {
			Constants.LoadFromServer=false;
			if(Constants.LoadFromServer) { // reading XML from online server
				parent = XDocument.Parse (XDocument.Load (levelFile).ToString ());
				parentLevelDesign = XDocument.Parse (XDocument.Load (levelDesignFile).ToString ());
				
			} else { // reading XML from offline
				// Reads the same bundled documents as getValuesFromXML.
				parent = XDocument.Parse (Resources.Load ("DataFiles/LevelXML/Level").ToString ());
				parentLevelDesign = XDocument.Parse (Resources.Load ("DataFiles/LevelXML/Level-design").ToString ());
			}
		}
		string SpecialLevelId = string.Empty;
		
		// Only level 12 has a help variant, and any other level falls through to the normal loader
		// below.
		if (Constants.CURRENT_LEVEL == 12) {
			SpecialLevelId = "11-1";
		}
		
		if (SpecialLevelId != string.Empty) {
			// The boards come from level 12's design row while the settings come from the 11-1
			// row, so the help run uses level 12's layout with 11-1's settings.
			XElement leveldesign_descendants = (from levelIndex in parentLevelDesign.Descendants ("Level")
			                                    where (int)levelIndex.Attribute ("id") == Constants.CURRENT_LEVEL
			                                    select levelIndex).First ();
			
			XElement level_descendants = (from levelIndex in parent.Descendants ("Level")
			                              where levelIndex.Attribute ("id").Value == "11-1"
			                              select levelIndex).First ();
			
			//for getting detail from level-design xml
			for(int i=1;i<=int.Parse(leveldesign_descendants.LastAttribute.Name.LocalName.Split(new char[]{'_'})[1]);i++)
			{
				// Uses the same board_N scan as getValuesFromXML, with the bound taken from the
				// last attribute's number.
				if (leveldesign_descendants.Attribute ("board_" + i) != null)
					leveldesignList.Add (new leveldesign_details (int.Parse(leveldesign_descendants.Attribute ("totalBoard").Value), leveldesign_descendants.Attribute ("board_" + i).Value));
			}
			
			//for getting design detail which is not present in level-design
			LevelList.Add (new level_init_details (
				int.Parse (level_descendants.Attribute ("time").Value),
				int.Parse (level_descendants.Attribute ("keys").Value),
				int.Parse (level_descendants.Attribute ("skull").Value),
				int.Parse (level_descendants.Attribute ("skullMove").Value),
				int.Parse (level_descendants.Attribute ("refillBubble").Value),
				int.Parse (level_descendants.Attribute ("barFillValue").Value),
				int.Parse (level_descendants.Attribute ("timeaddbubble").Value),
				int.Parse (level_descendants.Attribute ("timeontap").Value),
				int.Parse (level_descendants.Attribute ("doublebubble").Value),
				int.Parse (level_descendants.Attribute ("joker").Value),
				int.Parse (level_descendants.Attribute ("infectionTime").Value),
				int.Parse (level_descendants.Attribute ("infectionBubble").Value),
				int.Parse (level_descendants.Attribute ("freezeBubble").Value),
				int.Parse (level_descendants.Attribute ("clownBubble").Value),
				int.Parse (level_descendants.Attribute ("totalBoard").Value),
				int.Parse (level_descendants.Attribute ("statBoard").Value),
				int.Parse (level_descendants.Attribute ("blastBubble").Value),
				int.Parse (level_descendants.Attribute ("coinBubble").Value),
				int.Parse (level_descendants.Attribute ("coinValue").Value)
				));
		}else{
			// This fallback covers any other level, and that loader rebuilds all three lists
			// again, including the power list.
			getValuesFromXML();
		}
	}
}
