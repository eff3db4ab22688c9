/*
 * Pulses this object's Image green with DOTween: StartFadeBounceEffect loops it under a shared id,
 * the static StopFadeBounceEffect halts and clears every instance, and FadeInEffect does that
 * before fading this one in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FadeEffect : MonoBehaviour
{
	[SerializeField] private float timeToFade;
	[SerializeField] private float yoyoTime = 0.75f;

	/// <summary>
	/// Every object that has pulsed, kept so the static stop can reset them all.
	/// </summary>
	private static List<GameObject> contentElements = new List<GameObject>();
	private static Color GreenOn = new Color(0, 1, 0, 1);
	private static Color GreenOff = new Color(0, 1, 0, 0);

	private void Start()
	{
		GetComponent<Image>().DOFade(0, 0);
	}

	public void StartFadeBounceEffect()
	{
		if (!contentElements.Contains(gameObject))
		{
			contentElements.Add(gameObject);
		}

		GetComponent<Image>().DOColor(GreenOff, 0);
		GetComponent<Image>().DOColor(GreenOn, yoyoTime).SetLoops(-1, LoopType.Yoyo).SetDelay(timeToFade).SetId("FadeBounceEffect");
	}

	public static void StopFadeBounceEffect()
	{
		DOTween.Kill("FadeBounceEffect");
		DOTween.Kill("FadeInEffect");

		// Destroyed objects compare equal to null in Unity and are pruned before their Image is
		// touched.
		contentElements.RemoveAll(obj => obj == null);
		foreach (GameObject obj in contentElements)
		{
			obj.GetComponent<Image>().color = GreenOff;
		}
	}

	public void FadeInEffect()
	{
		StopFadeBounceEffect();

		GetComponent<Image>().DOColor(GreenOn, yoyoTime).SetId("FadeInEffect");
	}
}
