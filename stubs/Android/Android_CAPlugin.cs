// Stand-in for the C# side of the app's Android plugin (permissions): the device reports API level 29
// and every permission held; a request is granted and reported through PermissionRequestCallback.
using System;

public class Android_CAPlugin
{
	public enum AndroidPermission
	{
		CAMERA,
		MIC,
		GALLERY
	}

	public static readonly Android_CAPlugin instance = new Android_CAPlugin();

	public static event Action<bool> PermissionRequestCallback;

	public static void GrantPermission(AndroidPermission permission)
	{
		UnityEngine.Debug.Log("Android_CAPlugin: " + permission + " granted");
		PermissionRequestCallback?.Invoke(true);
	}

	public int GetAPILevel() { return 29; }
	public bool GetCameraPermission() { return true; }
	public bool GetMicPermission() { return true; }
	public bool GetGalleryPermission() { return true; }
}
