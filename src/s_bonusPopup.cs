/*
 * Shows the four-day mega bonus board. For each day in s_megaBonusManager.sInstance.mlist_days it
 * reads a PlayerPrefs state (0 by default, 1 once opened for claiming, 2 once claimed, the last
 * written by s_bonusTinypopup) and a stored start time. From these it chooses each container's
 * ribbon, over_btn sprite, claim button or countdown. checkForTimer does this work and runs from
 * Start, from resetPopuP and from the countdown coroutine when it reaches zero. Taps come through
 * Gesture.onShortTapE only while the object is enabled; a claim tap opens the claim popup for
 * claimable_day.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class s_bonusPopup : MonoBehaviour
{
	RaycastHit hit;
	Ray ray;

	public int bonus_idToShow;
	int claimable_day;
	bool timer_running;
	/// <summary>
	/// Seconds left on the countdown of 24 hours or less; checkForTimer writes it and
	/// Update_timer_text lowers it once a second.
	/// </summary>
	int time_difference;
	/// <summary>
	/// Taps are ignored while this is false; onButtonClick clears it for delay seconds (1 s) and
	/// Enable_Click sets it back.
	/// </summary>
	bool allow_touch = true;
	float delay = 1.0f;

	void OnEnable()
	{
		Gesture.onShortTapE += shortTapEvent;
	}
	void OnDisable()
	{
		// Deactivating the GameObject stops its coroutines, so the flag is cleared here; otherwise
		// the next checkForTimer would only update time_difference and no countdown would tick.
		Gesture.onShortTapE -= shortTapEvent;
		timer_running = false;
	}

	void onButtonClick(GameObject Go)
	{
		// The lock lasts the full delay (1 s) while the tap effect plays over half of it.
		allow_touch = false;
		PopupManager.sInstance.AddButtonTapEffect(Go, delay/2);
		Invoke("Enable_Click", delay);
	}

	void Enable_Click()
	{
		allow_touch = true;
	}

	// Use this for initialization
	void Start()
	{
	    s_megaBonusManager.sInstance.CheckForNewDay();
		checkForTimer();
		
		for(int i=1;i<=4;i++) {
		    // Container i (1 to 4) shows mlist_days[i-1] in place of ### in the "MegaPrize Popup3"
		    // text.
		    LocaleManager.instance.SetLocaleFormattedTextID(transform.Find("bonus_container_"+i+"/daytext").gameObject, "MegaPrize Popup3", "###", s_megaBonusManager.sInstance.mlist_days[i-1].ToString());
		}
	}

	void shortTapEvent(Vector2 pos)
	{
		// GET THE UI CAMERA.
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		
		// Only hits within 20 units of the UI camera count. The action runs after delay/2 (0.5 s)
		// so the tap effect shows first, and further taps stay blocked until Enable_Click at 1 s.
		if(Physics.Raycast(ray,out hit, 20f))
		{	
			if((hit.transform.name.Contains("close_bonus")) && allow_touch)
			{
				onButtonClick(hit.transform.gameObject);
				Invoke("OnCloseClick",delay/2);
			}
			else if((hit.transform.name.Contains("claim_bonus")) && allow_touch)
			{
				onButtonClick(hit.transform.gameObject);
				Invoke("OnClaimClick",delay/2);
			}
		}
	}

	void OnCloseClick()
	{
       PopupManager.sInstance.onBackButtonPressed();
	}

	void OnClaimClick()
	{
	   // The board is closed through the back action first, then the claim popup is spawned for
	   // the chosen day and pushed.
	   PopupManager.sInstance.onBackButtonPressed();
	   GameObject bonus_tiny_popUp = PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_bonusTinyPopup");
	   // claimable_day is the day value chosen by the last checkForTimer pass; before any pass
	   // marks a day claimable it is still 0.
	   bonus_tiny_popUp.GetComponent<s_bonusTinypopup>().bonus_idToShow = claimable_day;
       PopupManager.sInstance.pushScreen(bonus_tiny_popUp);
	}
	
	/// <summary>
	/// Puts every container back to its unclaimed look and hides the claim button and both timers
	/// before recomputing. checkForTimer leaves later containers in state 0 untouched once it has
	/// found an open or upcoming day, so without this reset they would keep old visuals.
	/// </summary>
	public void resetPopuP()
	{
		for(int i=1;i<=4;i++)
		{
		   transform.Find("bonus_container_"+i+"/bonus_design/Red-Ribbon").gameObject.SetActive(true);
		   transform.Find("bonus_container_"+i+"/bonus_design/over_btn").gameObject.SetActive(false);
		   transform.Find("bonus_container_"+i+"/bonus_design/bg_gift_3").gameObject.SetActive(false);
		   transform.Find("claim_bonus").gameObject.SetActive(false);
		   transform.Find("timertext").gameObject.SetActive(false);
		   transform.Find("timertext_2").gameObject.SetActive(false);
		}
		
		checkForTimer();
	}

	public void checkForTimer()
	{
		// Becomes 1 at the first day that is open for claiming or still ahead; only that first
		// upcoming day gets a countdown, and later days in state 0 are skipped.
		int found_first = 0;
		transform.Find("claim_bonus").gameObject.SetActive(false);
		transform.Find("timertext").gameObject.SetActive(false);
		transform.Find("timertext_2").gameObject.SetActive(false);
		int reward_level_reached=0;
		bool show_reward_details = false;
		
		// Finds the highest container (1 to 4) whose day is claimed (state 2); with none it stays
		// 0. Example: states 2,0,2,0 give 3.
		for(int i=4; i>0; i--) {
		    if(PlayerPrefs.GetInt ( "reward_Day_"+s_megaBonusManager.sInstance.mlist_days[i-1]+"_got", 0) == 2) {
				reward_level_reached = i;
				break;
			}
		}
		
		for(int i=1;i<=4;i++) {
			// Every container up to that point counts as done: ribbon hidden, over_btn shown, and
			// the enabled sprite only if claimed, so an earlier day that was passed over shows
			// btn_disable.
			if(i <= reward_level_reached) {
			   transform.Find("bonus_container_"+i+"/bonus_design/Red-Ribbon").gameObject.SetActive(false);
			   tk2dSprite sprite = transform.Find("bonus_container_"+i+"/bonus_design/over_btn").GetComponent<tk2dSprite>();
			   sprite.transform.gameObject.SetActive(true);
			   
			   if(PlayerPrefs.GetInt ( "reward_Day_"+s_megaBonusManager.sInstance.mlist_days[i-1]+"_got", 0) <= 1) {
			      sprite.spriteId = sprite.GetSpriteIdByName("btn_disable");
			   }else {
			      sprite.spriteId = sprite.GetSpriteIdByName("btn_enable");
			   }
			}
			else if ( PlayerPrefs.GetInt ( "reward_Day_"+s_megaBonusManager.sInstance.mlist_days[i-1]+"_got", 0) == 1) {
				
				// State 1, the day was already opened. Its "day<day>_Time" string holds the window
				// start in seconds and must be present, since Int32.Parse throws FormatException
				// on the empty default.
				int time_claimed = Int32.Parse(PlayerPrefs.GetString("day"+s_megaBonusManager.sInstance.mlist_days[i-1]+"_Time",string.Empty));
				int current_time = s_megaBonusManager.sInstance.GetCurrentTimeStamp();
				// The window is [start, start + 86400). Example: with start 1000, a current time
				// of 50000 is claimable, while 90000 is past 87400 and counts as missed.
				if(current_time < (time_claimed+24*3600) && current_time >= time_claimed) {
				    claimable_day = s_megaBonusManager.sInstance.mlist_days[i-1];
					transform.Find("bonus_container_"+i+"/bonus_design/bg_gift_3").gameObject.SetActive(true);
				    transform.Find("claim_bonus").gameObject.SetActive(true);
					transform.Find("timertext").gameObject.SetActive(false);
				    transform.Find("timertext_2").gameObject.SetActive(false);
					found_first = 1;
				}
				else if(current_time < time_claimed) {
				    // The window has not opened yet: only the first such day gets a countdown, and
				    // any later one goes back to its plain ribbon look.
				    if(found_first == 0) {
				       found_first = 1;
					   transform.Find("bonus_container_"+i+"/bonus_design/bg_gift_3").gameObject.SetActive(true);
				       // Seconds until the window opens, parsed again from the same stored string
				       // as time_claimed.
				       int time_difference = Int32.Parse(PlayerPrefs.GetString("day"+s_megaBonusManager.sInstance.mlist_days[i-1]+"_Time",string.Empty)) - s_megaBonusManager.sInstance.GetCurrentTimeStamp();
					   TextMesh time_text = null;
				       TimeSpan duration = TimeSpan.FromSeconds(time_difference);
					   // Over 24 hours shows whole days and leftover hours through "MegaPrize
					   // Popup5" (### days, @@@ hours) with no per-second ticking. Example: 100000
					   // s is about 27.8 hours, so t_days = 1 and hours = 27 - 24 = 3.
					   if(duration.TotalHours > 24) {
					     transform.Find("timertext_2").gameObject.SetActive(false);
					     transform.Find("timertext").gameObject.SetActive(true);
				         time_text = transform.Find("timertext").GetComponent<TextMesh>();
						 iTween.ScaleTo(time_text.gameObject, iTween.Hash("x",1.1f,"y",1.1f,"time",2.0f,"loopType",iTween.LoopType.pingPong,"easeType",iTween.EaseType.linear));
						int t_days = (int) (float.Parse(duration.TotalHours.ToString()) / 24);
						string d_string = "Days";
						if (t_days <= 1)
						{
							d_string = "Day";
						}
						string h_text = "Hrs";
						if(duration.TotalHours <= 1)
						{
							h_text = "Hr";
						}
						List<TextFormation> arrayFormationObjects = new List<TextFormation>();
						arrayFormationObjects.Add(new TextFormation("###", t_days.ToString()));
						arrayFormationObjects.Add(new TextFormation("@@@", ((int)duration.TotalHours - t_days*24).ToString()));
						LocaleManager.instance.SetLocaleFormattedTextID(time_text.gameObject, "MegaPrize Popup5", arrayFormationObjects);
					   }
					   else {
					   	  transform.Find("timertext").gameObject.SetActive(false);
					      time_text = transform.Find("timertext_2").GetComponent<TextMesh>();
						  // 24 hours or less shows the TimeSpan as hh:mm:ss, and the seconds go to
						  // Update_timer_text for live ticking.
						  time_text.text = duration.ToString();
						  iTween.ScaleTo(time_text.gameObject, iTween.Hash("x",1.1f,"y",1.1f,"time",2.0f,"loopType",iTween.LoopType.pingPong,"easeType",iTween.EaseType.linear));
					      transform.Find("timertext_2").gameObject.SetActive(true);
						  // If a countdown coroutine is already running, only time_difference is
						  // replaced, so a second coroutine is not started on the same field.
						  if(!timer_running) {
						     this.time_difference = time_difference;
						     StartCoroutine(Update_timer_text());
						  }else {
						     this.time_difference = time_difference;
						  }
					   }
				    }
				    else {
					    transform.Find("bonus_container_"+i+"/bonus_design/Red-Ribbon").gameObject.SetActive(true);
						transform.Find("bonus_container_"+i+"/bonus_design/over_btn").gameObject.SetActive(false);
						transform.Find("bonus_container_"+i+"/bonus_design/bg_gift_3").gameObject.SetActive(false);
				    }
				}
				else {
				   // Claim time has passed, show this bonus as missed
				   tk2dSprite sprite = transform.Find("bonus_container_"+i+"/bonus_design/over_btn").GetComponent<tk2dSprite>();
				   sprite.transform.gameObject.SetActive(true);
				   transform.Find("bonus_container_"+i+"/bonus_design/Red-Ribbon").gameObject.SetActive(false);
				   if(PlayerPrefs.GetInt ( "reward_Day_"+s_megaBonusManager.sInstance.mlist_days[i-1]+"_got", 0) <= 1) {
				      sprite.spriteId = sprite.GetSpriteIdByName("btn_disable");
				   }
				   // A missed last day ends the sequence in the same way as a claimed last day,
				   // through show_reward_details below.
				   if(i == 4) {
				       show_reward_details = true;
				   }
				}
			}
			else if(found_first == 0) {
				// State 0 and no open or upcoming day found yet. It uses the same time test, but
				// an open window also saves state 1, so later passes handle the day in the state-1
				// branch.
				int time_claimed = Int32.Parse(PlayerPrefs.GetString("day"+s_megaBonusManager.sInstance.mlist_days[i-1]+"_Time",string.Empty));
				int current_time = s_megaBonusManager.sInstance.GetCurrentTimeStamp();
				if(current_time < (time_claimed+24*3600) && current_time >= time_claimed) {
				    claimable_day = s_megaBonusManager.sInstance.mlist_days[i-1];		
				    PlayerPrefs.SetInt ( "reward_Day_"+s_megaBonusManager.sInstance.mlist_days[i-1]+"_got", 1);
					transform.Find("bonus_container_"+i+"/bonus_design/bg_gift_3").gameObject.SetActive(true);
				    transform.Find("claim_bonus").gameObject.SetActive(true);
					transform.Find("timertext").gameObject.SetActive(false);
				    transform.Find("timertext_2").gameObject.SetActive(false);
					found_first = 1;
				}
				else if(current_time >= time_claimed+24*3600) {
					transform.Find("bonus_container_"+i+"/bonus_design/Red-Ribbon").gameObject.SetActive(false);
				    tk2dSprite sprite = transform.Find("bonus_container_"+i+"/bonus_design/over_btn").GetComponent<tk2dSprite>();
				    sprite.transform.gameObject.SetActive(true);
				    if(PlayerPrefs.GetInt ( "reward_Day_"+s_megaBonusManager.sInstance.mlist_days[i-1]+"_got", 0) <= 1) {
				        sprite.spriteId = sprite.GetSpriteIdByName("btn_disable");
				    }
					else {
					    sprite.spriteId = sprite.GetSpriteIdByName("btn_enable");
					}
					
					if(i == 4) {
				       show_reward_details = true;
				    }
				}
				else {
					// The window is still ahead: the same countdown as in the state-1 branch, and
					// here the chosen timer text is also switched on.
					found_first = 1;
				    transform.Find("bonus_container_"+i+"/bonus_design/bg_gift_3").gameObject.SetActive(true);
				    int time_difference = Int32.Parse(PlayerPrefs.GetString("day"+s_megaBonusManager.sInstance.mlist_days[i-1]+"_Time",string.Empty)) - s_megaBonusManager.sInstance.GetCurrentTimeStamp();
					TextMesh time_text = null;
				    TimeSpan duration = TimeSpan.FromSeconds(time_difference);
					if(duration.TotalHours > 24) {
					    transform.Find("timertext_2").gameObject.SetActive(false);
				        time_text = transform.Find("timertext").GetComponent<TextMesh>();
						iTween.ScaleTo(time_text.gameObject, iTween.Hash("x",1.1f,"y",1.1f,"time",2.0f,"loopType",iTween.LoopType.pingPong,"easeType",iTween.EaseType.linear));
					    time_text.gameObject.SetActive(true);
						int t_days = (int) (float.Parse(duration.TotalHours.ToString()) / 24);
						string d_string = "Days";
						if (t_days <= 1)
						{
							d_string = "Day";
						}
						string h_text = "Hrs";
						if(duration.TotalHours <= 1)
						{
							h_text = "Hr";
						}
						List<TextFormation> arrayFormationObjects = new List<TextFormation>();
						arrayFormationObjects.Add(new TextFormation("###", t_days.ToString()));
						arrayFormationObjects.Add(new TextFormation("@@@", ((int)duration.TotalHours - t_days*24).ToString()));
						LocaleManager.instance.SetLocaleFormattedTextID(time_text.gameObject, "MegaPrize Popup5", arrayFormationObjects);
					}
					else {
						transform.Find("timertext").gameObject.SetActive(false);
					    time_text = transform.Find("timertext_2").GetComponent<TextMesh>();
						 time_text.gameObject.SetActive(true);
						time_text.text = duration.ToString();
						iTween.ScaleTo(time_text.gameObject, iTween.Hash("x",1.1f,"y",1.1f,"time",2.0f,"loopType",iTween.LoopType.pingPong,"easeType",iTween.EaseType.linear));
					    transform.Find("timertext_2").gameObject.SetActive(true);
					    if(!timer_running) {
					      this.time_difference = time_difference;
					      StartCoroutine(Update_timer_text());
					    }else {
					      this.time_difference = time_difference;
					    }
					}
				}
			}
		}
		
		// Once the last day is claimed or missed, both timers are hidden and the main screen, if
		// present, gets a "manage_buttons" message.
		if(reward_level_reached == 4 || show_reward_details) {
				transform.Find("timertext").gameObject.SetActive(false);
				transform.Find("timertext_2").gameObject.SetActive(false);
				if(GameObject.Find("p_mainscreen")) {
				    GameObject.Find("p_mainscreen").GetComponent<s_mainscreen>().SendMessage("manage_buttons");
				}		
		}
	}
	
	IEnumerator Update_timer_text()
	{
		transform.Find("timertext").gameObject.SetActive(false);
	    transform.Find("timertext_2").gameObject.SetActive(true);
		TextMesh timer_text = transform.Find("timertext_2").GetComponent<TextMesh>();
		while(time_difference > 0) {
		    // Set each tick and cleared when the countdown ends or the popup is disabled, so while
		    // it runs later checkForTimer passes only update time_difference.
		    timer_running = true;
			TimeSpan duration = TimeSpan.FromSeconds(time_difference);
			timer_text.font.textureRebuildCallback();
			timer_text.text = duration.ToString();
			yield return new WaitForSeconds(1);
			time_difference--;
			// The flag is cleared before checkForTimer runs, so that pass can start a new
			// countdown for a later day while the day just reached shows as claimable.
			if(time_difference <= 0) {
			   timer_running = false;
			   checkForTimer();
			   break;
			}
		}
	}
}
