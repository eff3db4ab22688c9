/*
 * Queues unlocked achievements and shows them one at a time as a popup panel that scales in and
 * out. OnEnable subscribes to game events, resets the popup to hidden and starts a polling loop.
 * HandleOnGameEvent adds each unlocked achievement to the queue. The loop waits while IsVisible is
 * true, then shows the head of the queue. ShowAchievement sets IsVisible and starts a 3.5 s timer.
 * Hide runs from that timer or from a mouse press, and clears IsVisible only after its scale-out
 * ends, which lets the loop show the next item.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class AchievementUnlockedNotification : MonoBehaviour
{
	public bool IsVisible { get; private set; }
	
	[SerializeField]
	private RectTransform rectTransform;
	[SerializeField]
	private Button bonusButton;
	[SerializeField]
	private Transform panel;

	[SerializeField]
	private Image achievementIcon;
	[SerializeField]
	private Text achievementTitle;
	[SerializeField]
	private Text bonusDescription;
	[SerializeField]
	private ParticleSystem particles;

	private AchievementDefinition currentAchievementShown;

	private List<AchievementDefinition> achievementsQueue = new List<AchievementDefinition>();

	private void OnEnable ()
	{
		Debug.Log ("&&&&& AchievementUnlock OnEnable Called");

		GameEventManager.OnGameEvent += HandleOnGameEvent;

		// Every enable starts from the hidden state. If a popup was cut off by OnDisable while
		// IsVisible was true, resetting it here keeps the loop from waiting forever.
		transform.localScale = Vector3.zero;
		IsVisible = false;
		particles.gameObject.SetActive (false);
		panel.gameObject.SetActive (false);

		StartCoroutine (ShowUnlockedAchievements ());
	}

	private void OnDisable ()
	{
		// This also cancels a pending WaitToHide, so a popup interrupted here is reset only by the
		// next OnEnable.
		StopAllCoroutines ();
		GameEventManager.OnGameEvent -= HandleOnGameEvent;
	}

	private void OnNotificationClicked ()
	{
		if (currentAchievementShown != null)
			CanvasManager.PopupHolder.ShowPrompt (string.Format (Localization.GetText ("Do you want to exit Color Alive 2.0?") + " {0}",
				currentAchievementShown.BonusDescription), CanvasManager.PopupHolder.CloseMessage);
	}

	private void HandleOnGameEvent (GameEvent gameEvent)
	{
		if (gameEvent.Type == GameEventType.AchievementUnlocked) {
			var achievement = gameEvent.Context as AchievementDefinition;
			// An achievement already waiting is not queued twice. One that was already shown and
			// removed can be queued again.
			if (!achievementsQueue.Contains (achievement)) {
				achievementsQueue.Add (achievement);
			}
		} else if (gameEvent.Type == GameEventType.AchievementConfirmed) {
			// This hides only the panel and leaves IsVisible unchanged, so the loop still waits
			// for Hide to finish.
			if (panel != null)
				panel.gameObject.SetActive (false);
		}
	}

	private IEnumerator ShowUnlockedAchievements ()
	{
		while (true) {
			// Visibility is polled every 1.5 s, so the next popup can start up to 1.5 s after the
			// previous scale-out ends.
			while (IsVisible) {
				yield return new WaitForSeconds (1.5f);
			}
				
			if (achievementsQueue.Count > 0) {
				currentAchievementShown = achievementsQueue [0];
				ShowAchievement (achievementsQueue [0]);
				// The head is read before it is removed, so achievements are shown in the order
				// they were unlocked.
				achievementsQueue.RemoveAt (0);
			}
			yield return new WaitForEndOfFrame ();
		}
	}

	private void ShowAchievement (AchievementDefinition achievement)
	{

		if (achievement.Icon != null)
			achievementIcon.sprite = achievement.Icon;

		bonusButton.gameObject.SetActive (achievement.Unlockables.Length > 0);
		achievementTitle.text = achievement.Description;
		// The bonus text is still formatted when the description is empty; it is only hidden.
		bonusDescription.gameObject.SetActive (achievement.BonusDescription != string.Empty);
		bonusDescription.text = string.Format (Localization.GetText ("You have unlocked") + " {0}!",
			Localization.GetText (achievement.BonusDescription));

		IsVisible = true;
		panel.gameObject.SetActive (true);
		// A zero-duration tween snaps the scale to zero, so the 0.5 s grow always starts from
		// nothing.
		rectTransform.DOScale (Vector2.zero, 0f);
		rectTransform.DOScale (Vector3.one, 0.5f).SetEase (Ease.OutBack).OnComplete (() => particles.gameObject.SetActive (true));
	
		// It is started by name so that StopCoroutine("WaitToHide") in OnMouseDown can cancel it.
		StartCoroutine ("WaitToHide");
	}

	private IEnumerator WaitToHide ()
	{
		yield return new WaitForSeconds (3.5f);
		Hide();
	}

	public void OnMouseDown(){
		if (IsVisible){
			StopCoroutine("WaitToHide");
			Hide();
		}
	}

	public void Hide ()
	{
		// IsVisible stays true during the 0.5 s shrink, so the loop cannot show the next
		// achievement over this one.
		rectTransform.DOScale (Vector3.zero, 0.5f).SetEase (Ease.InBack).OnComplete (() => {
			IsVisible = false;
			particles.gameObject.SetActive (false);
			panel.gameObject.SetActive (false);
		});
	}
}
