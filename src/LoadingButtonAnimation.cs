/*
 * Pulses the assigned RectTransform forever between its current scale and 0.85, taking 0.5 s each
 * way, starting in Start.
 */
using UnityEngine;
using DG.Tweening;

public class LoadingButtonAnimation : MonoBehaviour {

	[SerializeField]
	private RectTransform rectTransform;
	// Use this for initialization
	void Start ()
	{
		rectTransform.DOScale (new Vector3 (0.85f, 0.85f, 1f), 0.5f).SetLoops (-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
	}
}
