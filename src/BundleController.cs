/*
 * Probes a test URL to decide whether the device is online, records the result in a shared static
 * flag, and when online waits until the downloader component on the same object reports its
 * bundles updated. Awake obtains that downloader and hides the progress bar.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
public class BundleController : MonoBehaviour
{	
	BundleDownloader bundleDownloader;
	#region Bundle download
	public delegate void OnBundleDownloaded(int totalToDownload, int downloaded);
	#endregion 

	#region Bundle connection
	[Header("Connection")]
	[SerializeField]
	string TestConnection;
	[SerializeField]
	float timeOut = 10;
	[SerializeField]
	bool testTimeOutConnection;
	[SerializeField]
	string timeoutTestConnection = "http://www.google.com:81/";
	
	[Space(10)]
	public Slider progressBar;
	#endregion
	
	private void Awake() {
		bundleDownloader = gameObject.GetOrAddComponent<BundleDownloader>();
		
		if (progressBar != null) progressBar.gameObject.SetActive(false);
	}
	public IEnumerator DownloadProcess(OnBundleDownloaded onBundleDownloaded = null)
	{ 
		WWW connection = new WWW((testTimeOutConnection) ? timeoutTestConnection : TestConnection);

		float timer = 0;
		bool failed = false;
		// The timer adds scaled frame time, so with timeOut 10 the probe gives up after about ten
		// seconds of game time and never reads connection.error.
		while (!connection.isDone)
		{
			if (timer > timeOut)
			{
				failed = true;
				break;
			}
			
			timer +=  Time.deltaTime;
			
			yield return null;
		}
		
		if (failed)
		{
			Debug.LogWarningFormat("Time out connection, no Internet connection");
			Utils.internetConnection = false;
		} 
		else if (connection.error == null) 
		{
			Utils.internetConnection = true;
			Debug.LogWarningFormat("Internet Connection established");

			// Only waits for bundleDownloader.assetBundlesUpdated; no download is started here.
			yield return StartCoroutine (DLCInitialization(string.Empty, onBundleDownloaded));
		} 
		else 
		{
			Utils.internetConnection = false;
			Debug.LogWarningFormat("No Internet Connection: {0}", connection.error);
		}
		Debug.Log("DLC Initialization Finished.");
		
		Resources.UnloadUnusedAssets();
	}
	
	void DLDecomp(string bundle) {
		//bundle = name for bundledownloader
		StartCoroutine(DLCInitialization(bundle));
	}
	
	IEnumerator DLCInitialization(string bundle, OnBundleDownloaded onBundleDownloaded = null)
	
	{
		Debug.Log("Downloading bundles.");
		// Polls once per frame; if the downloader never sets the flag, this waits indefinitely.
		while (!bundleDownloader.assetBundlesUpdated)
		{
			yield return null;
		}
		Debug.Log("Downloading finished.");
	}
}
