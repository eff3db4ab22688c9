/*
 * Builds and serves the achievement list. CreateCoreAchievements fills the serialized core list.
 * Initialize then merges that list with the BookAchievements of each book loaded in
 * ColorBooksDatabase, writing the result into achievementList and into AchievementsGroups, whose
 * first group holds the core list and has no book. All lookups search achievementList, so they
 * return nothing until Initialize has run. Unlock listeners subscribe through a static event
 * shared by every instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsDatabase : ScriptableObject
{
	[SerializeField]
	public class AchievementGroup
	{
		public ColorBookDefinition Book;

		public List<AchievementDefinition> Achievements;

		public string BookName;
	}

	public delegate void AchievementUnlockedHandler(AchievementDefinition achievement);

	[SerializeField]
	private List<AchievementDefinition> coreAchievements = new List<AchievementDefinition>();

	[SerializeField]
	private List<AchievementDefinition> achievementList = new List<AchievementDefinition>();

	private static event AchievementUnlockedHandler onAchievementUnlocked;

	public static event AchievementUnlockedHandler OnAchievementUnlocked
	{
		add
		{
			// Removing the handler before adding it means that subscribing the same handler twice
			// still leaves one copy, so it runs once per unlock.
			onAchievementUnlocked -= value;
			onAchievementUnlocked += value;
		}
		remove
		{
			onAchievementUnlocked -= value;
		}
	}

	public List<AchievementDefinition> Achievements
	{
		get
		{
			return achievementList;
		}
	}

	[SerializeField]
	public List<AchievementGroup> AchievementsGroups { get; protected set; }

	public List<AchievementDefinition> GetAchievementsByBook(string bookId)
	{
		return achievementList.FindAll((AchievementDefinition a) => a.BookId == bookId);
	}

	public List<AchievementDefinition> GetCoreAppAchievements()
	{
		// Matches both a null and an empty BookId. Core achievements built by
		// CreateCoreAchievements never set BookId, so they land here.
		return achievementList.FindAll((AchievementDefinition a) => string.IsNullOrEmpty(a.BookId));
	}

	private void OnEnable()
	{
	}

	public void OnDisable()
	{
	}

	public void Initialize()
	{
		Debug.Log("_____AchievementDatabase initialize called____");
		// Only books already loaded by ColorBooksDatabase.LoadBook contribute, so reloading books
		// requires calling this again.
		List<ColorBookDefinition> colorBooks = Director.Instance.ColorBooksDatabase.ColorBooks;
		// Clearing first lets repeated calls rebuild the list instead of appending duplicates.
		achievementList.Clear();
		achievementList.AddRange(coreAchievements);
		AchievementsGroups = new List<AchievementGroup>();
		// The core group keeps a reference to coreAchievements itself, not a copy, so later
		// changes to that list show up in the group.
		AchievementsGroups.Add(new AchievementGroup
		{
			Book = null,
			Achievements = coreAchievements
		});
		for (int i = 0; i < colorBooks.Count; i++)
		{
			ColorBookDefinition colorBookDefinition = colorBooks[i];
			achievementList.AddRange(colorBookDefinition.BookAchievements);
			AchievementGroup achievementGroup = new AchievementGroup();
			achievementGroup.Book = colorBookDefinition;
			achievementGroup.Achievements = colorBookDefinition.BookAchievements;
			achievementGroup.BookName = colorBookDefinition.BookName;
			// Each book needs a non-empty BookAchievements list, because index 0 is written
			// unconditionally. Only that first entry receives the book name.
			achievementGroup.Achievements[0].BookName = colorBookDefinition.BookName;
			AchievementsGroups.Add(achievementGroup);
		}
		for (int j = 0; j < achievementList.Count; j++)
		{
			AchievementDefinition achievementDefinition = achievementList[j];
			// Every achievement's Unlockables must be non-null here. Every unlockable of every
			// achievement, core ones included, ends up flagged premium.
			for (int k = 0; k < achievementDefinition.Unlockables.Length; k++)
			{
				achievementDefinition.Unlockables[k].IsPremium = true;
			}
		}
	}

	public void ClearAchievementList()
	{
		achievementList.Clear();
	}

	public AchievementDefinition GetAchievementById(string id)
	{
		// Returns the first match, so with duplicate ids the core entries win, then the books in
		// load order.
		for (int i = 0; i < Achievements.Count; i++)
		{
			AchievementDefinition achievementDefinition = Achievements[i];
			if (achievementDefinition.AchievementId == id)
			{
				return achievementDefinition;
			}
		}
		return null;
	}

	public void CreateCoreAchievements()
	{
		// Clearing prevents duplicates when this runs more than once.
		coreAchievements.Clear();
		coreAchievements.Add(new AchievementDefinition
		{
			Text = "Completed Tutorial",
			AchievementId = "completedTutorial",
			GameEvent = GameEventType.TutorialCompleted,
			TutorialOnly = true
		});
		coreAchievements.Add(new AchievementDefinition
		{
			Text = "Scanned in a Page",
			AchievementId = "scanFirstPage",
			GameEvent = GameEventType.PageScanned,
			TargetValue = 1,
			TutorialOnly = true
		});
		coreAchievements.Add(new AchievementDefinition
		{
			Text = "Interacted with Character",
			AchievementId = "interactFirstChar",
			GameEvent = GameEventType.CharacterInteraction,
			TutorialOnly = true,
			TargetValue = 1
		});
		coreAchievements.Add(new AchievementDefinition
		{
			Text = "Character Control Tutorial",
			AchievementId = "characterControlTutorial",
			GameEvent = GameEventType.CharacterInteraction,
			TutorialOnly = true,
			TargetValue = 0
		});
		coreAchievements.Add(new AchievementDefinition
		{
			Text = "First Selfie",
			AchievementId = "firstSelfie",
			GameEvent = GameEventType.ScreenshotSaved,
			TutorialOnly = true,
			TargetValue = 1
		});
		int[] pageCounts = new int[5]
		{
			1,
			8,
			16,
			48,
			96
		};
		// Produces ids scan1Pages, scan8Pages, scan16Pages, scan48Pages and scan96Pages, with text
		// such as "Scanned 1 Page" or "Scanned 8 Pages". None of these is TutorialOnly.
		foreach (int pageCount in pageCounts)
		{
			AchievementDefinition achievementDefinition = new AchievementDefinition();
			achievementDefinition.AchievementId = string.Format("scan{0}Pages", pageCount);
			achievementDefinition.GameEvent = GameEventType.PageScanned;
			achievementDefinition.TargetValue = pageCount;
			achievementDefinition.Text = string.Format("Scanned {0} {1}", pageCount, (pageCount > 1) ? "Pages" : "Page");
			coreAchievements.Add(achievementDefinition);
		}
	}
}
