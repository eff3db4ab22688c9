/*
 * Slides a UI image in from anchored position (-500, 0) to the position it was placed at, while
 * fading it from transparent to opaque over animationTime. This starts delayTime seconds after
 * Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EffectBook : MonoBehaviour {

	[SerializeField]
	private RectTransform rectTransform;
	[SerializeField]
	private Image image;

	private Vector2 startPosition; 

	[SerializeField]
	private float delayTime = 0.3f; 
	[SerializeField]
	private float animationTime = 1.2f; 

	// Use this for initialization
	void Awake ()
	{
		// The designed position is read before the image is moved away, so it becomes the slide
		// target.
		startPosition = rectTransform.anchoredPosition;
		rectTransform.anchoredPosition = new Vector3 (-500f, 0f);
		image.CrossFadeAlpha (0f, 0.0f, true);
	}

	// Use this for initialization
	void Start ()
	{
		StartCoroutine (Animate ());
	}

	IEnumerator Animate ()
	{
		yield return new WaitForSeconds(delayTime);
		rectTransform.DOAnchorPos(startPosition, animationTime).SetEase(Ease.OutQuart);
		image.CrossFadeAlpha(1f, animationTime, false);
		yield return null;
	}
}
