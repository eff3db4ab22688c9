/*
 * Replaces the Button's built-in transition with a press animation. On click, it plays the button
 * sound when playSound is set, then scales the object to 95% and back in two 0.1 s yoyo loops.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class EvmevanButton : Vuetton
{
	[SerializeField]
	protected Button button;

	private Vector3 prevScale;

	[SerializeField]
	protected bool playSound = true;

	private void Start()
	{
		button = (button != null ? button : GetComponent<Button>());
		button.transition = Selectable.Transition.None;
		prevScale = transform.localScale;
	}

	public override void OnPointerClick(PointerEventData pData)
	{
		OnButtonClicked();
	}

	private void OnButtonClicked()
	{
		if (playSound)
		{
			Director.SoundManager.PlayButton();
		}
		gameObject.transform.DOScale(transform.localScale * 0.95f, 0.1f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear)
			.OnStart(delegate
			{
				// The button is made non-interactable and the base class's click action runs once,
				// both when the tween starts.
				button.interactable = false;
				if (_onPointerClickAction != null)
				{
					_onPointerClickAction();
				}
			})
			.OnComplete(delegate
			{
				// Restores the scale captured in Start and re-enables the button.
				transform.localScale = prevScale;
				button.interactable = true;
			});
	}
}
