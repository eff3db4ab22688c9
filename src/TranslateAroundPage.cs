/*
 * Moves this object around four fixed page corners forever, taking one linear second per edge with
 * DOTween. MoveFlare tweens to corner i and calls itself from the completion callback, and index 4
 * wraps back to corner 0.
 */
using UnityEngine;
using DG.Tweening;

public class TranslateAroundPage : MonoBehaviour {
	[Range(0,2)]
	[SerializeField] private int startCorner;

	private Vector3[] corners = {new Vector3 (63.5f, 0f, -87.5f), new Vector3 (-63.5f, 0f, -87.5f), new Vector3 (-63.5f, 0f, 87.5f), new Vector3 (63.5f, 0f, 87.5f)};

	// Use this for initialization
	void Start () {
		this.transform.localPosition = corners [startCorner];
		this.transform.gameObject.SetActive (true);
		// Starts toward the next corner, e.g. startCorner 2 moves first to corner 3.
		this.MoveFlare (startCorner + 1);
	}

	private void MoveFlare (int i) {
		if (i <= 3) {
			this.transform.DOLocalMove (corners [i], 1f).SetEase (Ease.Linear).OnComplete (() => {
				MoveFlare (i + 1);
			});
		} else {
			this.MoveFlare (0);
		}
	}

}
