/*
 * A slide-up menu inside the play screen lets the user add two characters, a background and a
 * particle effect. Each of the four PanelButtons opens its own menu through ShowMenu. ShowMenu
 * slides the menu up, fills one AddElementScroll (or two for effects) with ButtonData built from
 * the databases on Director, and closes the menu when the same panel is clicked again. Each
 * button's click lambda ends in a playScreen call and updates the add/remove frames of its panel
 * button. The handlers share currentMenu, currentPanelButton, currentBackground, currentColor and
 * currentFX.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu inside the PlayScreen that has all the options to add new elements: characters, effects and backgrounds.
/// </summary>
public class AddElementsMenu : MonoBehaviour
{
    /// <summary>
    /// Receives every load, unload, background and particle call; when left unassigned, Awake finds
    /// one in the scene.
    /// </summary>
    [SerializeField]
    private PlayScreen playScreen;

    /// <summary>
    /// The button to add a model from the saved models.
    /// </summary>
    [Space(10f)]
    [Header("MENU BUTTONS")]
    [SerializeField]
    private PanelButton firstCharacterPanelButton;

    /// <summary>
    /// The second character slot; its remove action unloads model 2 and its notification reads
    /// CompletedTutorials[1].
    /// </summary>
    [Space(10f)]
    [SerializeField]
    private PanelButton secondCharacterPanelButton;

    /// <summary>
    /// The button to add an import a background or selecting one from the backgrounds database.
    /// </summary>
    [Space(10f)]
    [SerializeField]
    private PanelButton backgroundPanelButton;
    /// <summary>
    /// The load from gallery icon.
    /// </summary>
    [SerializeField]
    private Sprite loadFromGalleryIcon;
    /// <summary>
    /// Opens the two-scroll menu; its frames switch to the remove state only while both a colour
    /// and an effect are chosen.
    /// </summary>
    [Space(10f)]
    [SerializeField]
    private PanelButton effectPanelButton;

    /// <summary>
    /// Each panel button's click lambda sets this before ShowMenu runs, because ShowMenu reads its
    /// notification; HideAddElementMenu resets it to null.
    /// </summary>
    private PanelButton currentPanelButton = null;

    /// <summary>
    /// Empty until Start fills it, so the highlight and normalize loops do nothing if they run
    /// earlier.
    /// </summary>
    private List<PanelButton> panelButtons = new List<PanelButton>();


    [Space(20f)]
    [SerializeField]
    private Text bannerText;
    /// <summary>
    /// Seconds used by the menu slide and by the button scale and colour tweens.
    /// </summary>
    [SerializeField]
    private float appearTime = 0.5f;
    /// <summary>
    /// Local Y distance added to originalPositionY for the single scroll; for example a base of
    /// -300 with offset 100 tweens to -200, while doubleScrollOffset 200 tweens to -100.
    /// </summary>
    [SerializeField]
    private float offset = 100f;
    [SerializeField]
    private float doubleScrollOffset = 200f;

    /// <summary>
    /// The group of objects that will appear when the menu should show.
    /// </summary>
    [SerializeField]
    private RectTransform addElementGroup;

    /// <summary>
    /// Active only while a character or background menu is open.
    /// </summary>
    [Space(20f)]
    [SerializeField]
    private GameObject singleScrollContainerObject;
    /// <summary>
    /// One scroll shared by the character and background menus; its buttons are recreated each time
    /// a different menu opens.
    /// </summary>
    [SerializeField]
    private AddElementScroll addElementMenu;
    /// <summary>
    /// Shown for 2.5 seconds, reparented under the clicked button, when a character button has no
    /// usable saved model.
    /// </summary>
    [SerializeField]
    private GameObject scanToUnlock;

    /// <summary>
    /// Active only for the effect menu.
    /// </summary>
    [Space(20f)]
    [SerializeField]
    private GameObject doubleScrollContainerObject;
    /// <summary>
    /// Holds the recognizable colours, while the second scroll holds the particle effects.
    /// </summary>
    [SerializeField]
    private AddElementScroll doubleAddElementMenuFirstScroll;
    [SerializeField]
    private AddElementScroll doubleAddElemenMenuSecondScroll;
    /// <summary>
    /// Written only when ShowMenu gets a non-empty second banner; otherwise it keeps its last text.
    /// </summary>
    [SerializeField]
    private Text secondBannerText;


    /// <summary>
    /// Each time a different menu opens, TriggerTutorial is called with that menu.
    /// </summary>
    [Space (20f)]
    [SerializeField]
    private AddElementsTutorials tutorials;
    public AddElementsTutorials Tutorials { get { return tutorials; } }

    /// <summary>
    /// None means the menu is hidden, and MenuShown relies on that.
    /// </summary>
    public enum AddMenu
    {
        None,
        FirstModel,
        SecondModel,
        Background,
        EffectParticles,
    }

    /// <summary>
    /// ShowMenu compares the requested menu with this to decide whether to open or toggle closed.
    /// </summary>
    private AddMenu currentMenu = AddMenu.None;
    /// <summary>
    /// Set false by ShowAddElementMenu and true by HideAddElementMenu.
    /// </summary>
    private bool isDown = true;
    private string btnName = string.Empty;
    /// <summary>
    /// Captured in Awake before any tween runs, so every slide is measured from the resting
    /// position.
    /// </summary>
    private float originalPositionY;

    private ColorBookDefinition currentBook = null;
    private Tween menuAnimation = null;

    public PanelButton FirstCharacterPanelButton { get { return firstCharacterPanelButton; } }
    public PanelButton SecondCharacterPanelButton { get { return secondCharacterPanelButton; } }
    public PanelButton BackgroundPanelButton { get { return backgroundPanelButton; } }
    public PanelButton EffectPanelButton { get { return effectPanelButton; } }

    public bool MenuShown { get { return currentMenu != AddMenu.None; } }

    #region Unity events

    /// <summary>
    /// Each panel button gets two actions: a main click that records itself as the current panel
    /// and opens its menu, and a remove click that undoes what it added.
    /// </summary>
    void Start()
    {
        firstCharacterPanelButton.Init(
            () => { 
                currentPanelButton = firstCharacterPanelButton;
                ShowAddSavedModelMenu(1); 
            },
    	    () => {
                playScreen.UnloadModel(1);
            });
        secondCharacterPanelButton.Init(
            () => { 
                currentPanelButton = secondCharacterPanelButton;
                ShowAddSavedModelMenu(2); 
            },
            () => {
                playScreen.UnloadModel(2);
            });
        backgroundPanelButton.Init(
            () => { 
                currentPanelButton = backgroundPanelButton;
                ShowAddBackgroundMenu(); 
            },
            () => {
                // Clearing currentBackground means that clicking the same background again applies
                // it instead of toggling it off.
                playScreen.RemoveBackground();
                addElementMenu.LowlightButtons();
                currentBackground = null;
                backgroundPanelButton.Clean();
            });
        effectPanelButton.Init(
            () => { 
                currentPanelButton = effectPanelButton;
                ShowAddEffectParticleMenu(); },
            () => {
                // Both selections are cleared, so a colour and an effect must both be picked again
                // before CheckEffects links them.
                playScreen.ParticlePlacer.ClearSelectedParticle();
                doubleAddElemenMenuSecondScroll.LowlightButtons();
                currentColor = null;
                doubleAddElementMenuFirstScroll.LowlightButtons();
                currentFX = null;
                effectPanelButton.Clean();
            });

        // Notification dots are set only in non-debug builds; indices 0 to 3 of CompletedTutorials
        // match the four slots in order.
        if (!Debug.isDebugBuild)
        {
            firstCharacterPanelButton.ToggleNotification(Director.UserSettingsManager.CompletedTutorials[0]);
            secondCharacterPanelButton.ToggleNotification(Director.UserSettingsManager.CompletedTutorials[1]);
            backgroundPanelButton.ToggleNotification(Director.UserSettingsManager.CompletedTutorials[2]);
            effectPanelButton.ToggleNotification(Director.UserSettingsManager.CompletedTutorials[3]);
        }
        
        // The order here is the order in which the highlight and normalize loops tween the
        // buttons.
        panelButtons = new List<PanelButton> {
           firstCharacterPanelButton,
           secondCharacterPanelButton,
           backgroundPanelButton,
           effectPanelButton
        };
    }

    /// <summary>
    /// Runs before Start, so originalPositionY and playScreen are ready before any panel button can
    /// be clicked.
    /// </summary>
    void Awake()
    {
        originalPositionY = transform.localPosition.y;
        if (scanToUnlock != null)
        {
            scanToUnlock.gameObject.SetActive(false);
        }

        if (playScreen == null)
        {
            playScreen = FindObjectOfType<PlayScreen>();
        }

        // Subscribed from Awake until the menu is destroyed, whether or not it is enabled.
        GameEventManager.OnGameEvent += HandleOnGameEvent;
    }

    void OnDestroy()
    {
        GameEventManager.OnGameEvent -= HandleOnGameEvent;
    }
    #endregion


    #region Game events
    /// <summary>
    /// Only AchievementUnlocked events are handled; every other type falls through.
    /// </summary>
    private void HandleOnGameEvent(GameEvent gameEvent)
    {
        switch(gameEvent.Type)
        {
            case GameEventType.AchievementUnlocked:
                HandleOnAchievementUnlocked(gameEvent.Context as AchievementDefinition, gameEvent.Values);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns early when the event context is not an AchievementDefinition, because the as cast
    /// then yields null. Each value is cast with as string, so a non-string entry adds null.
    /// </summary>
    private void HandleOnAchievementUnlocked(AchievementDefinition achievement, object[] values)
    {
        if (achievement == null)
        {
            return;
        }
        List<string> partyPackIds = new List<string>();
        for (int i = 0; i < values.Length; i++)
        {
            object partyPackIdValue = values[i];
            partyPackIds.Add(partyPackIdValue as string);
        }
    }
    #endregion

    #region Public functionality
    /// <summary>
    /// The menu slides up by offset, or by doubleScrollOffset for the double scroll, from the Y
    /// stored in Awake. With immediate the tween lasts 0 seconds.
    /// </summary>
    public void ShowAddElementMenu(bool immediate = false, bool doubleMenu = false)
    {
        // The tween starts from wherever the menu currently is, so switching between single and
        // double menus while open moves it straight between the two heights.
        this.transform.DOLocalMoveY(originalPositionY
            + (!doubleMenu ? offset : doubleScrollOffset)
            , immediate ? 0 : appearTime).SetEase(Ease.InBack);
        addElementGroup.gameObject.SetActive(true);
        singleScrollContainerObject.SetActive(!doubleMenu);
        doubleScrollContainerObject.SetActive(doubleMenu);
        isDown = false;
        // Runs after the containers are activated; when currentPanelButton is null, every button
        // takes the lowlight scale.
        HighlightCurrentMenuButton();
    }

    /// <summary>
    /// Resets all menu state, so the next ShowMenu call opens whatever menu it is given.
    /// </summary>
    public void HideAddElementMenu(bool immediate = false)
    {
        isDown = true;
        Debug.Log("Hide Menu");
        // Skips the tween when the menu already rests at its base height.
        if (transform.localPosition.y != originalPositionY)
        {
            this.transform.DOLocalMoveY(originalPositionY, immediate ? 0 : appearTime).SetEase(Ease.OutBack);
        }
        addElementGroup.gameObject.SetActive(false);
        scanToUnlock.SetActive(false);
        singleScrollContainerObject.SetActive(false);
        doubleScrollContainerObject.SetActive(false);
        currentMenu = AddMenu.None;
        currentPanelButton = null;
        NormalizePanelButtons(immediate);
        // Restores the model gestures that ShowMenu turns off while a menu is open.
        ModelGestures.EnabledGestures = true;
    }

    /// <summary>
    /// Resets the panel visuals and the remembered background and effect selections only; nothing
    /// is removed from playScreen here.
    /// </summary>
    public void ClearSelections()
    {
        firstCharacterPanelButton.Clean();
        secondCharacterPanelButton.Clean();
        backgroundPanelButton.Clean();
        currentBackground = null;
        effectPanelButton.Clean();
        currentColor = null;
        currentFX = null;
    }

    public void ShowAddSavedModelMenu(int targetModel)
    {
        // 1 selects FirstModel and any other number SecondModel; the localized format string gets
        // the slot number, giving for example a banner for character #2.
        ShowMenu(targetModel == 1 ? AddMenu.FirstModel : AddMenu.SecondModel, string.Format(Localization.GetText("ADD CHARACTER #{0}"), targetModel));
    }

    public void ShowAddEffectParticleMenu()
    {
        // The only menu with a second banner, which labels the effect scroll.
        ShowMenu(AddMenu.EffectParticles, Localization.GetText("SELECT A COLOR"), Localization.GetText("ADD CHARACTER EFFECT"));
    }

    public void ShowAddBackgroundMenu()
    {
        ShowMenu(AddMenu.Background, Localization.GetText("ADD BACKGROUND"));
    }
    #endregion
    /// <summary>
    /// Works as a toggle. From None, clicking Background opens it; clicking Background again hides
    /// it. Clicking FirstModel while Background is open keeps the menu up and rebuilds its scroll.
    /// </summary>
    private void ShowMenu(AddMenu menu, string menuBannerText, string secondMenuBanner = "")
    {
        // The banner is rewritten even when this call ends up hiding the menu.
        bannerText.text = menuBannerText.ToUpper();
        if (secondMenuBanner != string.Empty)
        {
            secondBannerText.text = secondMenuBanner;
        }
        if (currentMenu != menu)
        {
            ShowAddElementMenu(doubleMenu: menu == AddMenu.EffectParticles);
            currentMenu = menu;
            LoadCurrentMenuButtons();
            ModelGestures.EnabledGestures = false;
            // Hides the notification dot of the panel that opened the menu.
            currentPanelButton.notification.gameObject.SetActive(false);
            tutorials.TriggerTutorial(currentMenu);
        }
        else if (currentMenu == menu)
        {
            HideAddElementMenu();
        }
    }

    /// <summary>
    /// Scales the current panel to 1.25 and every other panel to 0.75. It tweens all their images
    /// to white or gray over appearTime.
    /// </summary>
    private void HighlightCurrentMenuButton()
    {
        Vector3 highlightScale = new Vector3(1.25f, 1.25f, 1f);
        Vector3 lowlightScale = new Vector3(.75f, .75f, 1f);
        for (int i = 0; i < panelButtons.Count; i++)
        {
            PanelButton panelButton = panelButtons[i];
            panelButton.gameObject.transform.DOScale(panelButton == currentPanelButton ? highlightScale : lowlightScale, appearTime);
            for (int j = 0; j < panelButton.imagesInButton.Length; j++)
            {
                panelButton.imagesInButton[j].DOColor(panelButton == currentPanelButton ?  Color.white : Color.gray, appearTime);
            }
        }
    }

    /// <summary>
    /// Buttons go back to the scale stored in PanelButton.Init. The scale tween always takes
    /// appearTime; only the colour tween honours immediate.
    /// </summary>
    private void NormalizePanelButtons(bool immediate = false)
    {
        for (int i = 0; i < panelButtons.Count; i++)
        {
            PanelButton panelButton = panelButtons[i];
            panelButton.gameObject.transform.DOScale(panelButton.originalScale, appearTime);
            for (int j = 0; j < panelButton.imagesInButton.Length; j++)
            {
                panelButton.imagesInButton[j].DOColor(Color.white, immediate ? 0 : appearTime);
            }
        }
    }

    /// <summary>
    /// The effect menu fills both scrolls; None matches no branch and leaves the scrolls unchanged.
    /// </summary>
    private void LoadCurrentMenuButtons()
    {
        if (currentMenu == AddMenu.Background)
        {
            addElementMenu.CreateButtons(LoadBackgroundButtons().ToArray());
        }
        else if (currentMenu == AddMenu.FirstModel
                 || currentMenu == AddMenu.SecondModel)
        {
            addElementMenu.CreateButtons(LoadSavedModelButtons(currentMenu == AddMenu.FirstModel ? 1 : 2).ToArray(), true);
        }
        else if (currentMenu == AddMenu.EffectParticles)
        {
            doubleAddElementMenuFirstScroll.CreateButtons(LoadRecognizableColorButtons().ToArray());
            doubleAddElemenMenuSecondScroll.CreateButtons(LoadEffectsButtons().ToArray());
        }
    }

    /// <summary>
    /// Builds one button per colour page of the current book. Its preview comes from the saved
    /// model's extracted texture or the page's own preview, and only pages with saved data are
    /// unlocked. Every button's click routes to OnSavedModelButtonClick with this slot number.
    /// </summary>
    private List<AddElementScroll.ButtonData> LoadSavedModelButtons(int buttonNumber)
    {
        List<AddElementScroll.ButtonData> result = new List<AddElementScroll.ButtonData>();
        var colorPages = Director.Instance.ColorBooksDatabase.CurrentColorBook.ColorPages;
        AddElementScroll.ButtonData tutorialButton = null;
        var savedModels = Director.SavedModelsManager.LoadCurrentBookSavedModels();
        ColorPageDefinition tutorialModel = buttonNumber == 1 ?
            Director.Instance.ColorBooksDatabase.CurrentColorBook.FirstModelForTutorial :
            Director.Instance.ColorBooksDatabase.CurrentColorBook.SecondModelForTutorial;

        for (int i = 0; i < colorPages.Count; i++)
        {
            ColorPageDefinition definition = colorPages[i];
            var savedModel = savedModels.Find(m => m.ColorModelId == definition.BundleFilename);
            bool showDefinitionTexture = false;
            // The first tutorial page that has no saved data gets a SavedColorModelData built in
            // memory. Slot 1 always shows the coloured sample. Slot 2 shows it until tutorial
            // index 1 is complete and then shows the uncoloured sample, which marks the button
            // locked.
            if (savedModel == null
                && tutorialButton == null
                && tutorialModel != null
                && tutorialModel.BundleFilename == definition.BundleFilename)
            {
                savedModel = new SavedColorModelData();
                savedModel.ColorModelId = tutorialModel.BundleFilename;
                if (buttonNumber == 1)
                {
                    savedModel.ThumbnailTexture = savedModel.ExtractedTexture = tutorialModel.ColoredPageSample;
                }
                else if (!Director.UserSettingsManager.CompletedTutorials[1])
                {
                    savedModel.ThumbnailTexture = savedModel.ExtractedTexture = tutorialModel.ColoredPageSample;
                }
                else
                {
                    savedModel.ThumbnailTexture = savedModel.ExtractedTexture = tutorialModel.UncoloredPageSample;
                    showDefinitionTexture = true;
                }
            }
            // A page whose unique model is already on screen is left out unless the character in
            // this slot carries that unique id. For example, if slot 1 holds it, only slot 1's
            // list still lists it.
            if (definition.UniqueModelId != string.Empty && ModelsHolder.IsCharacterWithUniqueIdOnScreen(definition.UniqueModelId))
            {
                var activeModel = ModelsHolder.GetCharacter(buttonNumber);
                if (activeModel == null || !activeModel.ColorPageDefinition.UniqueModelId.Equals(definition.UniqueModelId))
                    continue;
            }
            AddElementScroll.ButtonData newButton = new AddElementScroll.ButtonData(definition.BundleFilename);
            if (savedModel != null)
            {
                newButton.Preview = UnityEngine.Sprite.Create(savedModel.ExtractedTexture, new Rect(0, 0, savedModel.ExtractedTexture.width, savedModel.ExtractedTexture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                newButton.Preview = definition.Preview;
            }
            // Unlocked requires saved data and no uncoloured sample. So a real save gives true,
            // slot 1's tutorial sample gives true, and slot 2's uncoloured sample gives false.
            newButton.Unlocked = savedModel != null && !showDefinitionTexture;
            // Highlighted only when the page is loaded in this very slot, not in the other one.
            if (ModelsHolder.IsCharacterOnScreen(definition))
            {
                ColorModel loadedModel = ModelsHolder.GetCharacter(buttonNumber);
                newButton.Highlight = loadedModel != null && loadedModel.ColorModelId == definition.BundleFilename;
            }
            // savedModel and newButton are declared inside the loop, so each lambda keeps its own
            // page's values.
            newButton.OnClick = (b) =>
            {
                OnSavedModelButtonClick(savedModel, buttonNumber, b, newButton);
            };
            result.Add(newButton);
            // When the tutorial page is already on screen, no tutorialButton is recorded and the
            // list keeps its page order.
            if (tutorialButton == null && tutorialModel != null && tutorialModel.BundleFilename == definition.BundleFilename && !ModelsHolder.IsCharacterOnScreen(definition))
            {
                tutorialButton = newButton;
            }
        }

        // Until the tutorial for this slot is completed, the tutorial model's button, if listed, is
        // moved to the front of the list. Index 0 is the first slot, so buttonNumber 1 reads
        // CompletedTutorials[0] and 2 reads [1].
        if (tutorialButton != null && !Director.UserSettingsManager.CompletedTutorials[buttonNumber - 1])
        {
            // Finds the button by reference, so it is the same instance that was added in the
            // loop.
            AddElementScroll.ButtonData tutorialInListButton = result.Find(x => x == tutorialButton);
            result.Remove(tutorialInListButton);
            result.Insert(0, tutorialInListButton);
        }
        return result;
    }

    /// <summary>
    /// A click on a button with no saved data or a locked button shows scanToUnlock. Otherwise it
    /// loads the model into modelNumber, first unloading a different model in that slot. Clicking
    /// the model already in the slot does nothing.
    /// </summary>
    private void OnSavedModelButtonClick(SavedColorModelData savedModelData, int modelNumber, AddElementScrollButton button, AddElementScroll.ButtonData bData = null)
    {
        if (savedModelData == null || (bData != null && !bData.Unlocked))
        {
            // Killing the pending delayed hide by its id restarts the 2.5-second timer when locked
            // buttons are clicked quickly in a row.
            if (DOTween.IsTweening("closeMsgTween"))
            {
                DOTween.Kill("closeMsgTween");
                Debug.Log("tween killed");
            }
            scanToUnlock.gameObject.SetActive(true);
            // worldPositionStays is false, so the message takes its local layout relative to the
            // clicked button.
            scanToUnlock.transform.SetParent(button.transform, false);
            DOVirtual.DelayedCall(2.5f, () => { scanToUnlock.gameObject.SetActive(false); }).SetId("closeMsgTween");
            return;
        }
        ColorModel currentLoadedModel = ModelsHolder.GetCharacter(modelNumber);
        if (currentLoadedModel != null)
        {
            if (currentLoadedModel.ColorModelId != savedModelData.ColorModelId)
            {
                playScreen.UnloadModel(modelNumber);
            }
            else
            {
                return;
            }
        }
        // Stops one model from being loaded into both slots at once.
        if (ModelsHolder.IsCharacterOnScreen(savedModelData.ColorModelId))
        {
            return;
        }
        Debug.LogError("AddelementsMenu model button click: ----- " + ModelsHolder.ModelsCount);
        playScreen.LoadModel(savedModelData.ColorModelId, savedModelData.ExtractedTexture, false, modelNumber);
        addElementMenu.HighlightButton(button);
    }

    /// <summary>
    /// While a character menu is open, rebuilds a button from the saved model's thumbnail as
    /// unlocked. The slot number in its click lambda is read from currentMenu when clicked, not
    /// when built.
    /// </summary>
    public void UpdateSavedModelsScrollButtons(SavedColorModelData savedModel)
    {
        if (currentMenu == AddMenu.FirstModel || currentMenu == AddMenu.SecondModel)
        {
            Sprite savedTexture = UnityEngine.Sprite.Create(savedModel.ThumbnailTexture, new Rect(0, 0, savedModel.ThumbnailTexture.width, savedModel.ThumbnailTexture.height), new Vector2(0.5f, 0.5f));
            addElementMenu.UpdateButton(
                new AddElementScroll.ButtonData(
                    savedTexture,
                    (b) => { OnSavedModelButtonClick(savedModel, currentMenu == AddMenu.FirstModel ? 1 : 2, b); },
                    true,
                    savedModel.ColorModelId
                ));
        }
    }

    public void UpdateLoadedCharacterPanelButtons()
    {
        UpdatePanelModelButton(firstCharacterPanelButton, ModelsHolder.GetCharacter(1));
        UpdatePanelModelButton(secondCharacterPanelButton, ModelsHolder.GetCharacter(2));
    }

    /// <summary>
    /// With a model, the panel shows its applied texture and switches to the remove state. Without
    /// one, the panel is cleaned and the scroll's highlight is cleared if that slot's menu is the
    /// one open.
    /// </summary>
    private void UpdatePanelModelButton(PanelButton panelButton, ColorModel colorModel)
    {
        if (colorModel != null)
        {
            panelButton.preview.sprite = UnityEngine.Sprite.Create(colorModel.AppliedTexture, new Rect(0, 0, colorModel.AppliedTexture.width, colorModel.AppliedTexture.height), new Vector2(0.5f, 0.5f));
            panelButton.addFrame.SetActive(false);
            panelButton.removeFrame.SetActive(true);
            panelButton.removeButton.gameObject.SetActive(true);
        }
        else
        {
            if ((panelButton == firstCharacterPanelButton && currentMenu == AddMenu.FirstModel)
                || (panelButton == secondCharacterPanelButton && currentMenu == AddMenu.SecondModel))
            {
                addElementMenu.LowlightButtons();
            }
            panelButton.Clean();
        }
    }

    /// <summary>
    /// Puts the gallery button first unless the operating system string contains "Phone 8.1". It
    /// then lists backgrounds for the current book or with an empty BookId.
    /// </summary>
    private List<AddElementScroll.ButtonData> LoadBackgroundButtons()
    {
        List<AddElementScroll.ButtonData> result = new List<AddElementScroll.ButtonData>();
        if (!SystemInfo.operatingSystem.Contains("Phone 8.1"))
        {
            AddElementScroll.ButtonData loadFromGalleryButton = new AddElementScroll.ButtonData(
            loadFromGalleryIcon,
            (b) => { OnLoadFromGalleryButton(); },
            true, "loadFromGalleryButton");
            result.Add(loadFromGalleryButton);
        }
        var allBackgrounds = Director.BackgroundsDatabase.Backgrounds.FindAll(b => b.BookId == Director.Instance.ColorBooksDatabase.CurrentColorBook.BookId || b.BookId == string.Empty);
        // Comparing y to x puts book-exclusive backgrounds before shared ones; List.Sort is not
        // stable, so order inside each group can change.
        allBackgrounds.Sort((x, y) => y.IsBookExclusive.CompareTo(x.IsBookExclusive));
        for (int i = 0; i < allBackgrounds.Count; i++)
        {
            BackgroundDefinition background = allBackgrounds[i];
            // Premium backgrounds count as unlocked only when their id is in UnlockedBackgrounds.
            bool unlocked = !background.IsPremium || Director.UserSettingsManager.UnlockedBackgrounds.Contains(background.BackgroundId);
            AddElementScroll.ButtonData newButtonData = new AddElementScroll.ButtonData(
                background.Image,
                (b) => 
                {
                    OnBackgroundButtonClick(background);
                    addElementMenu.HighlightButton(b);
                },
                unlocked, background.BackgroundId);
            // Compared by reference with the last applied background, so a reopened menu marks the
            // active one.
            newButtonData.Highlight = background == currentBackground;
            result.Add(newButtonData);
        }
        return result;
    }

    /// <summary>
    /// Removing the handler before adding it keeps a single subscription however often the button
    /// is pressed.
    /// </summary>
    private void OnLoadFromGalleryButton()
    {
        NativeToolkit.OnImagePicked -= OnImagePicked;
        NativeToolkit.OnImagePicked += OnImagePicked;
        NativeToolkit.PickImage();
    }

    /// <summary>
    /// Coroutine that loads the file at path through WWW and hands the resulting texture to
    /// OnImagePicked.
    /// </summary>
    private IEnumerator LoadTexture(string path)
    {
        WWW www = new WWW(path);
        yield return www;
        OnImagePicked(www.texture, path);
    }

    /// <summary>
    /// A null texture is ignored. Otherwise the image becomes a new, non-premium
    /// BackgroundDefinition with an empty BookId. Being a new instance, it never equals
    /// currentBackground, so it is always applied. The file at path is then deleted.
    /// </summary>
    private void OnImagePicked(Texture2D texture, string path = null)
    {
        if (texture == null)
        {
            return;
        }

        Debug.LogFormat("Loaded image: {0}", texture.name);
        Sprite texSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
        var backgroundDefinition = ScriptableObject.CreateInstance(typeof(BackgroundDefinition)) as BackgroundDefinition;
        backgroundDefinition.BackgroundId = "loadedFromGallery";
        backgroundDefinition.IsPremium = false;
        backgroundDefinition.BookId = string.Empty;
        backgroundDefinition.Image = null;
        backgroundDefinition.Image = texSprite;
        texture = null;
        OnBackgroundButtonClick(backgroundDefinition);
        System.IO.File.Delete(path);
    }

    /// <summary>
    /// Holds the applied background, compared by reference; clicking it again removes it.
    /// </summary>
    BackgroundDefinition currentBackground = null;
    private void OnBackgroundButtonClick(BackgroundDefinition background)
    {

        // Each widget comes from the PanelButton field when set, falling back to a lookup by child
        // names under the panel's object.
        GameObject backgroundPanelButtonGO = backgroundPanelButton.gameObject != null ? backgroundPanelButton.gameObject : GameObject.FindGameObjectWithTag("Background");
        Transform buttonFrame = backgroundPanelButtonGO.transform.GetChildTransformWithName("Frame");
        GameObject addFrame = backgroundPanelButton.addFrame != null ? backgroundPanelButton.addFrame : buttonFrame.GetChildTransformWithName("Add").gameObject;
        GameObject removeFrame = backgroundPanelButton.removeFrame != null ? backgroundPanelButton.removeFrame : buttonFrame.GetChildTransformWithName("Remove").gameObject;
        GameObject removeButton = backgroundPanelButton.removeButton != null ? backgroundPanelButton.removeButton.gameObject : buttonFrame.GetChildTransformWithName("Remove").GetChildTransformWithName("Button").gameObject;
        // Same background: toggle off and return the panel to its add state. Different background:
        // show its sprite on the panel and apply it to playScreen.
        if (background == currentBackground)
        {
            currentBackground = null;
            backgroundPanelButton.Clean();
            addFrame.SetActive(true);
            removeFrame.SetActive(false);
            removeButton.SetActive(false);
            playScreen.RemoveBackground();
        }
        else
        {
            currentBackground = background;
            Image preview = backgroundPanelButton.preview != null ? backgroundPanelButton.preview : backgroundPanelButtonGO.transform.GetChildTransformWithName("ImageHolder").GetChildTransformWithName("Image").GetComponent<Image>();
            preview.sprite = background.Image;
            addFrame.SetActive(false);
            removeFrame.SetActive(true);
            removeButton.SetActive(true);
            playScreen.ChangeBackground(background.Image);
        }
        // Asks Unity to unload assets nothing references any more, such as a background sprite
        // that was just replaced.
        Resources.UnloadUnusedAssets();
    }

    #region Color Particles

    /// <summary>
    /// Both must be non-null for CheckEffects to link a colour with a particle.
    /// </summary>
    RecognizableColor currentColor = null;
    ParticleEffectDefinition currentFX = null;

    /// <summary>
    /// Every colour button is unlocked and has no sprite; its MainColor fills the button background
    /// instead.
    /// </summary>
    private List<AddElementScroll.ButtonData> LoadRecognizableColorButtons()
    {
        List<AddElementScroll.ButtonData> result = new List<AddElementScroll.ButtonData>();
        var recognizableColors = Director.ColorParticlesDatabase.RecognizableColors;
        for (int i = 0; i < recognizableColors.Count; i++)
        {
            RecognizableColor color = recognizableColors[i];
            AddElementScroll.ButtonData newButtonData = new AddElementScroll.ButtonData(
                null,
                (b) => 
                {
                    OnColorButtonClick(color);
                    doubleAddElementMenuFirstScroll.HighlightButton(b);
                },
                true,
                color.ColorId);
            newButtonData.BackgroundColor = color.MainColor;
            newButtonData.Highlight = currentColor == color;
            result.Add(newButtonData);
        }
        return result;
    }

    private void OnColorButtonClick(RecognizableColor color)
    {
        // Clicking the selected colour again deselects it.
        currentColor = currentColor == color ? null : color;
        CheckEffects();
    }

    private List<AddElementScroll.ButtonData> LoadEffectsButtons()
    {
        List<AddElementScroll.ButtonData> result = new List<AddElementScroll.ButtonData>();
        // Effects for the current book or with an empty BookId; premium ones are unlocked only
        // when listed in UnlockedParticles.
        var particleEffects = Director.ColorParticlesDatabase.Particles.FindAll(e => e.BookId == Director.Instance.ColorBooksDatabase.CurrentColorBook.BookId || e.BookId == string.Empty);
        for (int i = 0; i < particleEffects.Count; i++)
        {
            ParticleEffectDefinition fx = particleEffects[i];
            bool unlocked = !fx.IsPremium || Director.UserSettingsManager.UnlockedParticles.Contains(fx.EffectParticleId);
            AddElementScroll.ButtonData newButtonData = new AddElementScroll.ButtonData(
                fx.Preview,
                (b) => 
                {
                    OnEffectButtonClick(fx);
                    doubleAddElemenMenuSecondScroll.HighlightButton(b);
                },
                unlocked, fx.EffectParticleId);
            newButtonData.Highlight = currentFX == fx;
            result.Add(newButtonData);
        }
        return result;
    }

    private void OnEffectButtonClick(ParticleEffectDefinition fx)
    {
        // Clicking the selected effect again deselects it.
        currentFX = currentFX == fx ? null : fx;
        CheckEffects();
    }

    /// <summary>
    /// With a colour chosen but no effect, the particle is cleared. Picking an effect then links
    /// the two and shows its preview on the panel, and deselecting either clears it again.
    /// </summary>
    private void CheckEffects()
    {
        if (currentColor == null || currentFX == null)
        {
            playScreen.ParticlePlacer.ClearSelectedParticle();
            effectPanelButton.Clean();
            effectPanelButton.addFrame.SetActive(true);
            effectPanelButton.removeFrame.SetActive(false);
            effectPanelButton.removeButton.gameObject.SetActive(false);
        }
        else
        {
            playScreen.ParticlePlacer.LinkColorWithParticle(currentColor, currentFX);
            effectPanelButton.preview.sprite = currentFX.Preview;
            effectPanelButton.addFrame.SetActive(false);
            effectPanelButton.removeFrame.SetActive(true);
            effectPanelButton.removeButton.gameObject.SetActive(true);
        }
    }

    #endregion

    /// <summary>
    /// Serializable so each slot's widgets can be assigned in the Inspector.
    /// </summary>
    [System.Serializable]
    public class PanelButton {
        public GameObject gameObject;
        public Vuetton mainButton;
        public Image preview;
        public Sprite defaultImage;
        public GameObject addFrame;
        public GameObject removeFrame;
        public Vuetton removeButton;
        public Image notification;
        public Image[] imagesInButton;
        public Vector3 originalScale = Vector3.one;

        /// <summary>
        /// Wires the main and remove clicks, starts the panel in its add state and records its
        /// scale for NormalizePanelButtons. Must run before the highlight loops, which read
        /// originalScale and imagesInButton.
        /// </summary>
        public void Init(Action showMenu, Action removeAction)
        {
            mainButton.OnPointerClickAction =
                () => { 
                    showMenu();
                };
            addFrame.SetActive(true);
            removeButton.OnPointerClickAction =
                () => { removeAction(); };
            removeButton.gameObject.SetActive(false);
            removeFrame.SetActive(false);
            originalScale = gameObject.transform.localScale;
            // Includes inactive children; the remove button's own image is dropped so the
            // highlight colour tweens leave it alone.
            var images = new List<Image>(gameObject.GetComponentsInChildren<Image>(true));
            images.Remove(removeButton.GetComponent<Image>());
            imagesInButton = images.ToArray();
        }

        /// <summary>
        /// Returns the panel to its default preview and add state without touching the scene.
        /// </summary>
        public void Clean()
        {
            preview.sprite = defaultImage;
            addFrame.SetActive(true);
            removeFrame.SetActive(false);
            removeButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs the remove action set in Init, just as a press of the remove button would.
        /// </summary>
        public void RemoveElement()
        {
            removeButton.OnPointerClickAction();
        }

        /// <summary>
        /// The argument is a completion flag, so true hides the dot and false shows it.
        /// </summary>
        public void ToggleNotification(bool enabled)
        {
            if (notification != null)
            {
                notification.enabled = !enabled;
            }
        }
    }
}
