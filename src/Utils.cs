/*
 * Shared static helpers for the app. They cache book page images downloaded under
 * persistentDataPath, tween the AR camera to a stored rotation for the current screen orientation,
 * load and mirror textures, propagate layers, bucket screen aspect ratios and compare vectors
 * within a tolerance. Shared state lives in Director (orientation, AR camera, image base URL) and
 * in rootDir.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Networking;

public static class Utils
{
	// Controlling External Connections
	public static bool internetConnection = false;

	/// <summary>
	/// Root directory for storing images.
	/// </summary>
	public static string rootDir = Path.Combine(Application.persistentDataPath, "Pages");

    public enum DeviceAspectRatio { ThreeByFour, TwoByThree, NineBySixteen}

    /// <summary>
    /// Needs a CanvasGroup on go. Activating makes it fully visible and lets it take raycasts;
    /// deactivating hides it and lets input pass through.
    /// </summary>
    public static void SetCanvasGroup(GameObject go, bool activate = true) {
		go.GetComponent<CanvasGroup>().alpha = activate ? 1 : 0;
		go.GetComponent<CanvasGroup>().blocksRaycasts = activate;
	}

	/// <summary>
	/// Gives whole seconds since the Unix epoch in UTC, with the fraction truncated by the int
	/// cast.
	/// </summary>
	public static int GetEpochTime()
	{
		DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		return (int)(DateTime.UtcNow - epochStart).TotalSeconds;
	}

	/// <summary>
	/// LoadImage resizes the texture to the image's own dimensions, so width and height only set
	/// the initial allocation.
	/// </summary>
	public static Texture2D LoadTexture(string texturePath,
		int width, int height, TextureFormat format, bool mipmap = false)
	{
		byte[] bytes = System.IO.File.ReadAllBytes(texturePath);
		Texture2D tex = new Texture2D(width, height, format, mipmap);
		tex.LoadImage(bytes);
		return tex;
	}

    /// <summary>
    /// Returns the first front-facing camera in device order, or null when there is none.
    /// </summary>
    public static WebCamDevice? GetFrontCamera() {
        WebCamDevice[] devices = WebCamTexture.devices;
        for (int i = 0; i < devices.Length; i++) {
			if (devices[i].isFrontFacing) {
				return devices[i];
			}
		}
		return null;
    }

	public static void ChangeARCamera(bool immediate = false) {
		ChangeARCameraOrientation(immediate);
	}

    /// <summary>
    /// InitialARCameraRotation is indexed by orientation: 0 LandscapeLeft, 1 PortraitUpsideDown, 2
    /// LandscapeRight, 3 Portrait. Any other orientation, such as face up, leaves the camera
    /// unchanged. Setting immediate gives a zero-length tween instead of a half-second one.
    /// </summary>
    public static void ChangeARCameraOrientation(bool immediate = false) {
        float rotTime = immediate ? 0f : 0.5f;
        
        if (Director.LastScreenOrientation == ScreenOrientation.LandscapeLeft) {
            Director.ARCamera.transform.DOLocalRotate(Director.InitialARCameraRotation[0], rotTime);
        } 
        else if (Director.LastScreenOrientation == ScreenOrientation.PortraitUpsideDown) {
            Director.ARCamera.transform.DOLocalRotate(Director.InitialARCameraRotation[1], rotTime);
        } 
        else if (Director.LastScreenOrientation == ScreenOrientation.LandscapeRight) {
            Director.ARCamera.transform.DOLocalRotate(Director.InitialARCameraRotation[2], rotTime);
        } 
        else if (Director.LastScreenOrientation == ScreenOrientation.Portrait) {
            Director.ARCamera.transform.DOLocalRotate(Director.InitialARCameraRotation[3], rotTime);
        }
    }

	public static void AddScannedCharacterToCanvas(string charName, Texture2D charImage, GameObject pivot) {
		Debug.LogFormat("<color=yellow>Utils.AddScannedCharacterToCanvas</color> This is doing absolutely nothing. Check calls");
	}

	public static Texture2D GetCharacterTextureFromButton(string charName) {
		Debug.LogFormat("<color=yellow>Utils.GetCharacterTextureFromButton</color> This is doing absolutely nothing. Check calls");
		return null;
	}

	/// <summary>
	/// Mirrors horizontally by moving pixel (i, j) to (width - i - 1, j); on a 4-wide texture,
	/// column 0 lands in column 3. Apply uploads the pixels once, after the whole loop. The
	/// original must be CPU-readable for GetPixel.
	/// </summary>
	public static Texture2D FlipTexture(Texture2D original)
	{
		Texture2D flipped = new Texture2D(original.width, original.height);

		int xN = original.width;
		int yN = original.height;

		for (int i = 0; i < xN; i++)
		{
			for (int j = 0; j < yN; j++)
			{
				flipped.SetPixel(xN - i - 1, j, original.GetPixel(i, j));
			}
		}
		flipped.Apply();

		return flipped;
	}

	/// <summary>
	/// Works depth-first: sets the layer on obj, then on every descendant.
	/// </summary>
	public static void SetLayerRecursively(GameObject obj, int newLayer)
{
    if (null == obj)
    {
        return;
    }
    
    obj.layer = newLayer;
    
    foreach (Transform child in obj.transform)
    {
        if (null == child)
        {
            continue;
        }
        SetLayerRecursively(child.gameObject, newLayer);
    }
}
    
	/// <summary>
	/// Checks the cache first: if the file already exists, no request is made and onDownloadSucceed
	/// gets the local path at once. basicRoute is joined to rootDir and to the base URL by plain
	/// concatenation, so it must carry its own separators. A download error calls onDownloadFail
	/// and never onDownloadSucceed. On success the image is re-encoded as PNG before it is written,
	/// whatever its source format.
	/// </summary>
	public static IEnumerator DownloadImage(string basicRoute, string filename, Action<string> onDownloadSucceed, Action onDownloadFail = null)
    {
		// CHECK AND CREATE LOCAL DIRS
		string directory = rootDir + basicRoute;
		string filepath = Path.Combine(directory, filename);
		if (!Directory.Exists(directory)) {
			Directory.CreateDirectory(directory);
		}

		if (!File.Exists(filepath)) {
			string url = Director.BookImagesURL + basicRoute + filename;
			Debug.Log(url);

			WWW www = new WWW(url);

			yield return www;
			if (!string.IsNullOrEmpty(www.error)) {
				Debug.LogErrorFormat("Error downloading image {0}: {1}", www.error, url);
				www.Dispose();
				if (onDownloadFail != null) onDownloadFail();
				yield break;
			}

			// Checked again because the request spans several frames before the write.
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			File.WriteAllBytes(filepath, www.texture.EncodeToPNG());

			www.Dispose();
			www = null;
		}

		if (onDownloadSucceed != null) {
			onDownloadSucceed(filepath);
		}
	}
    
    /// <summary>
    /// Buckets width/height. A ratio of 0.75 or more is ThreeByFour, 0.6 up to 0.75 is TwoByThree,
    /// 0.5625 up to 0.6 is NineBySixteen, and anything narrower falls back to TwoByThree. A
    /// 1080x1920 screen gives 0.5625, so NineBySixteen; any landscape screen exceeds 1, so
    /// ThreeByFour.
    /// </summary>
    public static DeviceAspectRatio GetDeviceAspectRatio () {
        float aspectRatio = (float)Screen.width / Screen.height;
        if (aspectRatio >= 3f / 4f) {
            return DeviceAspectRatio.ThreeByFour;
        } else if (aspectRatio >= 0.6f) {
            return DeviceAspectRatio.TwoByThree;
        } else if (aspectRatio >= 9f / 16f) {
            return DeviceAspectRatio.NineBySixteen;
        } else {
            return DeviceAspectRatio.TwoByThree;
        }
    }

	/// <summary>
	/// Compares squared distance, so limit is a squared tolerance: a limit of 0.01 accepts points
	/// up to 0.1 apart.
	/// </summary>
	public static bool V3Equal(Vector3 a, Vector3 b, float limit) {
		float sqrDistance = Vector3.SqrMagnitude(a - b);
		return sqrDistance < limit;
	}

	/// <summary>
	/// Applies a separate tolerance to each axis, and both bounds are inclusive.
	/// </summary>
	public static bool V2Equal(Vector2 a, Vector2 b, float xLimit, float yLimit) {
		float xDiff = Mathf.Abs(a.x - b.x);
        float yDiff = Mathf.Abs(a.y - b.y);
		
        Debug.LogError("Poop: XDiff: " + xDiff + " " + "YDiff: " + yDiff);
        return xDiff <= xLimit && yDiff <= yLimit;
	}
}
