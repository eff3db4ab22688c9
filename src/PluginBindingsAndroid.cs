using UnityEngine;
#if UNITY_ANDROID

/// <summary>
/// Creates a bridge to the native functionalities that the Android plugin offers.
/// </summary>
public class PluginBindingsAndroid
{
    private static AndroidJavaObject galdarixShare;

    /// <summary>
    /// Gets the path to the streaming assets folder.
    /// </summary>
    /// <value>The path to the streaming assets folder.</value>
    public string StreamingAssetsPath
    {
        get { return Application.streamingAssetsPath; }
    }

    /// <summary>
    /// Gets the path to the folder used for caching data by the native plugin.
    /// </summary>
    /// <value>The path to the native cache.</value>
    public string ApplicationCachePath
    {
        get { return Application.persistentDataPath; }
    }

    /// <summary>
    /// Initializes the Android plugin to make it usable.
    /// </summary>
    private static void InitializeAndroidPlugin()
    {
        if (galdarixShare == null)
        {
            galdarixShare = new AndroidJavaObject(@"com.galdarix.daqrishare.GaldarixSharePanel");
        }
    }

    /// <summary>
    /// Determines whether the printing facilities are available on the device.
    /// </summary>
    /// <returns><c>true</c>, if printing is available, <c>false</c> otherwise.</returns>
    public bool PrintingIsAvailable()
    {
        if (galdarixShare == null)
        {
            InitializeAndroidPlugin();
        }

		return galdarixShare.Call<bool>("isPrintAvailable");
    }

    /// <summary>
    /// Prints the image located on the specified path.
    /// </summary>
    /// <param name="imagePath">Image path.</param>
    public void PrintImage(string imagePath)
    {
        if (galdarixShare == null)
        {
            InitializeAndroidPlugin();
        }

        galdarixShare.Call("printImage", imagePath);
    }
}
#endif
