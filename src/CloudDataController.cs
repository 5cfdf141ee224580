/*
 * Keeps two XML save files, GameData.xml and LevelManager.xml, in the persistent data path,
 * creates them from bundled resources when they are missing, and syncs them with Play Games saved
 * state. Key 0 carries game data and key 1 carries level data. Awake starts the load only after
 * the policy is agreed; the load coroutine fills the static documents and then requests cloud data
 * when signed in. The cloud text returns through the two Compare coroutines: each writes it to a
 * temp file, compares the last completed level, and then either replaces the local file or uploads
 * the local one. The GameData compare sets lastCompletedBefore_sync, which the Level compare reads
 * as its local value, so the GameData compare must run first.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Linq;
using System.Xml.Linq;
using System.Collections;

public class CloudDataController : MonoBehaviour 
{
    /// <summary>
    /// Assigned in Awake; all other state here is static and shared.
    /// </summary>
    public static CloudDataController sInstance;
    public static string XMLData_Level = string.Empty;
    public static string XMLData_Goal = string.Empty;
    public static string XMLData_GameData = string.Empty;
    public static XmlDocument xml_Level;
    public static XmlDocument xml_Goal;
    public static XmlDocument xml_GameData;
    /// <summary>
    /// Points into xml_GameData, so it is selected again after every reload, because a node from an
    /// earlier load belongs to the old document.
    /// </summary>
    public static XmlNode MaxLevelNode;    
    public static int MaxCompletedLevelID;
    public static XmlNode RootNode_Level;
    public static XmlNode RootNode_GameData;
    /// <summary>
    /// Snapshot of LAST_UNLOCKED_LEVEL taken before any cloud merge changes it.
    /// </summary>
    public static int lastCompletedBefore_sync = 0;

	CloudDataController getInstance()
	{
		if(sInstance==null)
		{
			// Only finds the component when it sits on the main camera; otherwise this returns
			// null.
			sInstance=Camera.main.GetComponent<CloudDataController>();			
		}
		return sInstance;
	}
    void Awake()
    {
		sInstance = getInstance();		
        // Until AgreePolicy is 1 nothing is loaded, and the static documents stay null until
        // callCheckAndCreateCloudStateFile is called.
        if (PlayerPrefs.GetInt("AgreePolicy", 0) == 1)
        {
            callCheckAndCreateCloudStateFile();
        }
    }

    public void callCheckAndCreateCloudStateFile()
    {
        StartCoroutine(CheckAndCreateCloudStateFile());
    }

    /// <summary>
    /// Both files follow one pattern: load the saved copy, or write the bundled template to disk
    /// and reload it so the document matches the file.
    /// </summary>
    IEnumerator CheckAndCreateCloudStateFile()
    {
        yield return new WaitForSeconds(1f);
        if (File.Exists(Application.persistentDataPath + "/GameData.xml"))
        {
                xml_GameData = new XmlDocument();
                xml_GameData.Load(Application.persistentDataPath + "/GameData.xml");
                RootNode_GameData = xml_GameData.SelectSingleNode("Resources");
                // A saved file that lacks the purchaseStatus or multiplayer_won node gets it added
                // and saved here.
                AddAttribute(xml_GameData, Application.persistentDataPath + "/GameData.xml", "purchaseStatus");
        }
        else
        {
                xml_GameData = new XmlDocument();
                XmlDocument xmlLocal = new XmlDocument();
                xmlLocal.LoadXml(Resources.Load("DataFiles/GameDataXML/GameData").ToString());
                xmlLocal.Save(Application.persistentDataPath + "/GameData.xml");
                // Pauses 0.2 s between writing the template and reading it back.
                yield return new WaitForSeconds(0.2f);
                xml_GameData.Load(Application.persistentDataPath + "/GameData.xml");
                RootNode_GameData = xml_GameData.SelectSingleNode("Resources");
            }

        // This is null when the file has no lastcompleted element; the compare methods check for
        // that.
        MaxLevelNode = xml_GameData.SelectSingleNode("Resources/lastcompleted");

        if (File.Exists(Application.persistentDataPath + "/LevelManager.xml"))
        {
                xml_Level = new XmlDocument();
                xml_Level.Load(Application.persistentDataPath + "/LevelManager.xml");
                RootNode_Level = xml_Level.SelectSingleNode("Resources");
        }
        else
        {
                xml_Level = new XmlDocument();
                XmlDocument xmlLocal = new XmlDocument();
                xmlLocal.LoadXml(Resources.Load("DataFiles/GameDataXML/LevelManager").ToString());
                xmlLocal.Save(Application.persistentDataPath + "/LevelManager.xml");
                yield return new WaitForSeconds(0.2f);
                xml_Level.Load(Application.persistentDataPath + "/LevelManager.xml");
                RootNode_Level = xml_Level.SelectSingleNode("Resources");
        }
        
        // Only the google and samsung marketplaces request cloud state, and only when online and
        // signed in.
        if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
        {
            if (PopupManager.sInstance.isInternetAvailable() && PlayGameServices.isSignedIn())
            {
                GooglePlayGameServices.sinstance.LeaderboardScreen = "applaunch";
                GooglePlayGameServices.sinstance.RequestManager("applaunch");
            }
        }
    }

    /// <summary>
    /// Uploads the in-memory document, not the file: key 0 sends game data, key 1 sends level data.
    /// Any other key, any other marketplace, or new_User true sends nothing.
    /// </summary>
    public static void Update_xml(bool new_User,int key)
    {
        if(!new_User)
        {
            if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
            {
                if (PlayGameServices.isSignedIn())
                {
                    if (key == 0 && CloudDataController.xml_GameData != null)
                    {
                        XMLData_GameData = xml_GameData.InnerXml;
                        PlayGameServices.setStateData(XMLData_GameData, key);
                        Debug.Log("Service-0" + XMLData_GameData);
                    }
                    else if (key == 1 && xml_Level != null)
                    {
                        XMLData_Level = xml_Level.InnerXml;
                        PlayGameServices.setStateData(XMLData_Level, key);
                        Debug.Log("Service-1" + XMLData_Level);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Reloads both files from disk first, so what is uploaded is what was last saved; there is no
	/// sign-in or marketplace check. A key other than 0 or 1 sends both documents under that same
	/// key.
	/// </summary>
	public static void updateDataToCloud(int key=0)
	{        
		xml_GameData = new XmlDocument();
		xml_GameData.Load(Application.persistentDataPath+"/GameData.xml");		
		
		xml_Level = new XmlDocument();
		xml_Level.Load(Application.persistentDataPath+"/LevelManager.xml");
		if(key == 0)
		{
			XMLData_GameData = xml_GameData.InnerXml;
			PlayGameServices.setStateData(XMLData_GameData, key);
			Debug.LogError("Saveadata-0"+XMLData_GameData);	
		}
		else if(key == 1)
		{
			XMLData_Level = xml_Level.InnerXml;
			PlayGameServices.setStateData(XMLData_Level, key);		
			Debug.LogError("Saveadata-1"+XMLData_Level);	
		}
		else
		{
			XMLData_GameData = xml_GameData.InnerXml;
			PlayGameServices.setStateData(XMLData_GameData, key);

			XMLData_Level = xml_Level.InnerXml;
			PlayGameServices.setStateData(XMLData_Level, key);
            Debug.LogError("Saveadata-else" + XMLData_Level);	
		}
    }

    /// <summary>
    /// For each of the two names not found under Resources, appends an element with id "1" and a
    /// value, then saves the file after each addition. Returns 1 if any node was added, 0 if both
    /// already existed.
    /// </summary>
    private static int AddAttribute(XmlDocument xmlCloudFile, string path, string node_name = "")
    {
        string[] Name = new string[] {"purchaseStatus","multiplayer_won"};
        int nodeAdded = 0;
        for (int i = 0; i< Name.Length; i++)
        {
            if (xmlCloudFile.SelectSingleNode("Resources/" + Name[i]) == null)
            {
                nodeAdded = 1;
                XmlNode node = xmlCloudFile.CreateElement(Name[i]);

                XmlAttribute attr_id = xmlCloudFile.CreateAttribute("id");
                attr_id.Value = "1";

                XmlAttribute attr_value = xmlCloudFile.CreateAttribute("value");
                if (Name[i] == "purchaseStatus")
                {
                    // AnyInAppDone maps to "0" when it is 0, and to "1" for any other value.
                    if (PlayerPrefs.GetInt("AnyInAppDone", 0) == 0)
                    {
                        attr_value.Value = "0";
                    }
                    else
                    {
                        attr_value.Value = "1";
                    }
                }
                if (Name[i] == "multiplayer_won")
                {
                    attr_value.Value = PlayerPrefs.GetInt("multiplayer_won", 0).ToString();
                }

                node.Attributes.Append(attr_id);
                node.Attributes.Append(attr_value);
                xmlCloudFile.SelectSingleNode("Resources").AppendChild(node);
                xmlCloudFile.Save(path);
            }
        }
        return nodeAdded;
    }

    #region UpdateDataWithCloud

    public static IEnumerator CompareLocalStatusWithCloud_GameData(string cloud_data)
    {
        
        // The cloud text goes through a temp file. A null XmlResolver loads it without resolving
        // external resources such as DTDs.
        File.WriteAllText(Application.persistentDataPath + "/GameData_Temp.xml", cloud_data);
        XmlDocument xmlCloudFile = new XmlDocument();
        xmlCloudFile.XmlResolver = null;
        xmlCloudFile.Load(Application.persistentDataPath + "/GameData_Temp.xml");

        XmlNode CloudMaxLevelNode = xmlCloudFile.SelectSingleNode("Resources/lastcompleted");
        // The local side is the saved file, as the game saves its progress there after launch.
        xml_GameData.Load(Application.persistentDataPath + "/GameData.xml");
        RootNode_GameData = xml_GameData.SelectSingleNode("Resources");
        MaxLevelNode = xml_GameData.SelectSingleNode("Resources/lastcompleted");
        int CloudLastCompletedLevel = 0;
        int LocalLastCompletedLevel = 0;
        lastCompletedBefore_sync = Constants.LAST_UNLOCKED_LEVEL;
        // When either lastcompleted node or the cloud levelid is missing, both levels stay 0, so
        // neither branch runs and only the temp file is removed. The local levelid is parsed
        // without a null check.
        if (CloudMaxLevelNode != null && MaxLevelNode != null)
        {
            if (CloudMaxLevelNode.Attributes.GetNamedItem("levelid") != null)
            {
                CloudLastCompletedLevel = int.Parse(CloudMaxLevelNode.Attributes.GetNamedItem("levelid").Value);
                LocalLastCompletedLevel = int.Parse(MaxLevelNode.Attributes.GetNamedItem("levelid").Value);
            }
        }
        // Completes the cloud copy before any merge; a result of 1 later triggers a re-upload so
        // the cloud also gets the added nodes.
        int nodeAdded = AddAttribute(xmlCloudFile, Application.persistentDataPath + "/GameData_Temp.xml", "purchaseStatus");
        Debug.LogError("**************************Rowan GameData Cloud VAR CloudLastCompletedLevel = " + CloudLastCompletedLevel);
        Debug.LogError("****************************Rowan GameData Local VAR LocalLastCompletedLevel = " + LocalLastCompletedLevel);
        // Example: cloud at 25 and local at 18 means the cloud file wins. Coins come from the
        // cloud, while power counts are copied from local into the cloud nodes by index, so local
        // powers survive.
        if (CloudLastCompletedLevel > LocalLastCompletedLevel)
        {
            Constants.COINS = int.Parse(xmlCloudFile.SelectSingleNode("Resources/coins").Attributes.GetNamedItem("value").Value);
            XmlNodeList cloudPowerNode = xmlCloudFile.SelectNodes("Resources/powerCount");
            XmlNodeList localPowerNode = RootNode_GameData.SelectNodes("powerCount");
            for (int i = 0; i < cloudPowerNode.Count; i++)
            {
                // Pairing is by position, so local must have at least as many powerCount nodes as
                // the cloud copy.
                cloudPowerNode[i].Attributes.GetNamedItem("count").Value = localPowerNode[i].Attributes.GetNamedItem("count").Value;
            }
            File.Delete(Application.persistentDataPath + "/GameData.xml");
            xmlCloudFile.Save(Application.persistentDataPath + "/GameData.xml");
            yield return new WaitForSeconds(.5f);
            File.Delete(Application.persistentDataPath + "/GameData_Temp.xml");
            yield return new WaitForSeconds(.2f);
            xml_GameData.Load(Application.persistentDataPath + "/GameData.xml");
            RootNode_GameData = xml_GameData.SelectSingleNode("Resources");
            MaxLevelNode = xml_GameData.SelectSingleNode("Resources/lastcompleted");
            // Sets the unlocked level from the merged file.
            Constants.LAST_UNLOCKED_LEVEL = int.Parse(MaxLevelNode.Attributes.GetNamedItem("levelid").Value);
            // The purchase flag only moves from 0 to the cloud value and is never cleared here;
            // SpotAd is removed when a purchase comes back.
            if (PlayerPrefs.GetInt("AnyInAppDone", 0) == 0)
            {
                PlayerPrefs.SetInt("AnyInAppDone", int.Parse(xmlCloudFile.SelectSingleNode("Resources/purchaseStatus").Attributes.GetNamedItem("value").Value));
                if (PlayerPrefs.GetInt("AnyInAppDone", 0) == 1 && GameObject.Find("SpotAd"))
                {
                    Destroy(GameObject.Find("SpotAd"));
                }
            }

            int multiplayer_matches_won = int.Parse(xmlCloudFile.SelectSingleNode("Resources/multiplayer_won").Attributes.GetNamedItem("value").Value);
            // Keeps the larger of the local and cloud win counts.
            if( PlayerPrefs.GetInt("multiplayer_won") < multiplayer_matches_won)
            {
                PlayerPrefs.SetInt("multiplayer_won", multiplayer_matches_won);
            }

            if (nodeAdded == 1)
            {
                if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
                {
                    if (PlayGameServices.isSignedIn() && CloudDataController.xml_GameData != null)
                    {
                        XMLData_GameData = CloudDataController.xml_GameData.InnerXml;
                        PlayGameServices.setStateData(XMLData_GameData, 0);
                    }
                }
            }
        }
        else if (CloudLastCompletedLevel < LocalLastCompletedLevel)
        {
            // Local is ahead: the local file is completed and the local document is uploaded under
            // key 0. When the levels are equal nothing is merged or uploaded.
            AddAttribute(xml_GameData, Application.persistentDataPath + "/GameData.xml", "purchaseStatus");
            yield return new WaitForSeconds(.2f);
            if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
            {
                if (PlayGameServices.isSignedIn() && CloudDataController.xml_GameData != null)
                {
                    XMLData_GameData = CloudDataController.xml_GameData.InnerXml;
                    PlayGameServices.setStateData(XMLData_GameData, 0);
                }
            }
        }
        // The temp file is removed on every path, including the equal case.
        if (File.Exists(Application.persistentDataPath + "/GameData_Temp.xml"))
        {
            File.Delete(Application.persistentDataPath + "/GameData_Temp.xml");
        }
    }

    //On cloud data load whether it is first launch or not, game will compare cloud data with local data and update the local data if cloud data has more status.
    public static IEnumerator CompareLocalStatusWithCloud_Level(string cloud_data)
    {
        Debug.LogError("*** Rowan At the start of the CompareLocalStatusWithCloud_Level  " + cloud_data);
        File.WriteAllText(Application.persistentDataPath + "/LevelManager_Temp.xml", cloud_data);
        XmlDocument xmlCloudFile = new XmlDocument();
        xmlCloudFile.XmlResolver = null;
        xmlCloudFile.Load(Application.persistentDataPath + "/LevelManager_Temp.xml");//Loads the LevelManager file form the cloud
        xml_Level.Load(Application.persistentDataPath + "/LevelManager.xml");
        yield return new WaitForSeconds(.5f);
        int CloudLastCompletedLevel = 0;
        // The local value is the snapshot from the GameData compare, not a count read from
        // LevelManager.xml.
        int LocalLastCompletedLevel = lastCompletedBefore_sync;

        // Example: statuses 1,1,0,0 give a cloud level of 3. If no level has status 0, the value
        // stays 0 and the cloud can never win.
        XmlNodeList cloudLevelNode = xmlCloudFile.SelectNodes("Resources/level");
        for (int i = 0; i < cloudLevelNode.Count; i++)
        {
            if (int.Parse(cloudLevelNode[i].Attributes.GetNamedItem("status").Value) == 0)
            {
                CloudLastCompletedLevel = (i + 1);// Gets the last completed level.
                break;
            }
        }

        bool XmlUpdated = false;
        // Reads the temp file as an XDocument so the level elements can be counted and extended.
        XDocument TempFile = XDocument.Parse(XDocument.Load(Application.persistentDataPath + "/LevelManager_Temp.xml").ToString());
        int CloudCount = TempFile.Descendants("level").Select(levelIndex => levelIndex).Count();//Gets the xmlCount

        // A cloud file with fewer than 100 levels is extended by GameDataManager and reloaded.
        // XmlUpdated only triggers a re-upload in the cloud-ahead branch.
        if (CloudCount < 100)
        {
            TempFile = GameDataManager.sInstance.AddLevelDataToDocument(TempFile);
            TempFile.Save(Application.persistentDataPath + "/LevelManager_Temp.xml");
            TempFile = null;
            yield return new WaitForSeconds(0.1f);            //Till it saves the temp file.
            xmlCloudFile.Load(Application.persistentDataPath + "/LevelManager_Temp.xml");
            XmlUpdated = true;
        }

        // Cloud is ahead: the cloud document replaces LevelManager.xml and is reloaded, and the
        // unlocked level is capped at LAST_LEVEL.
        if (CloudLastCompletedLevel > LocalLastCompletedLevel)
        {
            File.Delete(Application.persistentDataPath + "/LevelManager.xml");
            xmlCloudFile.Save(Application.persistentDataPath + "/LevelManager.xml");
            yield return new WaitForSeconds(.2f);
            File.Delete(Application.persistentDataPath + "/LevelManager_Temp.xml");
            yield return new WaitForSeconds(.2f);
            xml_Level.Load(Application.persistentDataPath + "/LevelManager.xml");
            RootNode_Level = xml_Level.SelectSingleNode("Resources");
            Constants.LAST_UNLOCKED_LEVEL = CloudLastCompletedLevel;
            if (Constants.LAST_UNLOCKED_LEVEL > Constants.LAST_LEVEL)
                Constants.LAST_UNLOCKED_LEVEL = Constants.LAST_LEVEL;

            // No unlock handling runs for the samsungtest or amazon marketplaces.
            if (Constants.MarketPlace != "samsungtest" && Constants.MarketPlace != "amazon")
            {
                // Level 10 or above unlocks multiplayer and fun mode, while 7 to 9 unlocks only
                // fun mode. In PlayerPrefs, 0 means locked, 1 means unlocked but not yet
                // announced, and 2 means announced.
                if (Constants.LAST_UNLOCKED_LEVEL >= 10)
                {
                    if (PlayerPrefs.GetInt("multiplayerUnlocked", 0) == 0)
                    {
                        PlayerPrefs.SetInt("multiplayerUnlocked", 1);
                    }
                    if (PlayerPrefs.GetInt("funModeUnlocked", 0) == 0)
                    {
                        PlayerPrefs.SetInt("funModeUnlocked", 1);
                    }
                }
                else if (Constants.LAST_UNLOCKED_LEVEL >= 7)
                {
                    if (PlayerPrefs.GetInt("funModeUnlocked", 0) == 0)
                    {
                        PlayerPrefs.SetInt("funModeUnlocked", 1);
                    }
                }

                if (PlayerPrefs.GetInt("multiplayerUnlocked") == 1 && PlayerPrefs.GetInt("funModeUnlocked") == 1)
                {
                    PopupManager.sInstance.Show_tiny_Message("multiplayer_unlocked");
                    PlayerPrefs.SetInt("multiplayerUnlocked", 2);
                    if (LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
                    {
                        // In either locale, 4.1 s passes between the multiplayer message and the
                        // fun-mode message.
                        yield return new WaitForSeconds(4.1f);
                        PopupManager.sInstance.Show_tiny_Message("funMode_unlocked");
                    }
                    else
                    {
                        yield return new WaitForSeconds(4.1f);
                        PopupManager.sInstance.Show_tiny_Message("funMode_unlocked");
                    }
                    PlayerPrefs.SetInt("funModeUnlocked", 2);
                }
                else if (PlayerPrefs.GetInt("multiplayerUnlocked") == 1)
                {
                    PopupManager.sInstance.Show_tiny_Message("multiplayer_unlocked");
                    PlayerPrefs.SetInt("multiplayerUnlocked", 2);//2 is unlocked and shown
                }
                else if (PlayerPrefs.GetInt("funModeUnlocked") == 1)
                {
                    if (LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
                        PopupManager.sInstance.Show_tiny_Message("funMode_unlocked");
                    else
                        PopupManager.sInstance.Show_tiny_Message("funMode_unlocked");
                    PlayerPrefs.SetInt("funModeUnlocked", 2);//2 is unlocked and shown
                }

                if (GameObject.Find("p_mainscreen"))
                {
                    // Refreshes the main screen's buttons if that screen exists.
                    GameObject.Find("p_mainscreen").GetComponent<s_mainscreen>().manage_buttons(0);

                }
            }
            if (XmlUpdated)
            {
                // Uploads the extended level document so the cloud also holds the full level list.
                yield return new WaitForSeconds(.2f);
                if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
                {
                    if (PlayGameServices.isSignedIn() && CloudDataController.xml_Level != null)
                    {
                        XMLData_Level = CloudDataController.xml_Level.InnerXml;
                        PlayGameServices.setStateData(XMLData_Level, 1);
                    }
                }
            }
        }
        else if (CloudLastCompletedLevel < LocalLastCompletedLevel)
        {
            // Local is ahead: the current level document is uploaded under key 1.
            yield return new WaitForSeconds(.2f);
            if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
            {
                if (PlayGameServices.isSignedIn() && CloudDataController.xml_Level != null)
                {
                    XMLData_Level = CloudDataController.xml_Level.InnerXml;
                    PlayGameServices.setStateData(XMLData_Level, 1);
                    Debug.LogError("XmlDta.." + XMLData_Level);
                }
            }
        }
        if (File.Exists(Application.persistentDataPath + "/LevelManager_Temp.xml"))
        {
            File.Delete(Application.persistentDataPath + "/LevelManager_Temp.xml");
        }
        // The level data is parsed again after every compare, whichever branch ran.
        GameDataManager.sInstance.parseXML();
    }

    /// <summary>
    /// Waits 1 s, then uploads the given string under the key, only on google or samsung and only
    /// when signed in.
    /// </summary>
    public static IEnumerator UpdateLevelData(string data,int key)
    {
        yield return new WaitForSeconds(1f);
        if (Constants.MarketPlace == "google" || Constants.MarketPlace == "samsung")
        {
            if (PlayGameServices.isSignedIn())
            {
                Debug.LogError("Data==" + data);
                PlayGameServices.setStateData(data, key);
            }
        }
    }

    #endregion
}
