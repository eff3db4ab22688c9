/*
 * Fills one achievement row's title, icon, bonus badge and bonus text from an
 * AchievementDefinition, then switches its sprites and icon material between the locked and
 * unlocked look. Initialize has to run before Unlock, because Unlock reads BonusDescription from
 * the stored definition.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementElement : MonoBehaviour
{
	[SerializeField]
	private Text achievementTitle;
	[SerializeField]
	private Text bonusDescription;
	[SerializeField]
	private Image icon;

	[SerializeField]
	private Image background;
	[SerializeField]
	private Sprite backgroundUnlocked;
	[SerializeField]
	private Sprite backgroundLocked;

	[SerializeField]
	private Image bonus;
	[SerializeField]
	private Sprite bonusUnlocked;
	[SerializeField]
	private Sprite bonusLocked;

	[SerializeField]
	private Material lockedMaterial;

    public AchievementDefinition AchievementDefinition { get; protected set; }
	public bool Unlocked { get; protected set;	}

	public void Initialize(AchievementDefinition achievement)
	{
		AchievementDefinition = achievement;
        achievementTitle.text = achievement.Description;
		
		if (achievement.Icon != null)
		{
			icon.sprite = achievement.Icon;
		}

		// The bonus badge is shown only when the achievement has at least one unlockable. The
		// description stays hidden until Unlock(true).
		bonus.gameObject.SetActive(achievement.Unlockables.Length > 0);
        bonusDescription.gameObject.SetActive(false);
		// The localized text is used as a format string, with BonusDescription passed in as
		// argument {0}.
		bonusDescription.text = string.Format(Localization.GetText("You have unlocked"), achievement.BonusDescription);
		gameObject.name = achievement.AchievementId;
    }

	public void Unlock(bool unlocked)
    {
		Unlocked = unlocked;
		
		if (lockedMaterial != null)
		{
			// A null material puts the icon back on the Image's default material. When no
			// lockedMaterial is assigned, the icon's material is left as it is.
			icon.material = unlocked ? null : lockedMaterial;
		}

		background.sprite = unlocked ? backgroundUnlocked : backgroundLocked;

		bonus.sprite = unlocked ? bonusUnlocked : bonusLocked;
        // The bonus text is shown only for an unlocked achievement with a non-empty
        // BonusDescription, so Unlock(false) hides it again.
        bonusDescription.gameObject.SetActive(unlocked && AchievementDefinition.BonusDescription != string.Empty);
	
	}
}
