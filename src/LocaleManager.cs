using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Holds the current language and its strings (Resources/Locale/<LOCALE>.xml), applies them to text
/// objects and tells listeners when the language changes. The choice is kept in PlayerPrefs.
/// </summary>
public class LocaleManager
{
	public enum Locales { EN, FR, DE, VI, ZHsi, ZHtr, IN, JA, KO, RU, TH, PT, IT, TR, ES, AR }

	public static LocaleManager instance = null;
	public static event Action<Locales> OnLocaleChangedEvent;
	// This build carries every language.
	public static bool isSingleLanguageCopy = false;
	// Fake bold only suits the alphabetic scripts; it smears CJK, Thai and Arabic glyphs.
	public static bool isBoldTextRequired = true;

	const string LOCALE_KEY = "currentLocale";
	public Locales currentLocale = Locales.EN;
	public XDocument xDocLocale;
	public float currentLocaleScale = 100;
	public int showLanguagePopup = 0;

	/// <summary>
	/// Called once by the loading scene. Reads the saved language (English on first launch) and counts
	/// the launch: the main screen offers the language prompt on the second launch, and the rating prompt
	/// on every third (AppLaunchCountForReview).
	/// </summary>
	public static void init()
	{
		instance = new LocaleManager();
		string saved = PlayerPrefs.GetString(LOCALE_KEY, "EN");
		instance.LoadLocale(Enum.IsDefined(typeof(Locales), saved) ? (Locales)Enum.Parse(typeof(Locales), saved) : Locales.EN);
		// Launches are counted up to 3, the value s_selectLanguage sets once a language is chosen.
		int launchCount = PlayerPrefs.GetInt("launchCount", 0);
		if (launchCount < 3) {
			launchCount++;
			PlayerPrefs.SetInt("launchCount", launchCount);
		}
		if (launchCount == 2) {
			instance.showLanguagePopup = 1;
		}
		PlayerPrefs.SetInt("AppLaunchCountForReview", PlayerPrefs.GetInt("AppLaunchCountForReview", 0) + 1);
	}

	void LoadLocale(Locales locale)
	{
		currentLocale = locale;
		xDocLocale = XDocument.Parse(Resources.Load("Locale/" + locale).ToString());
		XAttribute scale = xDocLocale.Root.Attribute("ScaleFactor");
		currentLocaleScale = (scale != null) ? float.Parse(scale.Value, System.Globalization.CultureInfo.InvariantCulture) : 100;
		isBoldTextRequired = !(locale == Locales.ZHsi || locale == Locales.ZHtr || locale == Locales.JA || locale == Locales.KO || locale == Locales.TH || locale == Locales.AR);
	}

	public void ChangeLocale(Locales locale)
	{
		LoadLocale(locale);
		PlayerPrefs.SetString(LOCALE_KEY, locale.ToString());
		PlayerPrefs.Save();
		if (OnLocaleChangedEvent != null) {
			OnLocaleChangedEvent(locale);
		}
	}

	/// <summary>
	/// The string with that name in the current language; an unknown id comes back as itself.
	/// </summary>
	public string GetLocaleString(string id)
	{
		XElement element = xDocLocale.Descendants("string").FirstOrDefault(s => (string)s.Attribute("name") == id);
		return (element != null) ? element.Value : id;
	}

	public string GetLocaleFormattedTextID_TextMesh(string id, string key, string value)
	{
		return GetLocaleFormattedTextID_TextMesh(id, new List<TextFormation> { new TextFormation(key, value) });
	}

	public string GetLocaleFormattedTextID_TextMesh(string id, List<TextFormation> list)
	{
		string text = GetLocaleString(id);
		foreach (TextFormation format in list) {
			text = text.Replace(format.Key, format.Value);
		}
		return text;
	}

	/// <summary>
	/// A live LocaleText on the object applies the text, size and style and keeps the id for later
	/// language changes; otherwise the text is set directly (and kept in an inactive LocaleText's
	/// TxtID, which it applies when enabled).
	/// </summary>
	public void SetLocaleTextID(GameObject go, string id)
	{
		LocaleText localeText = go.GetComponent<LocaleText>();
		if (localeText != null && go.activeInHierarchy) {
			// A screen's OnEnable can come before its texts' Awake, where LocaleText learns its mesh
			// kind, so the kind is taken from the object here.
			if (go.GetComponent<TextMesh>() != null) {
				localeText.SetLocaleTextID_TextMesh(id);
			} else {
				localeText.SetLocaleTextID_EasyTextMesh(id);
			}
			return;
		}
		if (localeText != null) {
			localeText.TxtID = id;
		}
		SetText(go, GetLocaleString(id));
	}

	public void SetLocaleFormattedTextID(GameObject go, string id, string key, string value)
	{
		SetLocaleFormattedTextID(go, id, new List<TextFormation> { new TextFormation(key, value) });
	}

	public void SetLocaleFormattedTextID(GameObject go, string id, List<TextFormation> list)
	{
		LocaleText localeText = go.GetComponent<LocaleText>();
		if (localeText != null && go.activeInHierarchy) {
			localeText.SetLocaleFormattedTextID(id, list);
			return;
		}
		SetText(go, GetLocaleFormattedTextID_TextMesh(id, list));
	}

	void SetText(GameObject go, string text)
	{
		if (go.GetComponent<TextMesh>() != null) {
			go.GetComponent<TextMesh>().text = text;
		} else if (go.GetComponent<EasyFontTextMesh>() != null) {
			go.GetComponent<EasyFontTextMesh>().Text = text;
		}
	}

	/// <summary>
	/// The first-launch prompt that offers the language picker.
	/// </summary>
	public void showLanugage_Popup()
	{
		PopupManager.sInstance.pushScreen(PopupManager.sInstance.SpawnObjectFromResource("prefabs", "p_languageSelection"));
	}

	/// <summary>
	/// Opens the language picker from the prompt; the prompt is dismissed right after this call, so
	/// the picker goes on the stack once it has gone.
	/// </summary>
	public void callPopup()
	{
		PopupManager.sInstance.callpopuponDelay("p_selectLanguage");
	}
}
