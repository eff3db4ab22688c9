/*
 * Provides a static image-save entry point, and calling it has no effect.
 */
using UnityEngine;

public class CameraRolliOS : MonoBehaviour
{
	public static void SaveImage(string imagePath)
	{
	}
}
