/*
 * Fades an image to transparent and back over one second each way, forever, easing in and out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RecordFrameAlphaEffect : MonoBehaviour {
    [SerializeField] private Image image;

	void Start () {
	    image.DOFade(0, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
	}
}
