/*
 * Gives a UI element an optional spin-in entrance and an optional endless pulse, both based on the
 * scale it had in Awake. When delayAppear is above zero, the element is hidden at zero scale.
 * After the delay it grows from 0.2 to its original scale while turning 720 degrees. When bounce
 * is set, it pulses between its original scale and bounceScale times that scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ButtonAnimations : MonoBehaviour {

	[SerializeField] private bool bounce;
	[SerializeField] private float delayAppear;

	[SerializeField]
	private float bounceTime = 0.4f;
	[SerializeField]
	private float bounceScale = 0.93f;
	[SerializeField]
	private float appearTime = 0.4f;


	private RectTransform rectTransform;
	/// <summary>
	/// These hold the scale from Awake, so a non-unit scale is kept by both animations.
	/// </summary>
	float xScale = 0, yScale = 0;

	// Use this for initialization
	void Awake ()
	{
		rectTransform = gameObject.GetComponent <RectTransform> ();
		xScale = rectTransform.localScale.x;
		yScale = rectTransform.localScale.y;
	}

	// Use this for initialization
	void Start ()
	{
		if(delayAppear > 0.0f)
		{
			rectTransform.localScale = new Vector3 (0.0f, 0.0f, 1.0f);
			StartCoroutine (AppearAnimation ());
		}

		if (bounce)
			StartCoroutine (AnimationBounce ());
	}

	IEnumerator AppearAnimation ()
	{
		yield return new WaitForSeconds(delayAppear);
		// rotate 2 times and growing
		rectTransform.localScale = new Vector3 (0.20f, 0.20f, 1.0f);
		rectTransform.DOScale (new Vector3 (xScale, yScale, 1), appearTime).SetEase (Ease.InQuad);
		rectTransform.DOLocalRotate (new Vector3 (0.0f, 0.0f, 720.0f), appearTime, RotateMode.FastBeyond360);
	}

	IEnumerator AnimationBounce ()
	{
		// The extra 0.41 s is just over the default appearTime of 0.4, so by default the pulse
		// starts after the entrance ends. With delayAppear at 0 there is no entrance, and the
		// pulse starts after 0.41 s.
		yield return new WaitForSeconds(delayAppear + 0.410f);
		rectTransform.DOScale (new Vector3 (xScale * bounceScale, yScale * bounceScale, 1), bounceTime).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.InOutSine);
	}
}
