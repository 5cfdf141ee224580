/*
 * Claim popup for one mega bonus day. Start shows only the container whose position in mlist_days
 * matches bonus_idToShow, which s_bonusPopup sets before pushing it, and picks locked or unlocked
 * text from Constants.LAST_UNLOCKED_LEVEL. A claim tap saves state 2 for that day, adds power
 * counts through XMLParser and GameDataManager, and closes the popup; a close tap only goes back.
 * OnDisable logs a close event only if Claim_Done shows that no claim happened.
 */
using UnityEngine;

public class s_bonusTinypopup : MonoBehaviour
{
   public int bonus_idToShow;
   public TextMesh title_text;
   Ray ray;
   RaycastHit hit;
   /// <summary>
   /// Set to 1 by OnClaimClick when the day matches; read by OnDisable.
   /// </summary>
   int Claim_Done;
   bool allow_touch = true;
	 float delay = 1.0f;
	 
	 void OnEnable()
	{
		Gesture.onShortTapE += shortTapEvent;
	}
  
   void Start()
   {
	   PopupManager.logFlurryEvent("Retention_Mega_Reward","2_Open_Mega_Reward_Screen","Popup_ClaimScreen");
   	   // If bonus_idToShow matches no day, for example 0, no container is activated.
   	   for(int i=0;i<s_megaBonusManager.sInstance.mlist_days.Count;i++) {
   	       if(s_megaBonusManager.sInstance.mlist_days[i] == bonus_idToShow) {
		       transform.Find("bonus_container_"+(i+1)).gameObject.SetActive(true);
			   SetLocalizedText(i+1,transform.Find("bonus_container_"+(i+1)));
		       break;
		    }
		}
		s_megaBonusManager.sInstance.rewardPopUp = 0;
   }

    void SetLocalizedText(int reward_id,Transform container)
    {
		int isUnlock = 0;
		// reward_id is the container position counting from 1. Positions 1 to 4 need
		// LAST_UNLOCKED_LEVEL of at least 15, 20, 24 and 6; any other id leaves isUnlock at 0.
		switch(reward_id) {
			case 1:
                if ( Constants.LAST_UNLOCKED_LEVEL >= 15 ) {
                    isUnlock = 1;
                }
                else {
                    isUnlock = 0;
                }
				break;
			case 2:
                if ( Constants.LAST_UNLOCKED_LEVEL >= 20 ) {
                    isUnlock = 1;
                }
                else {
                    isUnlock = 0;
                }
				break;
			case 3:
                if ( Constants.LAST_UNLOCKED_LEVEL >= 24 ) {
                    isUnlock = 1;
                }
                else {
                    isUnlock = 0;
                }
				break;
			case 4:
				if(Constants.LAST_UNLOCKED_LEVEL >= 6 ) {
                    isUnlock = 1;
                }
                else {
                    isUnlock = 0;
                }
				break;
		}
		
		if(isUnlock == 1) {
			if(container.Find("text_lock")) {
				container.Find("text_lock").gameObject.SetActive(false);
			}
			container.Find("text_unlock").gameObject.SetActive(true);
		}
		else {
			// text_lock is optional: without it, text_unlock is shown whether or not the level is
			// reached.
			if(container.Find("text_lock")) {
				container.Find("text_lock").gameObject.SetActive(true);
				container.Find("text_unlock").gameObject.SetActive(false);
			}
			else {
				container.Find("text_unlock").gameObject.SetActive(true);
			}
		}
    }
	
	void OnDisable()
	{
		if(Claim_Done == 0) {
    	   PopupManager.logFlurryEvent("Retention_Mega_Reward","3_Claim_Mega_Reward","Close");
		}
		Gesture.onShortTapE -= shortTapEvent;
	}

	void shortTapEvent(Vector2 pos)
	{
		// GET THE UI CAMERA.
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		
		if(Physics.Raycast(ray,out hit, 20f))
		{
			if((hit.transform.name.Contains("Bonus_btn_Claim")) && allow_touch)
			{
				onButtonClick(hit.transform.gameObject);
				Invoke("OnClaimClick",delay/2);
			}
			else if((hit.transform.name.Contains("closeBtn")) && allow_touch)
			{
				onButtonClick(hit.transform.gameObject);
				Invoke("OnCloseClick",delay/2);
			}
		}
	}

    void OnCloseClick()
	{
     	PopupManager.sInstance.onBackButtonPressed();
    }

	void OnClaimClick()
	{
	   int prize_id = 0;
	   // Rewards depend on the day's position: first gives +2 of power 2, second +2 of power 1 and
	   // +3 of power 3, third +5 of power 4, fourth +4 of power 1 and 1000 coins. prize_id counts
	   // from 1, hence the [prize_id-1] index, and each new count is also saved through
	   // setStatus_Gamedata.
	   if(bonus_idToShow == s_megaBonusManager.sInstance.mlist_days[0]) {
	   	  PopupManager.logFlurryEvent("Retention_Mega_Reward","3_Claim_Mega_Reward","Claim_Day_3_2_Freeze_Time_Powers");
		  Claim_Done = 1;
	      PlayerPrefs.SetInt ( "reward_Day_"+s_megaBonusManager.sInstance.mlist_days[0]+"_got", 2);
	      prize_id = 2;
	      XMLParser.sInstance.mlist_PowerDetails[prize_id-1].count += 2;
	      GameDataManager.sInstance.setStatus_Gamedata("powerCount", "count", prize_id, XMLParser.sInstance.mlist_PowerDetails[prize_id-1].count);
	   }
	   else if(bonus_idToShow == s_megaBonusManager.sInstance.mlist_days[1]) {
	   	  PopupManager.logFlurryEvent("Retention_Mega_Reward","3_Claim_Mega_Reward","Claim_Day_7_2_Unicorns_and_3_Mighty_Maces");
	   	  Claim_Done = 1;
	      PlayerPrefs.SetInt ( "reward_Day_"+s_megaBonusManager.sInstance.mlist_days[1]+"_got", 2);
	      prize_id = 1;
	      XMLParser.sInstance.mlist_PowerDetails[prize_id-1].count += 2;
	      GameDataManager.sInstance.setStatus_Gamedata("powerCount", "count", prize_id, XMLParser.sInstance.mlist_PowerDetails[prize_id-1].count);
	      prize_id = 3;
	      XMLParser.sInstance.mlist_PowerDetails[prize_id-1].count += 3;
	      GameDataManager.sInstance.setStatus_Gamedata("powerCount", "count", prize_id, XMLParser.sInstance.mlist_PowerDetails[prize_id-1].count);
	   }
	   else if(bonus_idToShow == s_megaBonusManager.sInstance.mlist_days[2]) {
		  PopupManager.logFlurryEvent("Retention_Mega_Reward","3_Claim_Mega_Reward","Claim_Day_14_5_Key_Locators");  
	   	  Claim_Done = 1;
	      PlayerPrefs.SetInt ( "reward_Day_"+s_megaBonusManager.sInstance.mlist_days[2]+"_got", 2);
	      prize_id = 4;
	      XMLParser.sInstance.mlist_PowerDetails[prize_id-1].count += 5;
	      GameDataManager.sInstance.setStatus_Gamedata("powerCount", "count", prize_id, XMLParser.sInstance.mlist_PowerDetails[prize_id-1].count);
	   }
	   else if(bonus_idToShow == s_megaBonusManager.sInstance.mlist_days[3]) {
	   	  PopupManager.logFlurryEvent("Retention_Mega_Reward","3_Claim_Mega_Reward","Claim_Day_28_1000_Coins_and_4_Unicorns");
	   	  Claim_Done = 1;
	      PlayerPrefs.SetInt ( "reward_Day_"+s_megaBonusManager.sInstance.mlist_days[3]+"_got", 2);
	      prize_id = 1;
	      XMLParser.sInstance.mlist_PowerDetails[prize_id-1].count += 4;
	      GameDataManager.sInstance.setStatus_Gamedata("powerCount", "count", prize_id, XMLParser.sInstance.mlist_PowerDetails[prize_id-1].count);
	      Constants.COINS += 1000;
	      PopupManager.sInstance.UpdateGameCurrencyFromConstans();
	   }
	   
	   // Checks the key for day 28 directly; once it is 2, currentDay becomes 29 and the bonus
	   // buttons on the main and level-complete screens are switched off.
	   if(PlayerPrefs.GetInt("reward_Day_28_got", 0) == 2) {
	      s_megaBonusManager.currentDay = 29;
		  if(GameObject.Find("p_mainscreen")) {
		    	GameObject.Find("p_mainscreen").GetComponent<s_mainscreen>().manage_buttons(0);
		  }
		  if(GameObject.Find("p_levelComplete")) {
        	GameObject.Find("p_levelComplete").transform.Find("container/btn_bonus").gameObject.SetActive(false);
        	}
        	if(GameObject.Find("p_levelComplete_funMode")) {
        		GameObject.Find("p_levelComplete_funMode").transform.Find("container/btn_bonus").gameObject.SetActive(false);
        	}
	   }
	   
	   // Reached even when bonus_idToShow matches no day: then nothing is granted, Claim_Done
	   // stays 0 and OnDisable logs the close event.
	   PopupManager.sInstance.Show_tiny_Message("MegaPrize_Common");
	   PopupManager.sInstance.onBackButtonPressed();
	}
	
	void onButtonClick(GameObject Go)
	{
		allow_touch = false;
		PopupManager.sInstance.AddButtonTapEffect(Go, delay/2);
		// Unlike the board popup, this also calls disableClick for the full delay.
		PopupManager.sInstance.disableClick(delay);
		Invoke("Enable_Click", delay);
	}
	
	void Enable_Click()
	{
		allow_touch = true;
	}
}
