/*
 * Slides the element from anchored position (-400, -400) back to its designed position over 1.2 s
 * with OutQuart easing, starting delayTime seconds after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EffectBottomPanel : MonoBehaviour {

	RectTransform rectTransform;
	Vector2 startPosition; 

	[SerializeField]
	private float delayTime = 0.3f; 

	// Use this for initialization
	void Awake ()
	{
		rectTransform = GetComponent <RectTransform> ();
		// The designed position is stored before the offset is applied, so it is where the slide
		// ends.
		startPosition = rectTransform.anchoredPosition;
		rectTransform.anchoredPosition = new Vector3 (-400f, -400f);
	}

	// Use this for initialization
	void Start ()
	{
		StartCoroutine (AnimatePanel ());
	}

	IEnumerator AnimatePanel ()
	{
		yield return new WaitForSeconds(delayTime);
		rectTransform.DOAnchorPos(startPosition, 1.2f).SetEase(Ease.OutQuart);
	}
}
