/*
 * Holds app settings in a ScriptableObject loaded from Resources, and refreshes book availability,
 * the CDN address and the splash image URL from a JSON config. UpdateConfig first adds an entry
 * for each book in the director's database. It then applies either the cached copy in the
 * persistent data path or the remote file, and caches the remote file afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
public class AppConfig : ScriptableObject {
	private static AppConfig _instance;

	[Header("Debugging")]
	[SerializeField]
	private bool _showLogs;

	private bool _changedCDNServerURL;
	
	[Header("General Settings")]
	public bool updateConfigFromRemote = true;
	public string remoteConfigURL = "https://storage.example/test/coloralive/AppConfig.json";
	public string remoteSplashScreenURL = "https://storage.example/test/coloralive/SplashImage/SplashImage2.jpg";
	string localConfigLocation = string.Empty;
	
	[Header("Available Books")]
	[SerializeField]
	Dictionary<string, bool> bookAvailability = new Dictionary<string, bool>();
	
	public static AppConfig Instance {
		get {
			// Resources.Load returns null when the asset is missing, so a miss is tried again on
			// the next access.
			if (_instance == null) _instance = Resources.Load("Configuration/AppConfig") as AppConfig;
			return _instance;
		}
	}

	public bool ShowLogs {
		get { return _showLogs; }
		set { _showLogs = value; }
	}

	public bool ChangedCDNServerURL {
		get { return _changedCDNServerURL; }
	}
	
	public IEnumerator UpdateConfig() {
		localConfigLocation = string.Format("{0}/{1}", Application.persistentDataPath, "AppConfig.json");
		
		foreach (ColorBookDefinition colorBook in Director.Instance.ColorBooksDatabase.ColorBooks) {
			if (!bookAvailability.ContainsKey(colorBook.BookId)) {
				// New ids start unavailable except one hard-coded id; existing entries keep their
				// value across calls.
				bookAvailability.Add(colorBook.BookId, colorBook.BookId == "zombies" ? true : false);
			}
		}
		
		// With remote updates off, the cached copy is applied if present; otherwise the seeded
		// values stand.
		if (!updateConfigFromRemote) {
			if (System.IO.File.Exists(localConfigLocation)) {
				JsonData localConfig = JsonMapper.ToObject(System.IO.File.ReadAllText(localConfigLocation));
				UpdateConfigurations(localConfig);	
			}
			yield break;
		}

		WWW www = new WWW(remoteConfigURL);
		yield return www;

		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError(www.error);
			yield break;
		}
		
		string newData = www.text;
		JsonData newJson = JsonMapper.ToObject(newData);

		UpdateConfigurations(newJson);
		// The text is cached only after parsing and applying succeed, so a failed request leaves
		// the old cache.
		System.IO.File.WriteAllText(localConfigLocation, newData);
		
		yield break;
	}

	public bool GetBookAvailability(string bookID) {
		if (Director.AllBooksEnabled) return true;
		
		bool availability = false;
		
		bookAvailability.TryGetValue(bookID, out availability);
		return availability;
	}
	
	private void UpdateConfigurations(JsonData data) {
		// Values are gathered first and assigned in a second loop because writing to the
		// dictionary while enumerating its Keys throws.
		bool[] newAvailabilities = new bool[bookAvailability.Count];
		string[] bookIds = new string[bookAvailability.Count];
		int i = 0;
		foreach (string bookId in bookAvailability.Keys) {
			bookIds[i] = bookId;
			newAvailabilities[i] = ((int)data["AppConfig"]["BookAvailability"][bookId] == 1);
			i++;
		}
		
		for (int j = 0; j < bookIds.Length; j++) {
			bookAvailability[bookIds[j]] = newAvailabilities[j];
		}
		
		string newURL = (string)data["AppConfig"]["CDNServerURL"];
		string oldURL = string.Empty;
		
		if (PlayerPrefs.HasKey("DynamicCDNServerURL")) oldURL = PlayerPrefs.GetString("DynamicCDNServerURL");

		// An empty or missing stored URL counts as a change; nothing here clears the flag once
		// set.
		if (string.IsNullOrEmpty(oldURL)) {
			_changedCDNServerURL = true;
		}
		else {
			if (string.CompareOrdinal(oldURL, newURL) != 0) {
				_changedCDNServerURL = true;
			}			
		}

		PlayerPrefs.SetString("DynamicCDNServerURL", newURL);
		
		remoteSplashScreenURL = (string) data["AppConfig"]["SplashScreenURL"];
	}
}
