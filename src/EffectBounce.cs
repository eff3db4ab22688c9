/*
 * On enable, waits delayTime and then starts an endless pulse between unit scale and scale. The
 * pulse tween carries the id "EffectBounce" so KillAnimation can stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EffectBounce : MonoBehaviour {

	[SerializeField]
	private float bounceTime = 0.50f;
	[SerializeField]
	private float delayTime = 1.2f;
	[SerializeField]
	private float scale = 0.90f;

	protected RectTransform rt;
	private bool isActive = false;

	// Use this for initialization
	void Awake ()
	{
		rt = GetComponent <RectTransform> ();
	}

	void OnEnable ()
	{
		// isActive keeps a re-enable from starting a second pulse while one is already running.
		if (!isActive) {
			rt.DOScale (Vector3.one, 0f);
			StartCoroutine ("Animate", delayTime);
		}
	}

	IEnumerator Animate (float delay)
	{
		yield return new WaitForSeconds (delay);
		rt.DOScale (new Vector3 (scale, scale, 1), bounceTime).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.InOutQuad).SetId("EffectBounce");
		isActive = true;
	}

	public void KillAnimation ()
	{
		StopCoroutine ("Animate");
		// Killing by id stops every tween with this id, including pulses started by other
		// EffectBounce objects.
		DOTween.Kill ("EffectBounce");
		isActive = false;
	}
}
