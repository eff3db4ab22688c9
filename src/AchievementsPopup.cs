/*
 * Popup listing the achievements of one group at a time, with previous and next buttons to move
 * between groups. It slides down into place and back out with DOTween. Rows are reused child
 * AchievementElement objects, and the first row is cloned when a group needs more rows. The list
 * refreshes whenever an AchievementUnlocked game event arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class AchievementsPopup : PopupView {
	[SerializeField]
	private RectTransform rectTransform;
	[SerializeField]
	private Button prevButton;
	[SerializeField]
	private Button nextButton;
	[SerializeField]
	private Text currentAchievementsGroupTitle;
	[SerializeField]
	private ScrollRect scroll;
	[SerializeField]
	private Transform content;

	AchievementsDatabase.AchievementGroup currentGroup;

	private float shownPositionY;
	private float hiddenPositionY = 2000f;
	private float speed = 0.5f;

	private List<AchievementElement> achievementList = new List<AchievementElement>();

	void Awake() {
		// Starts off-screen at y 2000, and ShowAnimation slides it to shownPositionY, which stays
		// 0 unless changed.
		transform.localPosition = new Vector3 (0f, hiddenPositionY);
		rectTransform = rectTransform ?? GetComponent<RectTransform> ();
		GameEventManager.OnGameEvent += HandleOnGameEvent;
    }

	void Start() {
		prevButton.onClick.AddListener (() => PreviousAchievementGroup ());
		nextButton.onClick.AddListener (() => NextAchievementGroup ());

		currentGroup = Director.AchievementsDatabase.AchievementsGroups [0];

		UpdateAchievementList ();

		ResetListPosition();

	    // Only in debug builds, tapping the group title unlocks every achievement in the current
	    // group.
	    if (Debug.isDebugBuild) {
		    currentAchievementsGroupTitle.GetOrAddComponent<Button>().onClick.AddListener(() => {
                for (var i = 0; i < currentGroup.Achievements.Count; i++) {
		            Director.UserSettingsManager.UnlockAchievement(currentGroup.Achievements[i]);
		        }
                UpdateAchievementList();
            });
	    }
	}

    private void OnEnable() {
        UpdateAchievementList();
    }

    void OnDisable() {
		GameEventManager.OnGameEvent -= HandleOnGameEvent;
    }

	void HandleOnGameEvent(GameEvent gameEvent) {
		if (gameEvent.Type == GameEventType.AchievementUnlocked) {
			UpdateAchievementList ();
		}
	}

	protected override IEnumerator ShowAnimation() {
		transform.localPosition = new Vector3 (0f, hiddenPositionY);
		yield return rectTransform.DOAnchorPosY (shownPositionY, speed).SetEase (Ease.OutBack).WaitForCompletion ();
		OnShowFinished ();
	}

	protected override IEnumerator CloseAnimation() {
		yield return rectTransform.DOAnchorPosY (hiddenPositionY, speed).SetEase (Ease.InBack).WaitForCompletion ();
		OnCloseFinished ();
	}

	/// <summary>
	/// Wraps to the last group. Groups tied to an unavailable book are skipped by recursing until
	/// an available group or a group without a book is reached.
	/// </summary>
	void PreviousAchievementGroup () {
		var i = Director.AchievementsDatabase.AchievementsGroups.IndexOf (currentGroup);

		if (i - 1 < 0) {
			currentGroup = Director.AchievementsDatabase.AchievementsGroups.Last ();
		} else {
			currentGroup = Director.AchievementsDatabase.AchievementsGroups [i - 1];
		}

		if (currentGroup.Book != null && !Director.AppConfig.GetBookAvailability (currentGroup.Book.BookId))
			PreviousAchievementGroup ();

		LoadAchievementGroup ();
	}

	void NextAchievementGroup () {
		var i = Director.AchievementsDatabase.AchievementsGroups.IndexOf (currentGroup);

		// Wraps to the first group after the last one, with the same book-availability skipping as
		// PreviousAchievementGroup.
		if (i + 1 > Director.AchievementsDatabase.AchievementsGroups.Count - 1) {
			currentGroup = Director.AchievementsDatabase.AchievementsGroups [0];
		} else {
			currentGroup = Director.AchievementsDatabase.AchievementsGroups [i + 1];
		}

		if (currentGroup.Book != null && !Director.AppConfig.GetBookAvailability (currentGroup.Book.BookId))
			NextAchievementGroup ();

		LoadAchievementGroup ();
	}

	void LoadAchievementGroup() {
		currentGroup = currentGroup ?? Director.AchievementsDatabase.AchievementsGroups [0];

		var title = currentGroup.BookName == null ? Localization.GetText ("General") : currentGroup.BookName;
		currentAchievementsGroupTitle.text = title;

		var achievements = currentGroup.Achievements;

		// Reads the existing rows fresh each time, including inactive ones. Row 0 serves as the
		// template for any clones.
		achievementList = new List<AchievementElement> (content.GetComponentsInChildren<AchievementElement> (true));
		
		for (int i = 0; i < achievements.Count; i++) {
			var achievementDef = achievements[i];
		    AchievementElement achievement = null;
			
		    if (i < achievementList.Count) {
		        achievement = achievementList[i];
		    } else {
		        // Example: with 3 existing rows and a group of 5 achievements, rows 3 and 4 are
		        // cloned from row 0.
		        achievement = Instantiate(achievementList[0]);
		        achievement.transform.SetParent(content, false);
                achievementList.Add(achievement);
		    }

		    achievement.gameObject.SetActive(true);
		    achievement.Initialize (achievementDef);
		}

		// Example: with 5 rows and a group of 2, rows 4, 3 and 2 are hidden and renamed "unused",
		// so they can be reused later.
		for (var i = achievementList.Count - 1; i > achievements.Count - 1; i--) {
			achievementList[i].gameObject.SetActive(false);
			achievementList[i].name = "unused";
		}

		UpdateAchievementList ();
	}

	public void UpdateAchievementList() {
        // An empty list means no group has been built yet, so the current group is loaded first.
        if (achievementList.Count == 0) {
			LoadAchievementGroup();
        }

		//showing and hidding those locked or unlocked
		for (int i = 0; i < achievementList.Count; i++) {
			// Each row shows as locked or unlocked depending on whether its achievement id is in
			// the user's unlocked list.
			if (Director.UserSettingsManager.UnlockedAchievements.Contains (achievementList [i].AchievementDefinition.AchievementId)) {
				achievementList [i].Unlock (true);
			} else {
				achievementList [i].Unlock (false);
			}
		}
	}

	public void ResetListPosition() {
		scroll.verticalNormalizedPosition = 1;
	}
}
