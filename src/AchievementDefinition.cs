using System;
using UnityEngine;

[Serializable]
public class AchievementDefinition
{
	public string Text;

	public string AchievementId;

	public GameEventType GameEvent;

	public string BookId;

	public string BookName;

	public int TargetValue;

	public bool TutorialOnly;

	public EvmevanAsset[] Unlockables;

	public Sprite Icon;

	public string Description
	{
		get
		{
			// "{0}" becomes TargetValue and "{n}" becomes the book's name. The book lookup only
			// runs when BookId is set, and a book that is not loaded returns null from
			// GetColorBookById, which drops "{n}".
			string text = Localization.GetText(Text).Replace("{0}", TargetValue.ToString());
			if (!string.IsNullOrEmpty(BookId))
			{
				text = text.Replace("{n}", Director.Instance.SimpleColorBooksDatabase.GetColorBookById(BookId)?.BookName);
			}
			return text;
		}
	}

	public string BonusDescription
	{
		get
		{
			if (Unlockables == null || Unlockables.Length == 0)
			{
				return string.Empty;
			}
			// Only the first unlockable decides the label. The comparison matches exact types, so
			// subclasses fall through to "Unknown".
			if (Unlockables[0].GetType() == typeof(BackgroundDefinition))
			{
				return Localization.GetText("a new Background");
			}
			if (Unlockables[0].GetType() == typeof(ParticleEffectDefinition))
			{
				return Localization.GetText("a new Effect");
			}
			if (Unlockables[0].GetType() == typeof(PhotoFilterDefinition))
			{
				return Localization.GetText("a new Photo Filter");
			}
			return "Unknown";
		}
	}
}
