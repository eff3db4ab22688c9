/*
 * Instantiates the prefab stored in a bundle file under a given pivot and returns whether a model
 * was placed. The bundle comes from the downloaded folder or, when offline without a local copy,
 * from a sample folder under the app's data path. It then reassigns shaders by name, optionally
 * applies a texture, raises a model-loaded event and unloads the bundle while keeping the
 * instance.
 */
using UnityEngine;
using System.IO;

public class BundleLoader : MonoBehaviour {
	BundleTracker tracker;

	public bool LoadBundle(string selectedBundleName, GameObject pivot, bool secondModel = false, Texture2D texture = null, bool scanned = false) {
		// A model reported as already on screen is refused before the empty-name check or any file
		// access.
		if(ModelsHolder.IsCharacterOnScreen(selectedBundleName)){
			return false;
		}
		
		if (string.IsNullOrEmpty(selectedBundleName)) 
		{
			Debug.Log("LoadBundle aborted.  Please select a bundle to load...");
			return false;
		}
		
		//Select Data
		AssetBundlesConfig config = AssetBundlesConfig.Instance;

		// Load AssetBundle from file path
		string assetBundlePath = config.LocalBundlesDirectory + "/" + selectedBundleName + config.BundleFileExtension;
		bool foundBundleLocally = true;
		
		if (!File.Exists(assetBundlePath)) 
		{
			// Online, a missing local file ends the load; offline, clearing foundBundleLocally
			// routes to the fallback path below.
			if (Utils.internetConnection) {
				//bundle doesn't exist anywhere
				Debug.Log("LoadBundle aborted. " + assetBundlePath + " doesn't exist...");
				return false;
			} else {
				foundBundleLocally = false;
				//bundle will be loaded from assets
			}
		}
		
		Object subObject = null;
		
		AssetBundle loadedAssetBundle = null;
		
		if (foundBundleLocally) {
			loadedAssetBundle = AssetBundle.LoadFromFile(assetBundlePath);
		}
		
		// Null also covers a file that exists but cannot be opened, such as a bundle still loaded
		// elsewhere; offline that case tries the fallback too.
		if (loadedAssetBundle == null) 
		{
			if (Utils.internetConnection) {
				Debug.Log("LoadBundle aborted. Verify if a bundle with the same data is currently loaded OR bundle is compressed...");
				return false;
			} else {
				Debug.Log("No internet connection and no downloaded bundles...");
				string streamingAssetsFilePath = Application.dataPath + "/AssetBundles/SampleBundles/Unity5/";
				streamingAssetsFilePath = streamingAssetsFilePath + "Android/";
				streamingAssetsFilePath += selectedBundleName + config.BundleFileExtension;
				
				loadedAssetBundle = AssetBundle.LoadFromFile(streamingAssetsFilePath);
				
				if (loadedAssetBundle == null) {
					Debug.Log("No internet connection detected and no bundle with the name '" + selectedBundleName + "' founded. Verify if the bundle '" + selectedBundleName + "' is in the path: '" + streamingAssetsFilePath + "'");
					return false;
				}
				
			}
		}

		// The asset inside must carry the bundle's own name, since that name is the lookup key.
		subObject = loadedAssetBundle.LoadAsset(selectedBundleName, typeof(Object));

		// Load object from AssetBundle
		if(subObject)
		{
			GameObject loadedObject = Instantiate(subObject) as GameObject;
			loadedObject.name = selectedBundleName;
			loadedObject.transform.SetParent(pivot.transform);
			loadedObject.transform.localPosition = new Vector3(0,0,0);
			// The model sits exactly on the pivot, turned half a turn about its vertical axis.
			loadedObject.transform.localEulerAngles = new Vector3(0,180,0);
			
			if (secondModel) {
				// Requires a ColorModel component on the root whenever secondModel is set.
				loadedObject.GetComponent<ColorModel>().ApplyTexture(texture);
			}
			
			// The true argument includes inactive children, so hidden parts get their shaders
			// reassigned too.
			Component[] renderMeshes = loadedObject.GetComponentsInChildren(typeof(Renderer), true);
			
			for(int i = 0; i < renderMeshes.Length; i++)
			{
				foreach(Material material in renderMeshes[i].GetComponent<Renderer>().materials)
				{
					Shader oldShader = material.shader;
					// Each material's shader is replaced by the one found under the same name at
					// runtime; a failed lookup is only logged.
					material.shader = Shader.Find(oldShader.name);
					if (material.shader == null)
					{
						Debug.Log("Shader with the name " + oldShader.name + " not found. Check if shader exists in the project...");
					}
				}
			}
			
			if (Utils.internetConnection) {
				Debug.Log("Loaded Bundle with internet connection ~> " + assetBundlePath);
			} else {
				Debug.Log("Loaded Bundle without internet connection ~> " + assetBundlePath);
			}
			
			loadedObject.SetActive(true);
			// Scanned loads skip the ModelLoaded event.
			if (!scanned) GameEventManager.Emit(GameEventType.ModelLoaded, loadedObject);
			
		}
		else
		{
			Debug.Log("Failed to load Bundle ~> " + selectedBundleName + ". Check bundle for correct name reference...");
			// The bundle is unloaded on this failure path too, so a later call can open the same
			// file again.
			loadedAssetBundle.Unload(false);
			return false;
		}
		
		//release the bundle, keeping the loaded objects
		loadedAssetBundle.Unload(false);
		return true;
	} //LoadBundle
}
