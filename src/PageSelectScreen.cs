/*
 * Screen that lists every page of the current coloring book as a button, showing a saved
 * character's thumbnail where one exists, and starts the AR play scene. Show rebuilds the list
 * each time by reusing or cloning button objects. OnShowFinished, reached after the fade-in,
 * starts a looping pulse on the scan button that Show and Hide both kill. Tapping an unlocked
 * saved character loads the play scene and, once AR initializes there, hands its data to
 * PlayScreen. Tapping a locked one shows a hint; both kinds of tap first need camera permission.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class PageSelectScreen : View
{
    [SerializeField] private Image bookLogo;
    [SerializeField] private Text savedModelsTitle;
    [SerializeField] private Vuetton scanPageToUnlockMessage;
    [SerializeField] private ScrollRect savedCharactersScroll;
    [SerializeField] private Transform buttonsHolder;
    [SerializeField] private Image bookCover;
    [SerializeField] private Vuetton scanNewPageButton;
    [SerializeField] private Image scanButtonImage;

    /// <summary>
    /// Index i serves colorPages[i]; buttons beyond the page count are kept but deactivated.
    /// </summary>
    private List<SavedCharacterButton> savedCharsButtons = new List<SavedCharacterButton>();
    private ColorBookDefinition currentBook;
    private SavedCharacterButton targetSavedCharacter;
    private PlayScreen playScreen;

    Tween activeTween;

    protected override void Start()
    {
        base.Start();

        playScreen = (PlayScreen)CanvasManager.GetView(Views.Play);

        scanNewPageButton.OnPointerClickAction = () =>
        {
            // Without camera permission the tap only runs the permission check, and the scene does
            // not change.
            if (NativePermissionChecker.instance.hasCameraPermission)
            {
                CanvasManager.CanvasBackground.RemoveMainMenuModels();
                CanvasManager.FadeInSceneTransition(fadeInDuration: 1f, fadeOutDuration: 0.5f, onSceneFadeStarted:
                    null, onSceneFadeTransition:
                    null, onSceneFadeEnded: SceneController.Instance.LoadPlayScreen);
            }
            else
            {
                Debug.Log("has camera permission failed");
                NativePermissionChecker.instance.CameraCheck();
            }
        };
    }

    private void OnDisable()
    {
        // Detaching here keeps a pending load from firing if this screen is disabled before AR
        // initializes.
        ARManager.OnARInitialized -= LoadModelOnPlayScreen;
    }

    public override void Show()
    {
        base.Show();

        // Clears the asset cache once it holds more than half the disk space it may use.
        if (Caching.spaceOccupied > Caching.maximumAvailableDiskSpace * 0.5f)
        {
            Caching.CleanCache();
        }

        scanPageToUnlockMessage.gameObject.SetActive(false);

        Director.SoundManager.PlayCurrentIPMusic();

        // Clear the cached textures if the book changed
        if (Director.Instance.ColorBooksDatabase.CurrentColorBook != currentBook)
        {
            Director.SavedModelsManager.ReleaseTextureData();
        }
        currentBook = Director.Instance.ColorBooksDatabase.CurrentColorBook;

        // Get models
        bookLogo.sprite = currentBook.BookLogo;
        bookCover.sprite = currentBook.BookCoverPerspective;
        scanButtonImage.sprite = Director.Instance.ColorBooksDatabase.CurrentColorBook.scanButtonSprite;
        List<ColorPageDefinition> colorPages = currentBook.ColorPages;
        List<SavedColorModelData> savedModels = Director.SavedModelsManager.LoadCurrentBookSavedModels();

        Debug.LogError("Saved Models count: " + savedModels.Count);

        // Includes inactive buttons, so ones hidden by an earlier Show are reused; the first one
        // is the template for clones, so at least one must exist.
        savedCharsButtons = new List<SavedCharacterButton>(content.GetComponentsInChildren<SavedCharacterButton>(true));

        bool hasSavedCharacters = false;

        for (int i = 0; i < colorPages.Count; i++)
        {
            ColorPageDefinition colorPage = colorPages[i];
            Debug.Log(" Color page = " + colorPage.BookId + colorPage.BundleFilename);

            // Saved data belongs to a page when its ColorModelId equals the page's BundleFilename;
            // the page is then stored on that saved data.
            SavedColorModelData savedModel = savedModels.Find(m => m.ColorModelId == colorPage.BundleFilename);

            if (savedModel != null)
            {
                hasSavedCharacters = true;
                savedModel.ColorPage = colorPage;
            }

            // Gets a button (instance or create new one)
            SavedCharacterButton newButton = null;

            if (i < savedCharsButtons.Count)
            {
                newButton = savedCharsButtons[i];
                newButton.gameObject.SetActive(true);
            }
            else
            {
                newButton = Instantiate(savedCharsButtons[0]);
                newButton.transform.SetParent(buttonsHolder, false);
                savedCharsButtons.Add(newButton);
            }

            // Sets the sprite image
            Sprite buttonSprite = null;

            if (savedModel != null) // saved model
            {
                buttonSprite = Sprite.Create(savedModel.ThumbnailTexture, new Rect(0, 0, savedModel.ThumbnailTexture.width, savedModel.ThumbnailTexture.height), new Vector2(0.5f, 0.5f));
            }
            else //default model
            {
                buttonSprite = colorPage.Preview;
            }

            if (newButton.Vuetton == null)
            {
                newButton.Vuetton = newButton.GetComponent<Vuetton>();
            }

            // newButton is declared inside the loop, so each handler captures its own button.
            newButton.Vuetton.OnPointerClickAction = () =>
            {
                if (NativePermissionChecker.instance.hasCameraPermission)
                {
                    OnSavedCharacterButton(newButton);
                }
                else
                {
                    NativePermissionChecker.instance.CameraCheck();
                }
            };

            newButton.Initialize(savedModel, buttonSprite);
        }

        savedModelsTitle.text = hasSavedCharacters ? Localization.GetText("YOUR SAVED CHARACTERS") : Localization.GetText("YOU HAVE NOT SAVED A CHARACTER");

        // Disable unused buttons
        for (int i = savedCharsButtons.Count - 1; i > colorPages.Count - 1; i--)
        {
            // Walks down from the last button to index colorPages.Count; e.g. 5 buttons and 3
            // pages hides indices 4 and 3.
            savedCharsButtons[i].gameObject.SetActive(false);
            savedCharsButtons[i].name = "unused";
        }

        RectTransform buttonsHolderRT = buttonsHolder.GetComponent<RectTransform>();
        Vector3 pos = buttonsHolderRT.anchoredPosition3D;
        // Setting y to 0 returns the list to its starting position.
        pos.y = 0;
        buttonsHolderRT.anchoredPosition3D = pos;

        // Stopping the old pulse and resetting the scale to one means OnShowFinished pulses
        // between 1 and 1.1, not from an already enlarged size.
        if(activeTween != null)
        {
            activeTween.Kill();
        }

        DOTween.Init();
        scanNewPageButton.transform.localScale = Vector3.one;
    }

    protected override void OnShowFinished()
    {
        base.OnShowFinished();

        // Loops forever between the current scale and 1.1 times it, half a second each way, until
        // Hide or the next Show kills it.
        activeTween = scanNewPageButton.transform.DOScale(scanNewPageButton.transform.localScale * 1.1f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    public override void Hide()
    {
        if (activeTween != null)
        {
            activeTween.Kill();
        }
        scanNewPageButton.transform.localScale = Vector3.one;

        base.Hide();
    }

    private void OnSavedCharacterButton(SavedCharacterButton savedModelButton)
    {

        if (savedModelButton.IsUnlocked)
        {
            CanvasManager.FadeInSceneTransition(fadeInDuration: 1f, fadeOutDuration: 0.5f, onSceneFadeStarted:
                null, onSceneFadeTransition:
                null, onSceneFadeEnded: SceneController.Instance.LoadPlayScreen);
            // The target is stored before the scene loads because LoadModelOnPlayScreen reads it
            // only after AR initializes in the new scene.
            targetSavedCharacter = savedModelButton;
            // Subscribing to AR initialization only after the play screen loads ties the model
            // load to that scene's AR startup.
            SceneController.OnPlayScreenLoaded += () =>
            {
                ARManager.OnARInitialized += LoadModelOnPlayScreen;
            };
        }
        else
        {
            scanPageToUnlockMessage.gameObject.SetActive(false);
            scanPageToUnlockMessage.transform.SetParent(savedModelButton.transform, false);
            // A zero-duration tween sets the scale to zero at once, so the next tween pops the
            // hint from nothing to full size.
            scanPageToUnlockMessage.transform.DOScale(Vector3.zero, 0f);
            scanPageToUnlockMessage.gameObject.SetActive(true);
            scanPageToUnlockMessage.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        }
    }

    private void LoadModelOnPlayScreen()
    {
        playScreen = playScreen != null ? playScreen : CanvasManager.GetView(Views.Play) as PlayScreen;
        playScreen.LoadSavedModel(targetSavedCharacter.ModelData);
        // Unsubscribing after one use keeps a later AR initialization from loading the model
        // again.
        ARManager.OnARInitialized -= LoadModelOnPlayScreen;
    }

    protected override IEnumerator ShowAnimation()
    {

        // OnShowFinished runs only after the 0.8 second fade, so the scan button starts pulsing
        // once the screen is fully shown.
        yield return canvasGroup.DOFade(1f, 0.8f).WaitForCompletion();
        OnShowFinished();
    }

    protected override IEnumerator HideAnimation()
    {
        yield return canvasGroup.DOFade(0, 0.8f).WaitForCompletion();
        OnHideFinished();
    }
}
