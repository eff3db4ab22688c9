/*
 * Passes an image path to a static method of a Java class. The class handle is created on first
 * use and cached in a static field for later calls.
 */
using UnityEngine;

public class CameraRollAndroid : MonoBehaviour
{
    static AndroidJavaClass galdarixTools;

    static void InitializeAndroidPlugin()
    {
        if (galdarixTools == null)
        {
            galdarixTools = new AndroidJavaClass("com.galdarix.daqritools.GaldarixTools");
        }
    }

    public static void SaveImage(string imagePath)
    {
        if (galdarixTools == null)
        {
            InitializeAndroidPlugin();
        }

        galdarixTools.CallStatic("saveImageInGallery", imagePath);
    }
}
