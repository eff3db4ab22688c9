// Stand-in for the phone's camera feed into the AR SDK: the player (or a test) gives the frame the
// camera sees and names the marker the tracker finds in it; ARRunner runs the tracker each frame.
using UnityEngine;

public static class ARFeed
{
	internal static Texture2D Frame { get; private set; }
	internal static string MarkerName { get; private set; }
	internal static int Version { get; private set; }

	// The camera sees image (rows as Texture2D.LoadImage gives them); the tracker finds the marker
	// whose NFTDataName is markerName (null: none) from the next frame on.
	public static void SetFrame(Texture2D image, string markerName)
	{
		Frame = image;
		MarkerName = markerName;
		Version++;
		ARRunner.Ensure();
	}

	// The tracker loses the marker; the camera keeps its frame.
	public static void Lose()
	{
		MarkerName = null;
	}
}

// Runs the AR controller's frame, on a hidden object kept across scenes.
internal class ARRunner : MonoBehaviour
{
	private static ARRunner runner;

	internal static void Ensure()
	{
		if (runner == null)
		{
			var go = new GameObject("AR tracker");
			go.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(go);
			runner = go.AddComponent<ARRunner>();
		}
	}

	private void Update()
	{
		if (ARController.Instance != null)
		{
			ARController.Instance.Tick();
		}
	}
}
