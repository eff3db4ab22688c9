/*
 * Places a floor and a logo on the tracked page from the base marker's NFT size, then destroys the
 * whole effect 2.5 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PageEffect : MonoBehaviour {
	[SerializeField]
	private Transform floor;

	[SerializeField]
	private Transform logo;

	// Use this for initialization
	void Start () {
		if (floor != null) {
			// Centres the floor on the marker, and the scale follows its height: height 300 gives
			// a scale of 30.
			floor.localPosition = new Vector3 (AROrigin.Instance.BaseMarker.NFTWidth / 2, AROrigin.Instance.BaseMarker.NFTHeight / 2, 0);
			floor.localScale = new Vector3 (AROrigin.Instance.BaseMarker.NFTHeight / 10f, AROrigin.Instance.BaseMarker.NFTHeight / 10f, 0);
		}
		if (logo != null) {
			// The -0.001 z offset keeps the logo just off the floor's plane.
			logo.localPosition = new Vector3 (AROrigin.Instance.BaseMarker.NFTWidth / 2, AROrigin.Instance.BaseMarker.NFTHeight / 2, -0.001f);
			// Dividing by 7 rather than 10 makes the logo larger than the floor; a z scale of 0
			// flattens both.
			logo.localScale = new Vector3 (AROrigin.Instance.BaseMarker.NFTHeight / 7f, AROrigin.Instance.BaseMarker.NFTHeight / 7f, 0);
		}
		StartCoroutine (Autodestroy());
	}

	private IEnumerator Autodestroy() {
		yield return new WaitForSeconds (2.5f);
		Destroy (this.gameObject);
	}
	
}
