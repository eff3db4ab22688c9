using UnityEngine;
using DG.Tweening;

public class RemoveClimbingPlant : MonoBehaviour {
	// Use this for initialization
	void Start () {
	    // After 2 seconds, shrinks X and Z to zero and Y to half over 1.2 seconds.
	    transform.DOScale(new Vector3(0, 0.5f, 0), 1.2f).SetDelay(2);
	}
}
