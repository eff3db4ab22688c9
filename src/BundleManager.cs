/*
 * Keeps two JSON version lists on the device and uses them to decide which content packages to
 * fetch and load. Init prepares the local folder and reads both lists. UpdateManifestFromRemote
 * then replaces the main list with the server's copy and marks every new or version-changed
 * package as not downloaded in the second list. GetAllBundlesToDownload reads those flags, and
 * DownloadBundleSet or DownloadBundle fetch the files one at a time, write them into the local
 * folder and record each result. LoadBundle opens a stored file, loads its main asset with
 * progress reports and keeps the opened bundle until an unload call.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

/// <summary>
/// Only the first instance to wake becomes Instance, and the static members and coroutines route
/// through that instance.
/// </summary>
public class BundleManager : MonoBehaviour {

	#region Classes

	/// <summary>
	/// One entry of the server's version list: a package name and its whole-number version.
	/// </summary>
	[Serializable]
	public class AssetBundleVersionInfo {
		public string Name;
		public int Version;
	}

	[Serializable]
	private class BundlesManifest {
		public List<AssetBundleVersionInfo> AssetBundles = new List<AssetBundleVersionInfo>();
	}

	/// <summary>
	/// Local record per package. Downloaded is reset to false whenever the server's version
	/// differs, and each download attempt sets it to that attempt's result.
	/// </summary>
	[Serializable]
	public class DownloadedAssetBundle : AssetBundleVersionInfo {
		public bool Downloaded;
	}

	[Serializable]
	private class DownloadedBundlesManifest {
		public List<DownloadedAssetBundle> DownloadedBundles = new List<DownloadedAssetBundle>();
	}

	/// <summary>
	/// Pairs an opened bundle with the name LoadBundle was given, so later loads can reuse it and
	/// unloads can find it.
	/// </summary>
	[Serializable]
	public class TrackedAssetBundle {
		public AssetBundle AssetBundle;
		public string Name;
	}

	private class DownloadProcess {
		public WWW request;
		public bool done;
	}

	#endregion

	#region Events

	public delegate void ErrorHandler();

	private static event ErrorHandler onDownloadError;

	/// <summary>
	/// Removing before adding keeps at most one subscription per handler, even if the same handler
	/// subscribes twice.
	/// </summary>
	public static event ErrorHandler OnDownloadError {
		add {
			onDownloadError -= value;
			onDownloadError += value;
		}
		remove {
			onDownloadError -= value;
		}
	}

	/// <summary>
	/// Receives the total count and the count finished so far, including the package just
	/// attempted, whether it succeeded or not.
	/// </summary>
	public delegate void OnBundleDownloaded(int totalToDownload, int downloaded);

	#endregion

	#region SerializeFields

	[SerializeField]
	private bool testTimeOutConnection;

	[SerializeField] 
	private BundlesManifest bundlesManifest = new BundlesManifest();

	[SerializeField]
	private DownloadedBundlesManifest downloadedBundlesManifest = new DownloadedBundlesManifest();

	[SerializeField]
	private bool downloadAllAtStart = true;

	[Header("Connection")]
	[SerializeField]
	private float timeOut = 5;

	[SerializeField]
	private string testConnection = "https://s3.amazonaws.com";

	#endregion

	private List<TrackedAssetBundle> trackedAssetBundles = new List<TrackedAssetBundle>();

	private List<DownloadProcess> downloadProcess = new List<DownloadProcess>();

	/// <summary>
	/// Set by Init and read by DoesBundleExists, the manifest update and the downloads, so those
	/// need Init to have run first.
	/// </summary>
	private static AssetBundlesConfig config;

	public static BundleManager Instance {
		get;
		protected set;
	}

	private List<AssetBundleVersionInfo> AssetBundleData {
		get { return bundlesManifest.AssetBundles; }
		set { bundlesManifest.AssetBundles = value; }
	}

	/// <summary>
	/// True only when the main list holds at least one entry. It reads Instance, so an instance
	/// must have woken first.
	/// </summary>
	public static bool BundlesManifestExists {
		get { return Instance.bundlesManifest != null && Instance.bundlesManifest.AssetBundles != null && Instance.bundlesManifest.AssetBundles.Count > 0; }
	}

	public bool DownloadAllAtStart {
		get { return Instance.downloadAllAtStart; }
	}

	public static int TotalBundlesToDownloadCount { get; protected set; }
	public static int CurrentBundlesDownloaded { get; protected set; }

	private void Awake() {
		// Keeps the first assigned instance; later instances still run but don't replace it.
		Instance = Instance ?? this;
		Caching.expirationDelay = 86400; // Bundle will be cached for 24 hours
	}

	/// <summary>
	/// Order matters here. A stored server address override is applied first. Then, if the app
	/// config reports a changed server, the stored packages and the downloaded list are deleted so
	/// everything is fetched again. Only after that are both lists loaded.
	/// </summary>
	public void Init() {
        config = config ?? AssetBundlesConfig.Instance;
        if (PlayerPrefs.HasKey("DynamicCDNServerURL"))
        {
            config.CDNServerURL = PlayerPrefs.GetString("DynamicCDNServerURL");
        }
        if (AppConfig.Instance.ChangedCDNServerURL)
        {
            if (Directory.Exists(config.LocalBundlesDirectory)) {
                Directory.Delete(config.LocalBundlesDirectory, true);
            }

            if (File.Exists(config.DownloadedBundlesManifestPath)) {
                File.Delete(config.DownloadedBundlesManifestPath); 
            }
        }
		// If the bundles directory doesn't exist, we create it.
		if (!new DirectoryInfo(config.LocalBundlesDirectory).Exists) {		
			new DirectoryInfo(config.LocalBundlesDirectory).Create();
		}

		// A list whose file is missing or empty is written from its current in-memory value, which
		// is empty on a first run.
		LoadManifest(ref Instance.bundlesManifest, config.MainManifestPath);
		LoadManifest(ref Instance.downloadedBundlesManifest, config.DownloadedBundlesManifestPath);
	}

	public bool DoesBundleExists(string bundleName) {
		// Checks only that the file is present in the local folder, not its version or Downloaded
		// flag.
		var path = string.Format("{0}/{1}", config.LocalBundlesDirectory, bundleName + config.BundleFileExtension);
		return File.Exists(path);
	}

	#region Manifests

	/// <summary>
	/// Writes the file from targetManifest when it is missing, and rewrites it when it is empty,
	/// then reads it back. Any exception is logged and leaves targetManifest unchanged.
	/// </summary>
	private void LoadManifest<T>(ref T targetManifest, string localFilePath) {
		try {		
			if (!System.IO.File.Exists(localFilePath)) {
				SaveManifest(ref targetManifest, localFilePath);
			}

			var content = System.IO.File.ReadAllText(localFilePath);
			if (string.IsNullOrEmpty(content)) {
				content = SaveManifest(ref targetManifest, localFilePath);
			}
            Debug.LogFormat("Local {0} manifets content: {1}", typeof(T).ToString(), content);
			targetManifest = JsonUtility.FromJson<T>(content);
		} catch(Exception e) {
			Debug.LogErrorFormat("Error loading Manifest. {0}: {1}", e.GetType().Name, e.Message);
		}
	}

	/// <summary>
	/// Writes indented JSON and returns the text written, or logs and returns null if serializing
	/// or writing fails. The ref argument is only read.
	/// </summary>
	private string SaveManifest<T>(ref T targetManifest, string localFilePath) {
		try {
			var content = JsonUtility.ToJson(targetManifest, true);
			System.IO.File.WriteAllText(localFilePath, content);
			return content;
		} catch(Exception e) {
			Debug.LogErrorFormat("Error saving Manifest. {0}: {1}", e.GetType().Name, e.Message);
			return null;
		}
	}

    public IEnumerator UpdateManifestFromRemote (Action callback = null) {
		// This branch only logs; the request below still uses CDNLocation.
		if (!config.ConnectToCDN) {
            Debug.Log("BundleDownloader is on test mode. All bundles will be read from streaming assets...");
		}

        Debug.Log("Bundle Manager: --- config.CDNLocation " + config.CDNLocation);
        Debug.Log("Bundle Manager: --- config.RemoteMainManifestPath " + config.RemoteMainManifestPath);

		var www = new WWW(config.CDNLocation + config.RemoteMainManifestPath);
		Debug.LogFormat("Bundle Manager: --- All bundles will be read from {0} ", www.url);

		yield return www;

		// On a failed request the coroutine stops without touching either list and without calling
		// callback.
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogErrorFormat("Bundle Manager: --- Error downloading remote manifest from {0}: {1}", www.url, www.error);
			yield break;
		}
        UpdateManifestFile(www.text);

		if (callback != null) {
			callback();
		}
		yield return null;
	}

	/// <summary>
	/// Replaces and saves the main list, then brings the downloaded list in line with it. A name
	/// missing locally is added with Downloaded false, and a name whose version differs takes the
	/// new version and is reset to false. For example, local {A v2 true} against remote {A v3, B
	/// v1} gives {A v3 false, B v1 false}. Entries the server no longer lists are kept. The
	/// downloaded list is saved only if something changed.
	/// </summary>
	private static void UpdateManifestFile(string content) {
		Debug.LogFormat("Remote manifest content: {0}", content);
		Instance.bundlesManifest = JsonUtility.FromJson<BundlesManifest>(content);
		Instance.SaveManifest(ref Instance.bundlesManifest, config.MainManifestPath);
		var hasChanges = false;
		for (int i = 0; i < Instance.bundlesManifest.AssetBundles.Count; i++) {
			var assetBundle = Instance.bundlesManifest.AssetBundles[i];
			
			var downloadedBundle = Instance.downloadedBundlesManifest.DownloadedBundles.Find(d => d.Name == assetBundle.Name);
			if (downloadedBundle == null) {
				downloadedBundle = new DownloadedAssetBundle() { Name = assetBundle.Name, Version = assetBundle.Version, Downloaded = false };
				Instance.downloadedBundlesManifest.DownloadedBundles.Add(downloadedBundle);
				hasChanges = true;
			} else if (downloadedBundle.Version != assetBundle.Version) {
				downloadedBundle.Version = assetBundle.Version;
				downloadedBundle.Downloaded = false;
				hasChanges = true;
			}
		}

		if (hasChanges) {
			Instance.SaveManifest(ref Instance.downloadedBundlesManifest, config.DownloadedBundlesManifestPath);
		}
	}

	#endregion

	/// <summary>
	/// Returns, in downloaded-list order, every name whose flag is false, including names from
	/// earlier attempts that failed.
	/// </summary>
	public string[] GetAllBundlesToDownload() {
		List<string> toDownload = new List<string>();
		for (int i = 0; i < Instance.downloadedBundlesManifest.DownloadedBundles.Count; i++) {
			var bundle = Instance.downloadedBundlesManifest.DownloadedBundles[i];
			if (!bundle.Downloaded) {
				toDownload.Add(bundle.Name);
			}
		}

		return toDownload.ToArray();
	}

	/// <summary>
	/// Starts the fetch on the instance and reports (1, 1) once it ends, whether it succeeded or
	/// not.
	/// </summary>
	public void DownloadBundle(string bundleName, OnBundleDownloaded onBundleDownloaded = null) {
		Instance.StartCoroutine(DownloadCoroutine(bundleName, ()=> {
			if (onBundleDownloaded != null) {
				onBundleDownloaded(1, 1);	
			}
		}));
	}

	/// <summary>
	/// Fetches the names in order, one at a time. CurrentBundlesDownloaded doubles as the index of
	/// the next name, because DownloadCoroutine increments it after each attempt. A failed attempt
	/// still advances the index, so it is not retried within this set.
	/// </summary>
	public IEnumerator DownloadBundleSet(string[] bundleNames, OnBundleDownloaded onBundleDownloaded = null) {
		TotalBundlesToDownloadCount = bundleNames.Length;
		CurrentBundlesDownloaded = 0;

		downloadProcess = new List<DownloadProcess>() {new DownloadProcess(), new DownloadProcess(), new DownloadProcess()};

		while(CurrentBundlesDownloaded < TotalBundlesToDownloadCount) {
			// Downloads only over a local-area network. On any other reachability it shows a
			// prompt, waits for the user to confirm, pauses 2.5 seconds and checks again without
			// advancing.
			if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
				yield return StartCoroutine(Instance.DownloadCoroutine(bundleNames[CurrentBundlesDownloaded], () => {
					if (onBundleDownloaded != null) {
						onBundleDownloaded(bundleNames.Length, CurrentBundlesDownloaded + 1);
					}
				}));
			} else {
				var continueDownload = false;
				var prompt = CanvasManager.PopupHolder.ShowPrompt(Localization.GetText("WiFiConnectionLost"), () => { continueDownload = true; });
				while (!continueDownload) {
					yield return null;
				}
				yield return new WaitForSeconds(2.5f);
			}
		}
		// Both counters go back to zero so that readers see no set in progress.
		CurrentBundlesDownloaded = TotalBundlesToDownloadCount = 0;
	}

	private IEnumerator DownloadCoroutine (string bundleName, Action onBundleDownloaded = null) {
		var remoteBundlePath = config.CDNLocation + config.RemoteBundlesDirectory + "/" + bundleName + config.BundleFileExtension;

		var success = true;
		var error = string.Empty;

		Debug.LogFormat("Bundle Manger: --- Downloading bundle {0}", remoteBundlePath);
		if (!config.ConnectToCDN) {
			remoteBundlePath = "file://" + remoteBundlePath;    
		}

		var www = new WWW(remoteBundlePath);

		// Polls once per frame. If the connection stops being local-area, the request is dropped
		// and the attempt counts as failed with a fixed message.
		while (!www.isDone) {
			if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
				yield return null;
			} else {
				success = false;
				error = "No wifi/lan connection";
				www.Dispose();
				www = null;
				break;
			}
		}

		// www is null only when the loop above dropped it, so in that case the error and success
		// set there are kept.
		if (www != null) {
			error = www.error;
			success = string.IsNullOrEmpty(www.error);
		}

		if (!success) {
			Debug.LogErrorFormat("Error downloading {0} bundle: {1}", remoteBundlePath, error);
		} else {
			Debug.LogFormat("Downloaded bundle {0}", remoteBundlePath);		
			var localPath = config.LocalBundlesDirectory + "/" + bundleName + config.BundleFileExtension;
			// The written path must resolve under the local folder, so a name with parent-folder
			// segments is refused and counted as failed.
			if (IsInsideDirectory(localPath, config.LocalBundlesDirectory)) {
				File.WriteAllBytes(localPath, www.bytes);
			} else {
				success = false;
				Debug.LogErrorFormat("Bundle {0} does not resolve inside {1}", bundleName, config.LocalBundlesDirectory);
			}

			www.Dispose();
			www = null;
		}

		// The result is always recorded and saved. An unknown name is added with version 1;
		// otherwise only its Downloaded flag changes, so a failure leaves the package listed by
		// GetAllBundlesToDownload.
		var downloadedBundle = Instance.downloadedBundlesManifest.DownloadedBundles.Find(d => d.Name == bundleName);
		if (downloadedBundle == null) {
			downloadedBundle = new DownloadedAssetBundle() { Name = bundleName, Version = 1, Downloaded = success };
			Instance.downloadedBundlesManifest.DownloadedBundles.Add(downloadedBundle);
		} else {
			downloadedBundle.Downloaded = success;
		}

		Instance.SaveManifest(ref Instance.downloadedBundlesManifest, config.DownloadedBundlesManifestPath);

		// The callback runs before the counter is incremented, which is why DownloadBundleSet adds
		// one when it reports.
		if (onBundleDownloaded != null) {
			onBundleDownloaded();
		}
		CurrentBundlesDownloaded++;
	}

	/// <summary>
	/// Compares full paths by ordinal prefix after adding a trailing separator to the folder, so a
	/// sibling such as Bundles2 doesn't match Bundles. An empty folder means the current directory.
	/// </summary>
	private static bool IsInsideDirectory(string path, string directory) {
		var basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
		if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
			basePath += Path.DirectorySeparatorChar;
		}
		return Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
	}

	/// <summary>
	/// The main asset must have the same name as the bundle. A bundle already opened by an earlier
	/// call is reused at once, with no start or progress callbacks.
	/// </summary>
	public IEnumerator LoadBundle (string bundleName, Action<UnityEngine.Object> onBundleLoaded, Action onBundleStartsLoading = null, Action<float> onProgress = null, Action onError = null) {
		var tracked = trackedAssetBundles.Find(t => t.Name == bundleName);
		if (tracked != null) {
			var request = tracked.AssetBundle.LoadAssetAsync(bundleName);
			yield return request;

			onBundleLoaded(request.asset);
			yield break;
		}


		if (onBundleStartsLoading != null) {
			onBundleStartsLoading();
		}
			
		// Reads the config again instead of the static field, so this path works even if Init
		// hasn't set that field.
		AssetBundlesConfig config = AssetBundlesConfig.Instance;
		var bundlePath = config.LocalBundlesDirectory + "/" + bundleName + config.BundleFileExtension;
        Debug.LogError("Bundlemanager: ---  LoadBundle bundlepath: " + bundlePath);
		if (!System.IO.File.Exists(bundlePath)) {
			Debug.LogWarningFormat("LoadBundle aborted. {0} doesn't exist...", bundlePath);
			if (onError != null) {
				onError();
			}
			yield break;
		}

		AssetBundleCreateRequest createRequest = AssetBundle.LoadFromFileAsync(bundlePath);
		float progress = 0;

		// Progress runs from 0 to 50 while the file opens and from 50 to 100 while the asset
		// loads. For example, file progress 0.4 reports 20 and asset progress 0.5 reports 75. A
		// progress of zero is not reported.
		while (!createRequest.isDone) {
			if (createRequest.progress > 0) {
				progress = 50f * createRequest.progress;
				if (onProgress != null) {
					onProgress(progress);
				}
			}
			yield return null;
		}

		// Every failure calls onError if one is given, never calls onBundleLoaded, and tracks
		// nothing.
		if (createRequest.assetBundle == null) {
			Debug.LogErrorFormat("Asset bundle {0} is null", bundleName);
			if (onError != null) {
				onError();
			}
			yield break;
		}

		AssetBundle bundle = createRequest.assetBundle;

		AssetBundleRequest bundleRequest = bundle.LoadAssetAsync(bundleName);
		while (!bundleRequest.isDone) {
			if (bundleRequest.progress > 0) {
				progress = 50f + 50f * bundleRequest.progress;
				if (onProgress != null) {
					onProgress(progress);
				}
			}
			yield return null;
		}

		UnityEngine.Object mainAssetObj = bundleRequest.asset;
		if (mainAssetObj == null) {
			Debug.LogErrorFormat("Main asset is null");
			bundle.Unload(false);
			if (onError != null) {
				onError();
			}
			yield break;
		}

		// Tracked only after the main asset has loaded, so UnloadBundle and UnloadAllBundles can
		// release it later.
		trackedAssetBundles.Add(new TrackedAssetBundle() {Name = bundleName, AssetBundle = bundle});
		onBundleLoaded(mainAssetObj);
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Unknown names are ignored, and the memory cleanup runs either way.
	/// </summary>
	public void UnloadBundle(string bundleName) {
		var tracked = trackedAssetBundles.Find(t => t.Name == bundleName);
		if (tracked != null && tracked.AssetBundle != null) {
			// Unload(true) also destroys objects loaded from the bundle, including any asset that
			// was handed to onBundleLoaded.
			tracked.AssetBundle.Unload(true);
			trackedAssetBundles.Remove(tracked);
		}
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	public void UnloadAllBundles() {
		for (int i = 0, c = trackedAssetBundles.Count; i < c; i++) {
			var tracked = trackedAssetBundles[i];
			tracked.AssetBundle.Unload(true);
        }
        trackedAssetBundles.Clear();
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}
}
