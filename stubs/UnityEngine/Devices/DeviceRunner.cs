// Stand-in machinery (no Unity counterpart): the hidden per-frame runner of the device and camera stand-ins.
// Update sends OnMouseDown/OnMouseUp for touches on colliders; LateUpdate ages the one-frame input
// (touch phases, key presses).
namespace UnityEngine.StandIn
{
	public class DeviceRunner : MonoBehaviour
	{
		static DeviceRunner instance;
		GameObject pressed;

		internal static void Ensure()
		{
			if (instance == null)
			{
				GameObject go = new GameObject("~DeviceRunner");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				instance = go.AddComponent<DeviceRunner>();
			}
		}

		// The collider under the first touch, from the front-most camera that sees one.
		static GameObject Under(Vector3 screen)
		{
			Camera[] cams = Camera.allCameras;
			for (int i = cams.Length - 1; i >= 0; i--)
			{
				RaycastHit hit;
				if (cams[i].pixelRect.Contains(screen) && Physics.Raycast(cams[i].ScreenPointToRay(screen), out hit, Mathf.Infinity, cams[i].cullingMask))
				{
					return hit.collider.gameObject;
				}
			}
			return null;
		}

		void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				pressed = Under(Input.mousePosition);
				if (pressed != null)
				{
					pressed.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
				}
			}
			if (Input.GetMouseButtonUp(0) && pressed != null)
			{
				pressed.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
				pressed = null;
			}
		}

		void LateUpdate()
		{
			Input.EndFrame();
		}
	}
}
