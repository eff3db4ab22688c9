using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using LitJson;
using System;

/// <summary>
/// Drives the download pipeline: fetches the remote manifest into local storage, reads the main,
/// loaded and failed ID lists, then downloads each listed bundle in turn and writes the loaded and
/// failed lists back out.
/// </summary>
public class BundleDownloader : MonoBehaviour
{
	public bool manifestUpdated = false;
	public bool assetBundlesUpdated = false;
	public float percentageComplete = 0;
	
	string remoteBundlePath;
	string localBundlePath;
	AssetBundlesConfig config;
	string dataLookupKey;
	
	public List<string> failedBundleDLs = new List<string>();
	public List<string> successfulBundleDLs = new List<string>();
	public List<string> bundlesToDL = new List<string>();
	public List<string> bundlesToL = new List<string>();
	
	public BundleLoader bundleLoader;
	
	private void Awake() {
		bundleLoader = gameObject.GetOrAddComponent<BundleLoader>();
	}

	/// <summary>
	/// Stops without invoking the callback when the request fails, so manifestUpdated stays false
	/// and DownloadBundles ends without downloading.
	/// </summary>
	IEnumerator DownloadRemoteManifest(System.Action callback) 
	{
		AssetBundlesConfig config = AssetBundlesConfig.Instance;

		if (!config.ConnectToCDN)
		{
			Debug.Log("BundleDownloader is on test mode. All bundles will be read from streaming assets...");
		}

		//In test mode the CDN location points to the streaming assets
		WWW www = new WWW(config.CDNLocation + config.RemoteMainManifestPath);
		Debug.LogFormat("All bundles will be read from {0} ", www.url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogErrorFormat("Error downloading remote manifest from {0}: {1}", www.url, www.error);
			yield break;
		}//We still use the persistent path since it is our local data
		// The manifest always lands under persistentDataPath, even when it was read from streaming
		// assets, because LoadManifestFromDir reads it from there.
		File.WriteAllText(config.MainManifestPath, www.text);
		
		if (callback == null)
		{
			Debug.LogError("No callback specified after remote manifest has finished downloading.");
			yield break;
		}
		callback();

		yield return null;
	}

	void LoadManifestFromDir() 
	{
		AssetBundlesConfig config = AssetBundlesConfig.Instance;
		// Main Manifest
		if (!ExtractDataFromManifest(config.MainManifestPath, bundlesToDL)) 
		{
			Debug.LogError("Main manifest file doesn't exist. Check your supplied filepath...");
		} 
		else 
		{
			Debug.Log("Main manifest file loaded.");
			manifestUpdated = true;
		}
        
		// Loaded Bundles Manifest
		if (ExtractDataFromManifest(config.LoadedBundlesManifestPath, successfulBundleDLs))
		{
			Debug.Log("Previous loaded bundles manifest found. Existing data loaded...");
		}
		// Failed Bundles Manifest
		if (ExtractDataFromManifest(config.FailedBundlesManifestPath, failedBundleDLs))
		{
			Debug.Log("Previous failed bundles manifest found. Existing data loaded...");
		}
	}
	
	/// <summary>
	/// Extracts the data from manifest.
	/// </summary>
	/// <returns>True if the manifest file exists.  False if the file doesn't exist...</returns>
	/// <param name="manifestFullPath">Manifest full path.</param>
	/// <param name="IDs">List receiving the bundle IDs.</param>
	bool ExtractDataFromManifest(string manifestFullPath, List<string> IDs) 
	{
		// A missing file returns false and leaves the list untouched; malformed JSON or a missing
		// key throws instead.
		if (!File.Exists(manifestFullPath)) return false;
		
		string manifestJSON =	File.ReadAllText(manifestFullPath);
		JsonData loadedJson = 	JsonMapper.ToObject(manifestJSON);
		
		// The key is picked by substring of the path, so this relies on the configured file names
		// containing "Loaded" or "Failed"; any other path falls back to the main-manifest key.
		if (manifestFullPath.Contains("Loaded")) {
			dataLookupKey = config.LoadedBundleManifestJSONDataKey;
		} else if (manifestFullPath.Contains("Failed")) {
			dataLookupKey = config.FailedBundleManifestJSONDataKey;
		} else {
			dataLookupKey = config.MainManifestJSONDataKey;
		}
		
		GetData(loadedJson, IDs);
		return true;
	}
	
	/// <summary>
	/// Reads the array under the key last set by ExtractDataFromManifest and appends each entry as
	/// a string, so IDs already in the list are kept and duplicates are not removed.
	/// </summary>
	void GetData(JsonData bundleList, List<string> IDs) 
	{
		JsonData bundleIDs = bundleList[dataLookupKey];

		for (int i = 0; i < bundleIDs.Count; i++) {
			string bundleID = (string) bundleIDs[i];
			IDs.Add(bundleID);
		}
	}
	
	/// <summary>
	/// Runs after the manifest step, so manifestUpdated, set only when the main manifest file was
	/// found and parsed, no longer changes; without it the run ends with assetBundlesUpdated set and
	/// nothing downloaded.
	/// </summary>
	IEnumerator DownloadBundles(BundleManager.OnBundleDownloaded onBundleDownloaded = null) 
	{
		if (!manifestUpdated)
		{
			assetBundlesUpdated = true;
			yield break;
		}

		// A float, so the progress division below is not integer division.
		float numWork = bundlesToDL.Count;
		int totalBundles = bundlesToDL.Count;
		int bundleCount = 0;
		
		// An empty manifest marks bundles as updated without rewriting the loaded and failed
		// manifests.
		if (totalBundles == 0) {
			Debug.Log("AssetBundles up to date.");
			assetBundlesUpdated = true;
			yield break;
		} 
		
		AssetBundlesConfig config = AssetBundlesConfig.Instance;
		
		Debug.Log("Updating AssetBundles in local device.");
		
		numWork = bundlesToDL.Count;
		
		// Always takes the head of the list and removes it on both success and failure, so every
		// ID is tried exactly once per run.
		while (bundlesToDL.Count > 0) 
		{
			string currBundleID = bundlesToDL[0];
			if (config.ConnectToCDN)
			{
				remoteBundlePath = config.CDNLocation + config.RemoteBundlesDirectory + "/" + currBundleID + config.BundleFileExtension;
			}
			else
			{
				// Path.Combine is used for the streaming-assets location; the CDN branch joins
				// with "/" because it builds a URL.
				remoteBundlePath = Path.Combine(config.CDNLocation + config.RemoteBundlesDirectory, currBundleID + config.BundleFileExtension);
			}
			
			Debug.Log("Remote Path = " + remoteBundlePath);

			WWW bundleRequest = new WWW(remoteBundlePath);
			yield return bundleRequest;
			
			if (!string.IsNullOrEmpty(bundleRequest.error)) 
			{
				Debug.LogErrorFormat("Error downloading {0} bundle: {1}", remoteBundlePath, bundleRequest.error);
				// If it fails to download we add it to the fail list
				failedBundleDLs.Add(currBundleID);
				bundlesToDL.RemoveAt(0);
				continue;
			}
			
			Debug.LogFormat("Downloading bundle {0}", remoteBundlePath);

			localBundlePath = config.LocalBundlesDirectory + "/" + currBundleID + config.BundleFileExtension;
			
			// Overwrites any earlier copy of the same bundle.
			File.WriteAllBytes(localBundlePath, bundleRequest.bytes);

			//Bundle has been downloaded and replaced local data - add to successful list
			successfulBundleDLs.Add(currBundleID);
			
			bundlesToL.Add(currBundleID);
			bundlesToDL.RemoveAt(0);
			
			// With 4 bundles queued and 3 left, this gives (1 - 3/4) * 100 = 25.
			percentageComplete = (1 - (bundlesToDL.Count/numWork)) * 100; //Used for progress bar
			bundleCount++;
			if (onBundleDownloaded != null) {
				onBundleDownloaded(totalBundles, bundleCount);
			}
			
			yield return null;
		}
		
		// Update successful download manifest
		WriteUpdateManifestJSON(config.LoadedBundleManifestJSONDataKey, config.LoadedBundlesManifestPath, successfulBundleDLs);
		
		// Update failed download manifest
		WriteUpdateManifestJSON(config.FailedBundleManifestJSONDataKey, config.FailedBundlesManifestPath, failedBundleDLs);
		
		Debug.Log("New AssetBundles downloaded.");
		assetBundlesUpdated = true;

		yield return null;
	}
	
	
	
	/// <summary>
	/// Writes JSON for reports of the successful and failed bundle download attempts.
	/// </summary>
	void WriteUpdateManifestJSON(string dataLookupKey, string savePath, List<string> updateDataList, bool readableFormat = false) {
		JsonWriter writer = new JsonWriter();
		writer.PrettyPrint = readableFormat;

		writer.WriteObjectStart();
		writer.WritePropertyName(dataLookupKey);
		writer.WriteArrayStart();
			
		for (int i = 0; i < updateDataList.Count; i++) {
			writer.Write(updateDataList[i]);
		}
		
		writer.WriteArrayEnd();
		writer.WriteObjectEnd();

		File.WriteAllText(savePath, writer.ToString());
		
	}
	
	public void DownloadNewBundles(string bundle, BundleManager.OnBundleDownloaded onBundleDownloaded = null) {
		StartCoroutine(DownloadingNewBundles(bundle, onBundleDownloaded));
	}
	
	/// <summary>
	/// The bundle argument is not read here.
	/// </summary>
	IEnumerator DownloadingNewBundles(string bundle, BundleManager.OnBundleDownloaded onBundleDownloaded = null) 
	{
		//We still use the persistent data directory even though we will only be using it for the Josn since it writes to localdata.
		config = AssetBundlesConfig.Instance;
		DirectoryInfo localBundlesDirectoryInfo = new DirectoryInfo(config.LocalBundlesDirectory);
		// Create builds any missing parent directories as well.
		if (!localBundlesDirectoryInfo.Exists) localBundlesDirectoryInfo.Create();
			
		Debug.Log("BundleDownloader Initialized.");

		// Download manifest from remote server
		yield return StartCoroutine(DownloadRemoteManifest(() =>
			{
				LoadManifestFromDir();
			}
		));
		
		yield return StartCoroutine(DownloadBundles(onBundleDownloaded));
	}
	
	string[] GetAllIps(string data)
	{
		char[] delimiterChars = { ',' };

		return data.Split(delimiterChars);
	}
	
	
	[System.Serializable]
	public class DownloadedAssetBundle : BundleTracker.AssetBundleVersionInfo {
		public bool Downloaded;
	}
}
