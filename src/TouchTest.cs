using UnityEngine;

public class TouchTest : MonoBehaviour {

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private bool world3D;

	/// <summary>
	/// Logs the name of the nearest Animator above whatever the click hits. A collider with no
	/// Animator parent throws here.
	/// </summary>
	void Update () {
		if (Input.GetMouseButtonDown(0))
		{
			Ray r = cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(r, out hit))
			{
				GameObject target = hit.collider.gameObject.GetComponentInParent<Animator>().gameObject;	
				Debug.LogError("Nombre: " + target.name);
			}
		}
	}
}
