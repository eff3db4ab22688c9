using UnityEngine;

public class TouchTest : MonoBehaviour {

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private bool world3D;

	/// <summary>
	/// Logs the name of the nearest Animator above whatever the click hits, if there is one.
	/// </summary>
	void Update () {
		if (Input.GetMouseButtonDown(0))
		{
			Ray r = cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(r, out hit))
			{
				Animator target = hit.collider.gameObject.GetComponentInParent<Animator>();
				if (target != null)
				{
					Debug.LogError("Nombre: " + target.name);
				}
			}
		}
	}
}
