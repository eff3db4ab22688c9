/*
 * Slides a title image in from anchored position (-400, 400) to the position it was placed at,
 * fading it from transparent to opaque over effectTime. This starts delayTime seconds after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EffectBrandTitle : MonoBehaviour {

	[SerializeField]
	private RectTransform rectTransform;
	[SerializeField]
	private Image image;

	private Vector2 startPosition; 

	[SerializeField]
	private float delayTime = 0.3f; 
	[SerializeField]
	private float effectTime = 1.2f; 

	// Use this for initialization
	void Awake ()
	{
		startPosition = rectTransform.anchoredPosition;
		rectTransform.anchoredPosition = new Vector3 (-400f, 400f);
		// A zero-duration fade that ignores time scale makes the image invisible right away,
		// before the first frame is drawn.
		image.CrossFadeAlpha (0f, 0.0f, true);
	}

	// Use this for initialization
	void Start ()
	{
		StartCoroutine (AnimateTitle ());
	}

	IEnumerator AnimateTitle ()
	{
		yield return new WaitForSeconds(delayTime);
		rectTransform.DOAnchorPos(startPosition, effectTime).SetEase(Ease.OutQuart);
		image.CrossFadeAlpha(1f, effectTime, false);
	}
}
