// Stand-in for the AR SDK's AROrigin: the scene's AR origin; its base marker is the marker the
// tracker has found.
using UnityEngine;

public class AROrigin : MonoBehaviour
{
	private static AROrigin instance;

	public static AROrigin Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<AROrigin>();
			}
			return instance;
		}
	}

	public ARMarker BaseMarker
	{
		get { return ARController.Instance == null ? null : ARController.Instance.Markers.Find(m => m != null && m.Visible); }
	}
}
