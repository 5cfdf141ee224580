/*
 * Runs the language picker. On enable it subscribes to taps and to locale changes, puts the check
 * mark on the current language's button, and lays out one button per Locales entry in a grid,
 * hiding those that don't apply. Tapping a language button locks input for delay seconds, waits
 * half of that, then switches the locale through LocaleManager and logs the choice. On disable, if
 * a settings screen is open, its flag sprite is set to the current locale. The close button pops
 * this screen after the same half delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class s_selectLanguage : MonoBehaviour {
	Ray ray;
	RaycastHit hit;
	bool allow_touch=true;
	/// <summary>
	/// Reparented onto the selected language's button. Skipped when not assigned.
	/// </summary>
	public Transform check_mark;
	float delay=1;


	void OnEnable () {
		Gesture.onShortTapE+=shortTapEvent;
		LocaleManager.OnLocaleChangedEvent += HandleOnLocaleChangedEvent;
		// Called once directly, so the mark is placed without waiting for a change event.
		HandleOnLocaleChangedEvent(LocaleManager.instance.currentLocale);

		float Y_POS_OF_BUTTONS = 1.89F;
		string[] localeNames = Enum.GetNames(typeof(LocaleManager.Locales));
		// Four column x positions. Rows start at y 1.89 and step down by 1.61.
		float[] X_POS = new float[]{-2.2f,-0.75f,0.735f,2.18f};
		int count=0;
		for(int i=0;i<localeNames.Length;i++)
		{
			// A button is laid out only if its label renders with non-zero width and its locale
			// isn't AR; otherwise it is hidden. Each button must be named btn_ plus the enum name.
			if(transform.Find("container/btn_"+localeNames[i]+"/txt").GetComponent<TextMesh>().GetComponent<MeshRenderer>().bounds.size.x>0 
			   && localeNames[i]!="AR"
			   )
			{

				// Store-specific exclusions: TH is hidden on ios and ZHsi on google.
				if(Constants.MarketPlace=="ios" && localeNames[i]=="TH")
				{
					transform.Find("container/btn_"+localeNames[i]).gameObject.SetActive(false);
					
				}
				else if(Constants.MarketPlace == "google" && localeNames[i]=="ZHsi")
				{
					transform.Find("container/btn_"+localeNames[i]).gameObject.SetActive(false);
				}
				else
				{
					transform.Find("container/btn_"+localeNames[i]).transform.localPosition=new Vector3(X_POS[count],Y_POS_OF_BUTTONS,0.0F);
					count++;
					// Example: after the fourth button, count wraps to 0 and y becomes 1.89 - 1.61
					// = 0.28, so the fifth button lands at (-2.2, 0.28).
					if(count>=4)
					{
						count=0;
						Y_POS_OF_BUTTONS-=1.61f;
					}
				}
			}
			else
			{
				transform.Find("container/btn_"+localeNames[i]).gameObject.SetActive(false);
				
			}
			
			
			
		}

	}

	void HandleOnLocaleChangedEvent (LocaleManager.Locales locale)
	{
		if(check_mark!=null){
			// Uses the manager's current locale rather than the event argument.
			check_mark.parent = transform.Find("container/btn_" + LocaleManager.instance.currentLocale);
			check_mark.localPosition = new Vector3(0.35f, -0.25f, -0.01f);
		}
	}

	void OnDisable(){
		Gesture.onShortTapE-=shortTapEvent;
		LocaleManager.OnLocaleChangedEvent -= HandleOnLocaleChangedEvent;
		if(GameObject.Find("p_settingscreen")!=null)
		{
			tk2dSprite spr = GameObject.Find("p_settingscreen").transform.Find("buttons/changeLnaguage/flag").GetComponent<tk2dSprite>();
			// The flag sprite is looked up by the locale's enum name.
			spr.spriteId =  spr.GetSpriteIdByName(LocaleManager.instance.currentLocale.ToString());
		}
	}
	void shortTapEvent(Vector2 pos) {
		ray = PopupManager.sInstance.UICamera.ScreenPointToRay(pos);
		if (Physics.Raycast(ray ,out hit, 20)) {
			// Any name containing btn_ counts as a language button. closebtn has no underscore, so
			// it falls through to the next branch.
			if(hit.transform.name.Contains("btn_")&&allow_touch)
			{
				onButtonClick(hit.transform.gameObject);
				StartCoroutine(OnbtnClicked(hit.transform));
			}
			else if(hit.transform.name.Contains("closebtn")&&allow_touch){
				onButtonClick(hit.transform.gameObject);
				Invoke("OnCloseClick", (delay/2));
			}
		}
	}
	
	void OnCloseClick()
	{
		Destroy(PopupManager.sInstance.popScreen());
	}

	IEnumerator OnbtnClicked(Transform GO)
	{
		yield return new WaitForSeconds( (delay/2));
		// The text after the first underscore is parsed as a Locales name; for example, btn_DE
		// yields DE. Enum.Parse throws if it matches no member.
		string languageToChange = GO.name.Split('_')[1];
		PlayerPrefs.SetInt("launchCount", 3);

		LocaleManager.instance.ChangeLocale ((LocaleManager.Locales)Enum.Parse (typeof(LocaleManager.Locales), languageToChange));
		
		// Outside the settings screen a generic success event is logged; inside it, the chosen
		// language's name is logged.
		if(GameObject.Find("p_settingscreen")==null)
		{
			PopupManager.logFlurryEvent("Localization", "1_Alert Action", "Successfully_Language_Changed");
		}
		else
		{
			GetCurrentLanguage();
		}

	}
	
	void GetCurrentLanguage()
	{
		string Language=string.Empty;
		// ZHsi is reported as English on google. Any locale not listed also maps to English.
		if(LocaleManager.instance.currentLocale == LocaleManager.Locales.ZHsi)
		{
			if(Constants.MarketPlace == "google")
			{
				Language="English";
			}
			else
			{
				Language="Chinese_Simplified";
			}
		}
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.ZHtr)
		{
			Language="Chinese_Traditional";
		}
		
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.DE)
		{
			Language="German";
		}
		
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.FR)
		{
			Language="French";
		}
		
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.IN)
		{
			Language="Indonesian";
		}
		
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.JA)
		{
			Language="Japanese";
		}
		
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.KO)
		{
			Language="Korean";
		}
		
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.RU)
		{
			Language="Russian";
		}
		
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.TH)
		{
			Language="Thai";
		}
		
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.VI)
		{
			Language="Vietnamese";
		}
		
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.PT)
		{
			Language="Portuguese";
		}
		
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.IT)
		{
			Language="Italian";
		}
		
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.TR)
		{
			Language="Turkish";
		}
		
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.ES)
		{
			Language="Spanish";
		}
		else if(LocaleManager.instance.currentLocale == LocaleManager.Locales.EN)
		{
			Language="English";
		}
		else
		{
			Language="English";
		}
		PopupManager.logFlurryEvent("Localization", "3_Set_Language",Language); 
	}





	void onButtonClick(GameObject Go){
		allow_touch=false;
		// The tap effect lasts half the delay, and clicks stay disabled for the full delay, which
		// matches the Enable_Click invoke below.
		PopupManager.sInstance.AddButtonTapEffect ( Go , (delay/2) );
		PopupManager.sInstance.disableClick(delay);
		Invoke("Enable_Click",delay);
	}
	void Enable_Click(){
		allow_touch=true;
	}

}
