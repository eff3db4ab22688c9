/*
 * Moves the logo 300 units left and up in Awake, then after one second tweens it back to its
 * original anchored position while fading its image in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MainScreenAnimations : MonoBehaviour {

	#region Variables

	[SerializeField]
	private RectTransform logo;	
	[SerializeField]
	private Image logoImage;

	private Vector2 originalPositionLogo;

	#endregion
	#region Unity API

	private void Awake()
	{
		originalPositionLogo = logo.anchoredPosition;
		// Done in Awake so the logo is already offset before the first frame is drawn; the
		// original position is kept for the tween back.
		logo.anchoredPosition = originalPositionLogo + new Vector2(-300, 300);
	}

	private void Start()
	{
		StartCoroutine(TriggerAnimations());
	}

	private IEnumerator TriggerAnimations()
	{
		yield return new WaitForSeconds(1f);

		// Only the move and the fade start here; both take one second and run at the same time.
		logo.DOAnchorPos(originalPositionLogo, 1f).SetEase(Ease.OutCubic);
		logoImage.DOFade(1f, 1f).SetEase(Ease.InSine);
	}
	#endregion
}
