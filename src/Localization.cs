using UnityEngine;

/// <summary>
/// Access to the localized texts of the app.
/// </summary>
public static class Localization
{
	public static void Init()
	{
	}

	/// <summary>
	/// Returns the localized text for the key, or the key itself when none is found.
	/// </summary>
	public static string GetText(string key)
	{
		string localized = I2.Loc.ScriptLocalization.Get(key);
		// Null and empty results both fall back to the key itself, so a missing translation shows
		// the key text.
		if (localized == null || localized == string.Empty) {
			Debug.Log("Could not find localized text for : " + key);
		}

		localized = localized ?? key;
		localized = localized == string.Empty ? key : localized;
		return localized;
	}

	public static void ChangeLanguage(string lang)
	{
		I2.Loc.LocalizationManager.CurrentLanguageCode = lang;
	}
}
