/*
 * Keeps version counts for content packages and writes them as a JSON list, and keeps a list of
 * opened bundles it can unload. Start sets the folder the list is written to, so BuildManifest
 * needs Start to have run first. Each BuildManifest call adds unseen names at version 1, raises
 * the version of names already listed, and then writes the whole list.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

public class BundleTracker : MonoBehaviour {
	[Serializable]
	public class AssetBundleVersionInfo {
		public string Name;
		public int Version;
	}

	private string
	manifestPath = string.Empty;

	[Serializable]
	private class PersistentData {
		public List<AssetBundleVersionInfo> AssetBundles = new List<AssetBundleVersionInfo>();
	}

	private PersistentData persistentData = new PersistentData();

	private List<AssetBundleVersionInfo> AssetBundleData {
		get { return persistentData.AssetBundles; }
		set { persistentData.AssetBundles = value; }
	}

	void Start () {
		manifestPath = Path.Combine(Application.streamingAssetsPath, "AssetBundles/LoadedBundles/Android");
	}

	/// <summary>
	/// An empty list returns before anything is written. A name repeated within one call is raised
	/// once per occurrence: [A, A] on an empty list gives A version 2.
	/// </summary>
	public void BuildManifest(List<string> assets) {

		if (assets.Count == 0)
			return;

		for (int i = 0; i < assets.Count; i++) {
			var asset = AssetBundleData.Find(ab => ab.Name == assets[i]);
			if (asset == null) {
				AssetBundleData.Add(new AssetBundleVersionInfo() { Name = assets[i], Version = 1 });
			} else {
				asset.Version++;
			}
		}

		var path = Path.Combine(manifestPath, AssetBundlesConfig.Instance.ManifestFilename);
		var content = JsonUtility.ToJson(persistentData, true);
		File.WriteAllText(path, content);
		Debug.Log(content);
	}
		
	[Serializable]
	public class Bundle {
		public AssetBundle bundle;
		public string name;

		public Bundle(AssetBundle b, string n) {
			bundle = b;
			name = n;
		}
	}

	[SerializeField]
	private List<Bundle> loadedAssetBundles = new List<Bundle>();

	public List<Bundle> LoadedAssetBundles {
		get {
			return loadedAssetBundles;
		}
	}

	public void UnloadAB(string bundleName) {

		Bundle currBundle = null;
		currBundle = loadedAssetBundles.Find(x => x.name == bundleName);

		if (currBundle != null) {
			// Unload(false) frees the bundle but keeps the objects already loaded from it.
			currBundle.bundle.Unload(false);
			loadedAssetBundles.Remove(currBundle);
			Debug.Log(currBundle.name + " bundle has been unloaded...");
		} else {
			Debug.Log(bundleName + " bundle is not loaded. Aborting...");
		}
	}

	public void UnloadAll() {
		for (int i = 0; i < loadedAssetBundles.Count; i++) {
			loadedAssetBundles[i].bundle.Unload(false);
		}
		loadedAssetBundles.Clear();
	}
}
