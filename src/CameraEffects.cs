/*
 * Spawns effect prefabs as children of this object and clears them together. Each start method
 * keeps a reference to its latest instance; CleanCameraEffects destroys every child and drops both
 * references, and ToggleEffect shows or hides only the camera effect.
 */
using UnityEngine;

public class CameraEffects : MonoBehaviour {
	[SerializeField]
	private GameObject extraParticles;

	private GameObject cameraEffectInstance = null;
	private GameObject extraParticlesInstance = null;

	public void StartCameraEffect(GameObject cameraEffect) {
		if (cameraEffect) {
			cameraEffectInstance = Instantiate (cameraEffect);
			// false keeps the prefab's local position, rotation and scale relative to this object.
			cameraEffectInstance.transform.SetParent(transform, false);
		} else {
			Debug.Log ("No camera effect assigned to this character");
		}
	}

	public void StartLoadModelExtraParticles(){
		extraParticlesInstance = Instantiate (extraParticles);
		extraParticlesInstance.transform.SetParent(transform, false);
	}

	public void CleanCameraEffects() {
		// This removes every child, including ones not started here; Destroy takes effect at frame
		// end, so the loop over the transform is not disturbed.
		foreach (Transform child in transform) {
			Destroy (child.gameObject);
		}
		cameraEffectInstance = null;
		extraParticlesInstance = null;
	}

	public void ToggleEffect(bool enabled) {
        if (cameraEffectInstance != null)
        {
            cameraEffectInstance.gameObject.SetActive(enabled);
        }
    }
}
