/*
 * Holds bundle download settings in an Inspector-editable ScriptableObject loaded from Resources,
 * and turns its relative paths into full ones. Local manifests and bundles go under the persistent
 * data path. The remote side is the CDN URL or, with the CDN switched off, a folder under
 * streaming assets. The JSON keys name the array read from or written to each manifest.
 */
using UnityEngine;

public class AssetBundlesConfig : ScriptableObject {
	private static AssetBundlesConfig _instance;

	/// <summary>
	/// Values saved on the asset in the Inspector replace these initializers.
	/// </summary>
	[SerializeField]
	bool _connectToCDN;
	[SerializeField]
	string _CDNServerURL = "https://storage.example/test/coloralive";	
	[SerializeField]
	string _mockCDNLocation = "/AssetBundles";
	[SerializeField]
	string _localDirectory = "/AssetBundles/LoadedBundles";
	[SerializeField]
	string _remoteDirectoryAndroid = "/LoadedBundles/Android";
	[SerializeField]
	string _remoteDirectoryiOS = "/LoadedBundles/iOS";
	[SerializeField]
	string _remoteDirectoryWindows = "/LoadedBundles/WSA";
	[SerializeField]
	string _manifestFilename = "ABManifest.json";
	[SerializeField]
	string _localMainManifestPath = "/AssetBundles/ABManifest.json";
	/// <summary>
	/// The downloader picks a manifest's JSON key by whether its path contains "Loaded" or
	/// "Failed", so these file names must keep those words and the main manifest path must contain
	/// neither.
	/// </summary>
	[SerializeField]
	string _localLoadedBundleManifestPath = "/AssetBundles/LoadedABManifest.json";
	[SerializeField]
	string _localFailedBundleManifestPath = "/AssetBundles/FailedABManifest.json";
	[SerializeField]
	string _localDownloadedBundlesManifestPath = "/AssetBundles/DownloadedABManifest.json";
	
	[SerializeField]
	string _mainManifestJSONDataKey = "AssetBundles";
	[SerializeField]
	string _loadedBundleManifestJSONDataKey = "LoadedBundles";
	[SerializeField]
	string _failedBundleManifestJSONDataKey = "FailedBundles";
	
	[SerializeField]
	string _bundleUncompressedFlag = "U";

	public static AssetBundlesConfig Instance {
		get {
			// A missing asset leaves _instance null, so the load is retried on every access.
			if (_instance == null) _instance = Resources.Load("Configuration/AssetBundlesConfig") as AssetBundlesConfig;
			return _instance;
		}
	}

	public string CDNLocation {
		get {
			// Example: with the CDN off this yields the streaming assets path followed by
			// /AssetBundles, so the manifest and bundles are read from the app's own files.
			if (_connectToCDN) {
				return _CDNServerURL;
			} 
			else {
				return Application.streamingAssetsPath + _mockCDNLocation;
			}
		}
	}

	/// <summary>
	/// Returns the Android directory regardless of platform; RemoteMainManifestPath builds on the
	/// same field.
	/// </summary>
	public string RemoteBundlesDirectory {
		get { return _remoteDirectoryAndroid; }
	}
	
	public string BundleFileExtension	{
		get { return ".unity3d"; }
	}

	public string BundleUncompressedFlag {
		// Always empty, and assignments are discarded, whatever the serialized flag holds.
		get { return string.Empty; }
		set {}
	}

	public string LocalBundlesDirectory {
		// Each persistent path here is plain concatenation, so the stored relative values must
		// begin with a slash, as "/AssetBundles/LoadedBundles" does.
		get { return Application.persistentDataPath + _localDirectory; }
	}

	public string MainManifestPath {
		get { return Application.persistentDataPath + _localMainManifestPath; }
	}

	public string LoadedBundlesManifestPath {
		get { return Application.persistentDataPath + _localLoadedBundleManifestPath; }
	}

	public string FailedBundlesManifestPath {
		get { return Application.persistentDataPath + _localFailedBundleManifestPath; }
	}
	
	public string DownloadedBundlesManifestPath {
		get { return Application.persistentDataPath + _localDownloadedBundlesManifestPath; }
	}
	
	public bool ConnectToCDN {
		get { return _connectToCDN; }
		set { _connectToCDN = value; }
	}
	
	public string CDNServerURL {
		get { return _CDNServerURL; }
		set { _CDNServerURL = value; }
	}

	public string MockCDNLocation
	{
		get { return _mockCDNLocation; }
		set { _mockCDNLocation = value; }
	}
	
	public string LocalDirectory {
		get { return _localDirectory; }
		set { _localDirectory = value; }
	}
	
	public string RemoteDirectoryAndroid {
		get { return _remoteDirectoryAndroid; }
		set { _remoteDirectoryAndroid = value; }
	}
	
	public string RemoteDirectoryiOS {
		get { return _remoteDirectoryiOS; }
		set { _remoteDirectoryiOS = value; }
	}
	
	public string RemoteMainManifestPath {
		// Relative to CDNLocation, which the downloader prepends: the Android directory, a slash,
		// then the manifest file name.
		get { return _remoteDirectoryAndroid + "/" + _manifestFilename; }
	}
	
	public string LocalMainManifestPath {
		get { return _localMainManifestPath; }
		set { _localMainManifestPath = value; }
	}
	
	public string LocalLoadedBundleManifestPath {
		get { return _localLoadedBundleManifestPath; }
		set { _localLoadedBundleManifestPath = value; }
	}
	
	public string LocalFailedBundleManifestPath {
		get { return _localFailedBundleManifestPath; }
		set { _localFailedBundleManifestPath = value; }
	}
	
	public string MainManifestJSONDataKey {
		get { return _mainManifestJSONDataKey; }
		set { _mainManifestJSONDataKey = value; }
	}

	public string LoadedBundleManifestJSONDataKey {
		get { return _loadedBundleManifestJSONDataKey; }
		set { _loadedBundleManifestJSONDataKey = value; }
	}
	
	public string FailedBundleManifestJSONDataKey {
		get { return _failedBundleManifestJSONDataKey; }
		set { _failedBundleManifestJSONDataKey = value; }
	}
	
	public string ManifestFilename {
		get { return _manifestFilename; }
	}

	public string LocalDownloadedBundlesManifestPath {
		get { return _localDownloadedBundlesManifestPath; }
	}
}
