/*
 * Makes a UI element bob up and down forever, 10 units above its starting anchored Y, taking one
 * second each way with linear easing.
 */
using UnityEngine;
using DG.Tweening;

public class BounceTextBubble : MonoBehaviour {


	private RectTransform thisRectTransform;
	private float originalY;
	void Awake ()
	{
		// set position reference
		thisRectTransform = gameObject.GetComponent<RectTransform> ();
		// The rest height is captured in Awake, before Start begins the tween.
		originalY = thisRectTransform.anchoredPosition.y;
	}

	// Use this for initialization
	void Start ()
	{
		thisRectTransform.DOAnchorPosY(originalY + 10f, 1.0f).SetLoops(-1,LoopType.Yoyo).SetEase(Ease.Linear);
	}
}
