/*
 * Keeps a static key-to-text table for the current language, built from AppModel's SMLocale
 * records. Init must run after the static model is loaded: it registers the DLS aliases, caches
 * the locale dictionary and switches language. Switching fills the table and by default dispatches
 * a language-switch event. Get and Format read the table, and Refresh reloads the records and
 * rebuilds the table for the same language.
 */
using System.Collections.Generic;

using UnityEngine;

public static class LocalisationManager 
{
	public const string LAN_EN_US = "EN_US";
	public const string LAN_ES = "ES";
	public const string LAN_FR = "FR";
	public const string LAN_DE = "DE";
	public const string LAN_IT = "IT";
	public const string LAN_TR = "TR";
	public const string LAN_RU = "RU";
	public const string LAN_PT = "PT";
	public const string LAN_KO = "KO";
	public const string LAN_JA = "JA";
	public const string LAN_ZH_SI = "ZH_SI";
	public const string LAN_ZH_TR = "ZH_TR";

	public static string CurrentLanguageId { get; private set; }
	public static SMLanguage CurrentLanguage { get; private set; }

	private static Dictionary<string, SMLocale> locales;
	private static Dictionary<string, string> lanLocales = new Dictionary<string, string>();
	private static Dictionary<string, int> adl;

	/// <summary>
	/// Seeds a few strings so Get returns text before Init; a locale with the same key overwrites
	/// them later, and the others stay.
	/// </summary>
	static LocalisationManager() {
		lanLocales["yes"] = "YES";
		lanLocales["no"] = "NO";
		lanLocales["service_retry_prompt"] = "Oops, connection error, retry?";
    }

	public static void Init(string languageId) {
		RegisterDLSAliases();
		locales = AppModel.Instance.GetStaticModel<SMLocale>();
		SwitchLanguage(languageId);
	}

	private static void RegisterDLSAliases() {
		DLSManager.RegisterFunc<string, string>("LM:Get", Get);
		DLSManager.RegisterAction<string, bool, bool>("LM:SwitchLanguage", SwitchLanguage);
	}

	public static void SwitchLanguage(string languageId, bool savePref = false, bool dispatchSwitchLanguageEvent = true) {
		// Compares against the requested id; Refresh clears CurrentLanguageId to get past this
		// check.
		if (CurrentLanguageId == languageId) return;	// No need to switch language if we are staying on the same locale.
		CurrentLanguageId = languageId;
		CurrentLanguage = AppModel.Instance.GetStaticModelObject<SMLanguage>(languageId);
		// An unknown id falls back to EN_US; for example, "XX" finds no SMLanguage, so every entry
		// below then uses en_us.
		if (CurrentLanguage == null) {
			CurrentLanguageId = LAN_EN_US;
			CurrentLanguage = AppModel.Instance.GetStaticModelObject<SMLanguage>(LAN_EN_US);
		}
        if (savePref)
        {
            // Saves the id as it was requested, even when it fell back to EN_US above.
            PlayerPrefs.SetString("languageId", languageId);
            PlayerPrefs.Save();
        }

        foreach (string key in locales.Keys) {
			SMLocale localeObject = locales[key];
			string currLocale = string.Empty;
			switch (CurrentLanguageId) {
				case LAN_EN_US:
					currLocale = localeObject.en_us;
					break;
				case LAN_ES:
					currLocale = localeObject.es;
					break;
				case LAN_FR:
					currLocale = localeObject.fr;
					break;
				case LAN_DE:
					currLocale = localeObject.de;
					break;
				case LAN_IT:
					currLocale = localeObject.it;
					break;
				case LAN_TR:
					currLocale = localeObject.tr;
					break;
				case LAN_RU:
					currLocale = localeObject.ru;
					break;
				case LAN_PT:
					currLocale = localeObject.pt;
					break;
				case LAN_KO:
					currLocale = localeObject.ko;
					break;
				case LAN_JA:
					currLocale = localeObject.ja;
					break;
				case LAN_ZH_SI:
					currLocale = localeObject.zh_si;
					break;
				case LAN_ZH_TR:
					currLocale = localeObject.zh_tr;
					break;
				default:
					currLocale = localeObject.en_us;
					break;
			}

			// A missing or empty translation falls back, key by key, to the English text.
			if (string.IsNullOrEmpty(currLocale)) currLocale = localeObject.en_us;
			lanLocales[key] = currLocale;
		}

        if (dispatchSwitchLanguageEvent)
        {
            EventManager.DispatchEvent(null, "AppEvent.LANGUAGE_SWITCH", null);
        }
    }

    public static string Get(string key) {
		if (lanLocales != null && lanLocales.ContainsKey(key)) {
			string toReturn = lanLocales[key];
			// Turns the two-character sequence backslash-n in stored text into a real newline.
			toReturn = toReturn.Replace("\\n", "\n");
			return toReturn;
        }
		return string.Empty;
	}

	public static string Format(string key, params object[] args) {
		string toFormat = Get(key);
		// Skips string.Format for an empty template, so a missing key yields empty text rather
		// than a format call.
		return !string.IsNullOrEmpty(toFormat) ? string.Format(toFormat, args) : toFormat;
	}
	
	public static void TrySetTextFieldTextWithLocale(UnityEngine.UI.Text textField, string key) {
		// Leaves the field's text unchanged when the key is missing, unlike Get, which would
		// return an empty string.
		if (lanLocales.ContainsKey(key)) {
			textField.text = LocalisationManager.Get(key);
		}
	}
	
	public static void Refresh() {
		locales = AppModel.Instance.GetStaticModel<SMLocale>();
		string languageId = CurrentLanguageId;
		// Clearing the id first forces SwitchLanguage past its same-language check, so the table
		// is rebuilt from the freshly loaded locales.
		CurrentLanguageId = null;
		SwitchLanguage(languageId);
    }
}
