using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores All the constants
/// </summary>
public class Constants
{
	public static int CURRENTVERSIONCODE = 16;
	public const string CBLOCATION_NAME = "BubbleCrusher2_Main";
	public static int coinMultiplier = 1;
	public static int ENERGY_REFILL_TIMER_MINS = 10;
	public static int energy = 7;
	public static int FULL_ENERGY = 7;

	/// <summary>
	/// used for getting correct URLS and keys of controls like inapp , amazon ad etc
	/// Default should be google , as in case the Market place name doesnt find any match, it will become google by default
	/// </summary>
	public static string MarketPlace = "google";
	/// <summary>
	/// Returns the link of the app store , needed for Rate us and more apps
	/// </summary>
	public static string RATE_US_URL = string.Empty;
	public static string MORE_APPS_URL = string.Empty;
	public static string Banner_URL = string.Empty;

	/// <summary>
	/// Crossfire promotion IOS URL
	/// </summary>
	public static string URL_BalloonParadise = "com.lannolin.match3_balloon_puzzle_game";
	public static string URL_IceCreamParadise = "com.lannolin.ice.cream.paradise.match3";
	public static string URL_GummyParadise = "com.lannolin.gummy.paradise.drag.match";
	public static string URL_FCB = "com.lannolin.tap.blast.match3.puzzle"; 
	
	public static string GOOGLEINAPP_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	public static string GOOGLE_PLUS_1 = "https://play.google.com/store/apps/details?id=com.lannolin.bubblecrusher2";

	public static string SAMSUNGINAPP_GROUPID="YOUR_SAMSUNG_ITEM_GROUP_ID";

	/// <summary>
	/// Amazon ad key
	/// </summary>
	public static string AMAZON_AD_KEY = "YOUR_AMAZON_AD_KEY";

	/// <summary>
	/// chart boost keys
	/// </summary>
	public static string CB_ANDROID_APPID = "YOUR_CHARTBOOST_ANDROID_APP_ID";
	public static string CB_ANDROID_APPSIGNETURE = "YOUR_CHARTBOOST_ANDROID_APP_SIGNATURE";
	public static string CB_iOS_APPID = "YOUR_CHARTBOOST_IOS_APP_ID";
	public static string CB_iOS_APPSIGNETURE = "YOUR_CHARTBOOST_IOS_APP_SIGNATURE";

	/// <summary>
	/// Vundle keys and the app id
	/// </summary>
	public static string VUNGLE_ANDROID_APPID = "YOUR_VUNGLE_ANDROID_APP_ID";
	public static string VUNGLE_iOS_APPID = "YOUR_VUNGLE_IOS_APP_ID";

	public static string GPGS_CLIENTID = string.Empty;

	#region Twitter Details 
	/// <summary>
	/// Twitter Details
	/// </summary>
	public static string TWITTER_CONSUMERKEY = "YOUR_TWITTER_CONSUMER_KEY";
	public static string TWITTER_CONSUMERSECRET = "YOUR_TWITTER_CONSUMER_SECRET";
	public static string TW_StoreLink = string.Empty;
	#endregion
	#region Facebook Details
	/// <summary>
	/// Facebook Details
	/// </summary>
	public static string FB_APPID = "YOUR_FACEBOOK_APP_ID";
	public static string FB_SECRETKEY = "YOUR_FACEBOOK_APP_SECRET";
	public static string FB_StoreLink = "http://www.gamestudio.example/bubble-crusher-2.html"; // Used for Desktop testing
	public static bool EnableFacebook = false;
	public static bool EnableFacebookFriendList= false;
	#endregion

	public static int EnableFacebookOsVersion = 14;

	public static int SOUND_STATUS = 1;
	public static int MUSIC_STATUS = 1;

	public static int COINS = 0;
    
	public static  int MULTIPLAYER_COINS = 50;
	/// <summary>
	/// 0 - Classic 
	/// 1- Multiplayer
	/// </summary>
	public static int GAMEMODETYPE = (int)GameModeType.CLASSIC;
    public static int GamePlay_theme = 0;
	public static bool game_test_mode_enabled = false;
    
    public static int CURRENT_LEVEL=1;
	public static int CLASSIC_CURRENTSCORE=0;
	public static int CLASSIC_BUBBLES=0;
	public static int CLASSIC_BADBUBBLES=0;
    public static bool LoadFromServer = false;

	/// <summary>
	/// This has to match the level count hosted on the cloud, as the note on this line says.
	/// </summary>
	public static int LAST_LEVEL = 60; // make sure the version of user is same as hosted on the cloud fromt he constant.
	
	public static int LAST_UNLOCKED_LEVEL = 1;
	public static int INAPP_MODE = 0;

	public static bool isGamePlayMode=false;
	public static bool isGamePaused=false;

	/// <summary>
	/// These lists start empty on every launch, so their contents last only for the current run.
	/// </summary>
	public static List<int> sRateUsShown=new List<int>();
	public static List<int> sFullAdShown=new List<int>();

	/// <summary>
	/// When status is false, progress is added to the achievement, but only while signed in; other
	/// stores do nothing.
	/// </summary>
	public static void setMyAchivement(string goalId,int progress,bool status,int totalCount,int limitCount,bool gameplay_goals = false)
	{
		if(false == status)
		{
			//if this achievement is in Progress, only google and samsung play are suppoorted
			if(MarketPlace == "google" || MarketPlace == "samsung"){
				if(PlayGameServices.isSignedIn()){
					PlayGameServices.incrementAchievement(goalId.Trim(),progress);
				}
			}else if(MarketPlace == "ios"){

			}else if(MarketPlace == "amazon"){

			}
		}
		else
		{
			//if this achievement is unlocked
			if(MarketPlace == "google" || MarketPlace == "samsung")
			{

				// limitCount > 1 condition added to know whether the achievement is type incremental or not , if no limit count provided 
				//achievement will be unlocked.
				if(limitCount > 1 && goalId != "CgkIk9KUzuMEEAIQDw" && goalId != "CgkIk9KUzuMEEAIQEQ" && goalId != "CgkIk9KUzuMEEAIQFQ" && goalId != "CgkIk9KUzuMEEAIQCQ")
				{
					PlayGameServices.incrementAchievement(goalId, limitCount);
					if (!gameplay_goals) {
					}
				}
				else
				{
					PlayGameServices.unlockAchievement(goalId,true);
					if (!gameplay_goals) {
					}
				}
			}
			else if(MarketPlace == "ios")
			{

			}
			else if(MarketPlace == "amazon")
			{

		    }
		}

	}

	/// <summary>
	/// Unlike setMyAchivement, this path does not check the sign-in state before calling the Play
	/// Game Services API.
	/// </summary>
	public static void setMyAchivement_withoutNotification(string goalId,int progress,bool status)
	{
		if(false == status)
		{
			//if this achievement is in Progress, only google and samsung play are suppoorted
			if(MarketPlace == "google" || MarketPlace == "samsung"){
				PlayGameServices.incrementAchievement(goalId,progress);
			}else if(MarketPlace == "ios"){
				
			}else if(MarketPlace == "amazon"){
				
		    }
		}
		else
		{
			//if this achievement is unlocked
			if(MarketPlace == "google" || MarketPlace == "samsung"){
				// When unlocking, a progress above 1 is treated as an incremental total rather
				// than a plain unlock.
				if(progress > 1)	PlayGameServices.incrementAchievement(goalId,progress);
				else 	PlayGameServices.unlockAchievement(goalId,true);
			}else if(MarketPlace == "ios"){
				
			}else if(MarketPlace == "amazon"){
				
		     }
		}
	}

	/// <summary>
	/// Inits all url related to market places
	/// </summary>
	public static void SetMarketPlaceLinks()
	{
		//1. set links for each platforms
		MarketPlace = MarketPlace.ToLower();
		// These comparisons are exact and lowercase, which is why MarketPlace is lowercased first;
		// a value that matches no branch keeps the empty links set at declaration.
		if(MarketPlace == "google")
		{ 
			Banner_URL="https://play.google.com/store/apps/details?id=com.lannolin.christmascookie";
			RATE_US_URL ="market://details?id=com.lannolin.bubblecrusher2";
			MORE_APPS_URL ="https://play.google.com/store/apps/developer?id=Example+Studios";
			GPGS_CLIENTID = "YOUR_GPGS_CLIENT_ID.apps.googleusercontent.com";
            TW_StoreLink = "https://play.google.com/store/apps/details?id=com.lannolin.bubblecrusher2";
			EnableFacebookOsVersion = 14;
		}
		else if(MarketPlace == "ios")
		{
			float version_no = -1f;
			// The tenth character of the OS string is parsed as a one-digit major version; if it
			// is not a digit, TryParse leaves version_no at 0, so the store-review link below is
			// used.
			float.TryParse(SystemInfo.operatingSystem.Substring(10,1),out version_no);
			// Only a parsed value of exactly 7 gets the plain web link; any other version,
			// including a failed parse, gets the itms-apps review page.
			if (version_no == 7)
			{	
				RATE_US_URL = "http://itunes.apple.com/app/id898723960";
			} 
			else
			{
				RATE_US_URL =  "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=898723960&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software";
            }
			MORE_APPS_URL = "itms-apps://itunes.com/apps/LannoLinLLC";
            TW_StoreLink = "http://bit.ly/bubcran";   
			EnableFacebookOsVersion = 14;
		}
		else if(MarketPlace == "amazon")
		{
			RATE_US_URL = "http://www.amazon.com/gp/mas/dl/android?p=com.lannolin.bubblecrusher2";
            MORE_APPS_URL = "http://www.amazon.com/gp/mas/dl/android?p=com.lannolin.bubblecrusher2&showAll=1&review";
            TW_StoreLink = "http://bit.ly/bubcran";   
            EnableFacebookOsVersion = 14;
        }
		else if (MarketPlace == "samsung")
		{
            TW_StoreLink = "http://bit.ly/lasthesa";   
            EnableFacebookOsVersion = 14;

            RATE_US_URL = "samsungapps://ProductDetail/com.lannolin.bubblecrusher2";
			MORE_APPS_URL = "http://apps.samsung.com/mercury/topApps/getSellerList.as?sellerId=q0wwkgpfy6";
			GPGS_CLIENTID = "YOUR_GPGS_CLIENT_ID.apps.googleusercontent.com";
            TW_StoreLink = "http://bit.ly/bubcran";   
            EnableFacebookOsVersion = 14;
        }
        else if (MarketPlace == "samsungtest")
        {
            TW_StoreLink = "http://bit.ly/lasthesa";   
            EnableFacebookOsVersion = 14;

            RATE_US_URL = "samsungapps://ProductDetail/com.lannolin.bubblecrusher2";
            MORE_APPS_URL = "http://apps.samsung.com/mercury/topApps/getSellerList.as?sellerId=q0wwkgpfy6";
            GPGS_CLIENTID = "YOUR_GPGS_CLIENT_ID.apps.googleusercontent.com";
            TW_StoreLink = "http://bit.ly/bubcran";
            EnableFacebookOsVersion = 14;
        }
		else if(MarketPlace == "windows8")
		{
			RATE_US_URL =string.Empty;
			MORE_APPS_URL =string.Empty; 
            TW_StoreLink = "http://bit.ly/bubcran";
            EnableFacebookOsVersion = 14;
        }


		// Debug and editor builds load from the server only when PopupManager reports a
		// connection; release builds always force LoadFromServer off and INAPP_MODE to 0.
		if(Debug.isDebugBuild)	//Editorview and development build view
		{
			if(PopupManager.sInstance.isInternetAvailable())
			{
				LoadFromServer = true;
			}
			else
			{
				LoadFromServer = false;
			}
		}
		else		//Final Build version
		{
			INAPP_MODE = 0;
			LoadFromServer = false;
		}
	}

	public static void GetCountryCode()
	{
	}
}

	/// <summary>
	/// String encryptor 
	/// </summary>
	public class DataEncryptor : MonoBehaviour {
		 /// <summary>
		 /// UTF-8 bytes of this string form the AES key, so it must encode to 16, 24 or 32 bytes; a
		 /// change here makes every string encrypted earlier undecryptable.
		 /// </summary>
		 const string strKey = "YOUR_32_BYTE_AES_KEY_PLACEHOLDER";

		// Encrypt the string.
		public static string  Encrypt(string toEncrypt) {
		try {

			byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(strKey);
			// Just in case if the string was corrupted, just return the input string.
		byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(toEncrypt);
		System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();
		rDel.Key = keyArray;
		// ECB with PKCS7 padding: identical plaintexts produce identical ciphertexts, and Decrypt
		// must use the same mode and padding to read them back.
		rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
		rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
		System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateEncryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
		return Convert.ToBase64String(resultArray, 0, resultArray.Length);
		}
			catch (FormatException fe) {
		    Debug.LogError("Error : " + fe.StackTrace);
		return toEncrypt;
		}
	}
		// Decrypt the string.
		public static string Decrypt(string toDecrypt) {
		try{
		byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(strKey);
		// if the key was corrupted .. just leave , no decryption will happen
		byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);
		System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
		rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
		System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateDecryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
		return System.Text.Encoding.UTF8.GetString(resultArray);
		}	
		catch (FormatException fe) {
		    Debug.LogError("Error : " + fe.StackTrace);
		    return toDecrypt;
	}
}
	}
