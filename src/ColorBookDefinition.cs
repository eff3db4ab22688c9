/*
 * Asset that describes one coloring book: its pages, art, effects, music, achievements, and the
 * backgrounds, particle effects and filters it owns. When the asset is enabled, it stamps its
 * BookId into each page, background, filter and particle effect. Backgrounds and particle effects
 * are marked book-exclusive, while filters are not. Each achievement's unlockables are marked
 * premium, and unlocked backgrounds and particle effects are merged into this book's lists.
 * CreateBookAchievements replaces the achievement list with four generated entries that are keyed
 * by the book id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ColorBookDefinition : ScriptableObject
{
    public string BookName;
    public string BookId;
    public string BookCopyright;
    public string productID;
    public Sprite Cover;
    public Sprite BookCover;
    public Sprite scanButtonSprite;
    public Sprite BookCoverPerspective;
    public Sprite BookLogo;
    public ColorPageDefinition MainMenuColorModelFromPage;
    public ColorPageDefinition FreeColoredModel;
    public Texture2D FreeColoredModelTexture;
    public ColorPageDefinition FirstModelForTutorial;
    public ColorPageDefinition SecondModelForTutorial;
    public GameObject cameraEffect;
    public bool CameraEffectCanBeSwitched;
    public Sprite EffectSwitchButtonImage;
    public GameObject pageEffect;
    public GameObject particlesReplace;
    public  AudioClip IPMusic;
    public List<ColorPageDefinition> ColorPages = new List<ColorPageDefinition>();
    public List<AchievementDefinition> BookAchievements = new List<AchievementDefinition>();
   
    [Header("New particles data")]
    public List<ParticleEffectDefinition> BookParticleEffects = new List<ParticleEffectDefinition>();
    
    [Space(20)]
    public List<BackgroundDefinition> BookBackgrounds = new List<BackgroundDefinition>();

    //Filter data
    public List<PhotoFilterDefinition> BookFilters = new List<PhotoFilterDefinition>();

    /// <summary>
    /// Defaults to true for every new asset.
    /// </summary>
    public bool isAvailable = true;

    /// <summary>
    /// Runs whenever Unity enables the asset, so the stamping repeats on each load; the BookId
    /// values written here are what ColorPageDefinition.BookId returns.
    /// </summary>
    void OnEnable()
    {
        for (int i = 0; i < ColorPages.Count; i++)
        {
            ColorPages[i].BookId = BookId;
        }
        for (int i = 0; i < BookBackgrounds.Count; i++)
        {
            BookBackgrounds[i].BookId = BookId;
            BookBackgrounds[i].IsBookExclusive = true;
        }

        for (int i = 0; i < BookFilters.Count; i++)
        {
            BookFilters[i].BookId = BookId;
            BookFilters[i].IsBookExclusive = false;
        }

        for (int i = 0; i < BookParticleEffects.Count; i++)
        {
            BookParticleEffects[i].BookId = BookId;
            BookParticleEffects[i].IsBookExclusive = true;
        }

        // Runs after the stamping loops, so a background or particle effect merged here is marked
        // exclusive but gets this book's BookId only on a later OnEnable.
        for (int i = 0; i < BookAchievements.Count; i++)
        {
            var unlockables = BookAchievements[i].Unlockables;
            if (unlockables != null && unlockables.Length > 0)
            {
                for (int j = 0; j < unlockables.Length; j++)
                {
                    EvmevanAsset asset = unlockables[j];
                    // Every unlockable is marked premium, whatever its type, even when it is not
                    // merged into a list.
                    asset.IsPremium = true;
                    var type = asset.GetType();
                    // The type test uses exact GetType equality, so subclasses are not merged. The
                    // Contains check keeps repeated enables from adding duplicates.
                    if (type == typeof(BackgroundDefinition) && !BookBackgrounds.Contains(asset as BackgroundDefinition))
                    {
                        BookBackgrounds.Add(asset as BackgroundDefinition);
                        asset.IsBookExclusive = true;
                    }
                    else if (type == typeof(ParticleEffectDefinition) && !BookParticleEffects.Contains(asset as ParticleEffectDefinition))
                    {
                        BookParticleEffects.Add(asset as ParticleEffectDefinition);
                        asset.IsBookExclusive = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the list first, so repeated calls rebuild it instead of appending. Ids combine a
    /// prefix with the book id; for example, BookId "b1" gives "scanFirstPage_b1" and
    /// "interactAllChars_b1". The single-event entries use TargetValue 1, and the all-pages and
    /// all-characters entries use 0.
    /// </summary>
    public void CreateBookAchievements()
    {
        BookAchievements.Clear();

        var scanFirstPage = new AchievementDefinition();
        scanFirstPage.Text = string.Format("Scanned a page from {0}", BookName);
        scanFirstPage.AchievementId = string.Format("scanFirstPage_{0}", BookId);
        scanFirstPage.BookId = BookId;
        scanFirstPage.GameEvent = GameEventType.PageScanned;
        scanFirstPage.TargetValue = 1;
        BookAchievements.Add(scanFirstPage);

        var scanAllPages = new AchievementDefinition();
        scanAllPages.Text = string.Format("Scanned All pages from {0}", BookName);
        scanAllPages.AchievementId = string.Format("scanAllPages_{0}", BookId);
        scanAllPages.BookId = BookId;
        scanAllPages.GameEvent = GameEventType.PageScanned;
        scanAllPages.TargetValue = 0;
        BookAchievements.Add(scanAllPages);

        var touchSingleCharacter = new AchievementDefinition();
        touchSingleCharacter.Text = string.Format("Interacted with a character from {0}", BookName);
        touchSingleCharacter.AchievementId = string.Format("interactSingleChar_{0}", BookId);
        touchSingleCharacter.BookId = BookId;
        touchSingleCharacter.GameEvent = GameEventType.CharacterInteraction;
        touchSingleCharacter.TargetValue = 1;
        BookAchievements.Add(touchSingleCharacter);

        var touchAllCharacters = new AchievementDefinition();
        touchAllCharacters.Text = string.Format("Interacted with All characters from {0}", BookName);
        touchAllCharacters.AchievementId = string.Format("interactAllChars_{0}", BookId);
        touchAllCharacters.BookId = BookId;
        touchAllCharacters.GameEvent = GameEventType.CharacterInteraction;
        touchAllCharacters.TargetValue = 0;
        BookAchievements.Add(touchAllCharacters);
    }

}
