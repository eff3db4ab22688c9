/*
 * Keeps the player's progress record in memory, loads it from PlayerPrefs as JSON in Initialize,
 * and writes it back after each change. HandleOnGameEvent routes game events to handlers: page
 * scans, character interactions, tutorial completion and explicit save requests. Those handlers
 * record ids, then test every matching achievement definition. UnlockAchievement records an
 * achievement once, unlocks the backgrounds, particle effects and filters it carries, emits
 * AchievementUnlocked and saves. The properties return the record's own lists, so edits made
 * through them persist only at the next save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UserSettingsManager
{
    public const string USER_SETTINGS_KEY = "UserSettings";

    /// <summary>
    /// These getters hand out the current record's lists. Loading or ClearAllData replaces the
    /// record, so a list held across that points at the old one.
    /// </summary>
    public List<string> UnlockedBooks
    {
        get { return userSettings.UnlockedBooks; }
    }

    public List<string> UnlockedParticles
    {
        get { return userSettings.UnlockedParticles; }
    }

    public List<string> UnlockedBackgrounds
    {
        get { return userSettings.UnlockedBackgrounds; }
    }

    public List<string> UnlockedAchievements
    {
        get { return userSettings.UnlockedAchievements; }
    }

    public List<string> UnlockedPages
    {
        get { return userSettings.UnlockedPages; }
    }

    public List<string> UnlockedFilters
    {
        get { return userSettings.UnlockedFilters; }
    }

    public  List<string> ScannedPages
    {
        get { return userSettings.ScannedPages; }
    }
    
    public List<string> CharactersInteracted
    {
        get { return userSettings.CharactersInteracted; }
    }

    public string LastBookSelected
    {
        get { return userSettings.LastBookSelected; }
        set { userSettings.LastBookSelected = value; }
    }

    public bool FirstTimeUserExperience
    {
        get { return userSettings.FirstTimeUserExperience; }
        set { userSettings.FirstTimeUserExperience = value; }
    }

    public bool[] CompletedTutorials
    {
        get { return userSettings.CompletedTutorials; }
    }

    public bool InitialDownloadComplete 
    {
        get { return userSettings.InitialDownloadComplete; }
        set { userSettings.InitialDownloadComplete = value; }
    }

    /// <summary>
    /// Starts as an empty record, and keeps it if loading throws.
    /// </summary>
    [SerializeField]
    private UserSettings userSettings = new UserSettings();

    /// <summary>
    /// Initializes the User Settings. Get data stored in persistent storage.
    /// </summary>
    public void Initialize()
    {
        GameEventManager.OnGameEvent += HandleOnGameEvent;

        LoadUserData();
        // Cleared after loading, so every session starts with no book selected even though the
        // value is stored.
        userSettings.LastBookSelected = null;
    }

    void OnDestroy()
    {
        GameEventManager.OnGameEvent -= HandleOnGameEvent;
    }

    /// <summary>
    /// Character interactions count only while the Play view is shown and the context is a
    /// ColorModel. A skipped tutorial is treated like a save request and only persists the record.
    /// </summary>
    private void HandleOnGameEvent(GameEvent gameEvent)
    {
        if (gameEvent.Type == GameEventType.PageScanned)
        { 
            HandleOnPageScanned(gameEvent.Context as ColorPageDefinition);
        }
        else if (gameEvent.Type == GameEventType.CharacterInteraction)
        {
            if (CanvasManager.CurrentView.ViewId == Views.Play)
            {
                ColorModel model = gameEvent.Context as ColorModel;
                if (model != null)
                {
                    HandleOnCharacterInteraction(gameEvent.Context as ColorModel);
                }
            }

        }
        else if(gameEvent.Type == GameEventType.TutorialCompleted)
        {
            HandleOnTutorialCompleted();
        }
        else if (gameEvent.Type == GameEventType.TutorialSkipped || gameEvent.Type == GameEventType.SaveUserData)
        {
            HandleOnSaveUserData();
        }
    }

    /// <summary>
    /// Load data stored in persistent storage
    /// </summary>
    private void LoadUserData()
    {
        try
        {
            // Falls back to an empty record when the stored JSON yields null, so userSettings is
            // never left null by a load.
            userSettings = GetObject<UserSettings>(USER_SETTINGS_KEY) ?? new UserSettings();
            string parsedData = JsonUtility.ToJson(userSettings);
            Debug.LogFormat("User data loaded: {0}", parsedData);
        }
        catch (Exception ex)
        {
            Debug.LogErrorFormat("Error loading user data. {0}: {1}", ex.GetType().Name, ex.Message);
        }
    }

    /// <summary>
    /// Save the user data in persistent storage
    /// </summary>
    private void SaveUserData()
    {
        // SetValue also calls PlayerPrefs.Save, so every save reaches storage at once.
        string parsedData = JsonUtility.ToJson(userSettings);
        SetValue(USER_SETTINGS_KEY, parsedData);

        Debug.LogFormat("User data saved: {0}", parsedData);
    }

    /// <summary>
    /// Gets the id of the unlocked book and stores it.
    /// </summary>
    /// <param name="book">Book to unlock.</param>
    public void UnlockBook(ColorBookDefinition book)
    {
        // Adds unique returns true if the book sent as parameter did not belong to the book list
        if (Extended.AddUnique(userSettings.UnlockedBooks, book.BookId))
        {
            // Only a first unlock reaches here. The book's free coloured model is then saved under
            // its BundleFilename as both name and id. This is skipped when that page is already in
            // ScannedPages, because SaveColorModel would overwrite the entry with that id.
            string id = book.FreeColoredModel.BundleFilename;
            
            if (!Director.UserSettingsManager.ScannedPages.Contains(id))
            {
                Director.SavedModelsManager.SaveColorModel(id,id, book.FreeColoredModelTexture);
            }
            SaveUserData();
        }
        else
        {
            Debug.LogFormat("UserSetting: Book {0} already unlocked", book.BookId);
        }
    }

    /// <summary>
    /// Only the first achievement tied to TutorialCompleted is unlocked.
    /// </summary>
    void HandleOnTutorialCompleted()
    {
        for (int i = 0; i < Director.AchievementsDatabase.Achievements.Count; i++)
        {
            AchievementDefinition achievement = Director.AchievementsDatabase.Achievements[i];
            if (achievement.GameEvent == GameEventType.TutorialCompleted)
            {
                UnlockAchievement(achievement);
                break;
            }
        }
    }

    void HandleOnSaveUserData()
    {
        SaveUserData();
    }

    /// <summary>
    /// On the FTUE view, a scan unlocks only the first tutorial-only scan achievement and records
    /// nothing. Elsewhere the page is recorded once, and amount achievements unlock when the
    /// scanned count reaches their TargetValue. For example, with 3 pages scanned, targets 1 and 3
    /// unlock and 5 waits. Re-testing achievements that are already unlocked on every scan costs
    /// nothing, because UnlockAchievement returns early for them.
    /// </summary>
    void HandleOnPageScanned(ColorPageDefinition page)
    {
        if (CanvasManager.CurrentView.ViewId == Views.FTUE)
        {
            AchievementDefinition achievement = Director.AchievementsDatabase.Achievements.Find(a => a.GameEvent == GameEventType.PageScanned && a.TutorialOnly);
            if (achievement != null)
            {
                UnlockAchievement(achievement);
            }
        }
        else
        {
            Extended.AddUnique(userSettings.ScannedPages, page.BundleFilename);
            Debug.Log(" user scaned count " + userSettings.ScannedPages.Count);
            SaveUserData();
            
            //Check all achievements of type PageScanned
            List<AchievementDefinition> scanAchievements = Director.AchievementsDatabase.Achievements.FindAll(a => a.GameEvent == GameEventType.PageScanned);

            //Check Achievements by amount
            List<AchievementDefinition> scanAchievementsByAmount = scanAchievements.FindAll(a => a.TargetValue > 0 && string.IsNullOrEmpty(a.BookId) && !a.TutorialOnly);

            //Unlock achievements by amount of page scanned
            for (int i = 0; i < scanAchievementsByAmount.Count; i++)
            {   
                AchievementDefinition achievement = scanAchievementsByAmount[i];
                if (userSettings.ScannedPages.Count >= achievement.TargetValue)
                {
                    UnlockAchievement(achievement);
                }
            }

            //Check Achievements by book
            List<AchievementDefinition> scanAchievementsByBook = scanAchievements.FindAll(a => a.BookId == page.BookId);

            //Check if all pages have been scanned
            List<ColorPageDefinition> bookPages = Director.Instance.ColorBooksDatabase.GetBookPages(page.BookId);
            // Stays true when GetBookPages returns null or no pages, so a TargetValue 0
            // achievement for such a book unlocks on any scan of it.
            bool bookCompleted = true;

            if (bookPages != null && bookPages.Count > 0)
            {
                for (int i = 0; i < bookPages.Count; i++)
                {
                    if (!userSettings.ScannedPages.Contains(bookPages[i].BundleFilename))
                    {
                        bookCompleted = false;
                        break;
                    }
                }
            }

            //Unlock achievements

            for (int i = 0; i < scanAchievementsByBook.Count; i++)
            {
                AchievementDefinition achievement = scanAchievementsByBook[i];

                //Unlock achievement if it's the first page scanned and target value is 1
                if (achievement.TargetValue == 1)
                {
                    UnlockAchievement(achievement);
                }
                //Unlock achievement if it's a complete book and target value is 0
                else if (achievement.TargetValue == 0 && bookCompleted)
                {
                    UnlockAchievement(achievement);
                }
            }
        }
    }

    /// <summary>
    /// Follows the scan flow, keyed by ColorModelId. A model without a linked page gets one looked
    /// up by its id and stored on the model. If no page is found, the interaction is not recorded.
    /// </summary>
    void HandleOnCharacterInteraction(ColorModel colorModel)
    {
        if (CanvasManager.CurrentView.ViewId == Views.FTUE)
        {
            AchievementDefinition achievement = Director.AchievementsDatabase.Achievements.Find(a => a.GameEvent == GameEventType.CharacterInteraction && a.TutorialOnly);
            if (achievement != null)
            {
                UnlockAchievement(achievement);
            }
        }
        else
        {

            if (colorModel.ColorPageDefinition == null)
            {
                colorModel.ColorPageDefinition = Director.Instance.ColorBooksDatabase.GetPageByBundleFilename(colorModel.ColorModelId);

                if (colorModel.ColorPageDefinition == null)
                {
                    Debug.LogWarningFormat("UserSettingsManager:: Loaded model {0} doesn't have a linked color page.", colorModel);
                    return;
                }
            }

            Extended.AddUnique(userSettings.CharactersInteracted, colorModel.ColorModelId);
            SaveUserData();

            List<AchievementDefinition> interactionAchievements = Director.AchievementsDatabase.Achievements.FindAll(a => a.GameEvent == GameEventType.CharacterInteraction);
            Debug.Log(" interactionAchievements count = " + interactionAchievements.Count);
            foreach (AchievementDefinition interactionAchievement in interactionAchievements)
            {
                Debug.Log(" cinteractionAchievements = " + interactionAchievement.Text);
            }
            
            //Check Achievements by amount
            List<AchievementDefinition> interactAchievementsByAmount = interactionAchievements.FindAll(a => a.TargetValue > 0 && string.IsNullOrEmpty(a.BookId) && !a.TutorialOnly);
            Debug.Log(" interactAchievementsByAmount count = " + interactAchievementsByAmount.Count);

            //Unlock achievements by amount of characters interacted
            for (int i = 0; i < interactAchievementsByAmount.Count; i++)
            {
                AchievementDefinition achievement = interactAchievementsByAmount[i];
                if (userSettings.CharactersInteracted.Count >= achievement.TargetValue)
                {
                    UnlockAchievement(achievement);
                }
            }

            //Check Achievements by book
            List<AchievementDefinition> interactAchievementsByBook = interactionAchievements.FindAll(a => a.BookId == colorModel.ColorPageDefinition.BookId);
            Debug.Log(" interactAchievementsByBook count = " + interactAchievementsByBook.Count);
            
            //Check if all characters of the book have been interacted
            List<ColorPageDefinition> bookPages = Director.Instance.ColorBooksDatabase.GetBookPages(colorModel.ColorPageDefinition.BookId);
            // True only if every page's BundleFilename is among the interacted ids, so recorded
            // ColorModelIds must equal bundle filenames. For example, a 4-page book with 3
            // characters interacted stays false, and only that book's TargetValue 1 achievements
            // unlock.
            bool bookCompleted = true;

            for (int i = 0; i < bookPages.Count; i++)
            {
                Debug.Log(" colorModel.ColorModelId = " + colorModel.ColorModelId + " , bookPages = " + bookPages[i].BundleFilename);
                if (!userSettings.CharactersInteracted.Contains(bookPages[i].BundleFilename))
                {
                    Debug.Log(" ### Hanlde interaction exiting");
                    bookCompleted = false;
                    break;
                }
            }


            //Unlock achievements

            for (int i = 0; i < interactAchievementsByBook.Count; i++)
            {
                Debug.Log(" ### in the loop");
                AchievementDefinition achievement = interactAchievementsByBook[i];

                //Unlock achievement if it's the first character interacted and target value is 1
                if (achievement.TargetValue == 1)
                {
                    Debug.Log(" ### Hanlde interaction : Calling unlockachievement");
                    UnlockAchievement(achievement);
                }
                //Unlock achievement if it's a complete book and target value is 0
                else if (achievement.TargetValue == 0 && bookCompleted)
                {
                    UnlockAchievement(achievement);
                }
            }
        }
    }

    /// <summary>
    /// Unlocks the achievement.
    /// </summary>
    /// <param name="achievement">Achievement.</param>
    public void UnlockAchievement(AchievementDefinition achievement)
    {
        Debug.Log(" ###  unlockachievement called");
        // Recording the id first makes repeat calls return before touching unlockables, emitting
        // the event or saving.
        if (!Extended.AddUnique(userSettings.UnlockedAchievements, achievement.AchievementId))
        {
            Debug.Log(" Achievement Already Unlocked " + achievement.Text);
            return;
        }

        List<string> achievementUnlockablesIds = new List<string>();
        // Unlock Unlockable Items if we have any
        if (achievement.Unlockables.Length > 0)
        {
            for (int i = 0; i < achievement.Unlockables.Length; i++)
            {
                EvmevanAsset unlockable = achievement.Unlockables[i];
                // Types are compared exactly, so subclasses of these definitions join no list, but
                // every unlockable id is still sent with the event.
                Type unlockableType = unlockable.GetType();
                if (unlockableType == typeof(BackgroundDefinition))
                {
                    Extended.AddUnique(userSettings.UnlockedBackgrounds, unlockable.UnlockableId);
                }
                else if (unlockableType == typeof(ParticleEffectDefinition))
                {
                    Extended.AddUnique(userSettings.UnlockedParticles, unlockable.UnlockableId);
                }
                else if (unlockableType == typeof(PhotoFilterDefinition))
                {
                    Extended.AddUnique(userSettings.UnlockedFilters, unlockable.UnlockableId);
                }

                achievementUnlockablesIds.Add(unlockable.UnlockableId);
            }
        }

        Debug.LogFormat("Achievement unlocked: {0}", achievement.Description);

        // Carries the achievement as context plus all its unlockable ids, and is emitted before
        // the save.
        GameEventManager.Emit(GameEventType.AchievementUnlocked, achievement, achievementUnlockablesIds);

        SaveUserData();
    }

    /// <summary>
    /// Clears the achievements.
    /// </summary>
    public void ClearAchievements()
    {
        // Only achievement ids are cleared. The backgrounds, particles and filters they unlocked
        // stay unlocked, and the same achievements can unlock and emit again.
        UnlockedAchievements.Clear();
        SaveUserData();
    }

    /// <summary>
    /// Gets the object stored in PlayerPrefs with key.
    /// </summary>
    /// <returns>T object</returns>
    /// <param name="key">Key to reference.</param>
    /// <typeparam name="T">The type of the returned class.</typeparam>
    public T GetObject<T>(string key)
    {
        var value = PlayerPrefs.GetString(key);
        var obj = JsonUtility.FromJson<T>(value);
        return obj;
    }

    /// <summary>
    /// Sets a string value in the player prefs refereced to key.
    /// </summary>
    /// <param name="key">Key to store in player prefs.</param>
    /// <param name="value">Value to store in PlayerPrefs.</param>
    public void SetValue(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Resets the whole record, including tutorials and InitialDownloadComplete, and persists it.
    /// The event subscription made in Initialize is kept.
    /// </summary>
    public void ClearAllData()
    {
        userSettings = new UserSettings();
        SaveUserData();
    }
}
