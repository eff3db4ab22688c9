/*
 * Pulses the corners image forever, easing its scale to 0.95 and back, with each leg lasting time
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CornersBounce : MonoBehaviour {

	[SerializeField]
	private Image corners;

	[SerializeField]
	private float time = 1;

	void Start () {
		corners.gameObject.transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), time).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetId("HoldOnTrackEffectBounce");
	}
}
