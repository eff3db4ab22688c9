/*
 * Fades the CanvasGroup from invisible to fully opaque over one second when the object starts.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class instructionsEffect : MonoBehaviour
{
	[SerializeField]
	private CanvasGroup canvasGroup;

	private void Start()
	{
		canvasGroup.alpha = 0f;
		canvasGroup.DOFade(1f, 1f);
	}
}
