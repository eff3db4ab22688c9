// Stand-in for the AR SDK's ARCamera: UpdateTracking puts the camera where the tracker sees the
// found page fill the frame: the page lies in the world XZ plane at y = 0, from (0, 0, 0) to
// (NFTWidth, 0, NFTHeight), its top edge at z = NFTHeight; the camera looks straight down at its
// centre, its up along +z, at the height where the projection's field of view spans the page.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ARCamera : MonoBehaviour
{
	public bool UpdateTracking()
	{
		ARMarker marker = ARController.Instance == null ? null : ARController.Instance.Markers.Find(m => m != null && m.Visible);
		if (marker == null)
		{
			return false;
		}
		float height = marker.NFTHeight / 2f / Mathf.Tan(PluginFunctions.FieldOfView * Mathf.Deg2Rad / 2f);
		transform.position = new Vector3(marker.NFTWidth / 2f, height, marker.NFTHeight / 2f);
		transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
		return true;
	}
}
