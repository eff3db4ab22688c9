/*
 * Runs a first-run tutorial as one Unity view: the user scans a practice page, handles a 3D model,
 * takes a selfie, then picks what to do next. Control moves in a fixed chain. Show starts
 * TrackPage, which waits for camera permission and AR tracking and then animates the page holder
 * along a path. Update watches the holder's position and starts or cancels PageTracked, which on
 * success spawns the model and calls Gestures. Game events tick off four gestures, the next button
 * leads to TakeSelfie, and closing the photo popup leads to EndTutorial and the end-option panels.
 * Boolean fields shared by Update, the coroutines and the event handler mark the active step, and
 * SkipTutorial (skip button or device back) tears down the same AR, model and effect state and
 * goes to page select.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Inherits the View show/hide lifecycle; ShowAnimation and HideAnimation below replace the base
/// fades.
/// </summary>
public class FTUE : View
{
    [SerializeField]
    Vuetton skipButton;
    float XLimit = 130;
    float YLimit = 130;
    /// <summary>
    /// Starting y for the holder set in OnEnable; -130 lies outside the ±range box, so the page
    /// always starts unaligned and must be moved in before the hold step can begin.
    /// </summary>
    float initialOffset = -130f;
    [Header("Background")]
    [SerializeField]
    GameObject holder;
    [SerializeField]
    Image page;
    /// <summary>
    /// Half-width of the square box the holder's local position must sit in to count as aligned:
    /// (40, -60) is inside, (0, -130) is not.
    /// </summary>
    int range = 75; //Initial Value 75
    float accelerometerSpeed = 2.5f;
    /// <summary>
    /// Used twice: ActivateAccelerometer runs the holder path for double this (5 s), and TrackPage
    /// waits this plus one second (3.5 s) before activating it without a tap.
    /// </summary>
    float timeToActivateAccel = 2.5f;
    /// <summary>
    /// Seconds the holder must stay inside the box before PageTracked counts the scan as done.
    /// </summary>
    float trackPageTime = 2.5f;
    [Header("TrackPage")]
    [Space(20)]
    [SerializeField]
    GameObject trackedPage;
    [SerializeField]
    GameObject succeed;
    [SerializeField]
    GameObject trackPageMessagePanel;
    [SerializeField]
    Text trackPageMessageLabel;
    [SerializeField]
    ColorModel model;
    [SerializeField]
    Transform modelHolder;
    [SerializeField]
    Texture2D textureToApply;
    [SerializeField]
    GameObject cameraEffect;
    [SerializeField]
    Transform[] pivotsHolder;
    /// <summary>
    /// Local positions of pivotsHolder captured in OnEnable; they become the waypoints of the
    /// holder's path in ActivateAccelerometer.
    /// </summary>
    private Vector3[] pivotsHolderPosition;
    private bool accelerometerActive;
    /// <summary>
    /// Set by Update when the holder enters the box and PageTracked starts; cleared when it leaves
    /// before the hold completes, which also stops that coroutine.
    /// </summary>
    private bool pageTracked;
    /// <summary>
    /// Makes the hold voice-over play only on the first entry into the box, even if the user drifts
    /// out and back in.
    /// </summary>
    private bool pageTrackedStarted;
    /// <summary>
    /// Set once the hold wait ends; after that Update no longer cancels PageTracked when the holder
    /// leaves the box.
    /// </summary>
    private bool trackFinished;
    /// <summary>
    /// One-shot guard so ActivateAccelerometer runs once, whether the page tap or the TrackPage
    /// timer calls it first.
    /// </summary>
    private bool trackPageFirstStep;
    /// <summary>
    /// Effect object made in PageTracked and destroyed in EndTutorial; SkipTutorial finds it by its
    /// object name instead.
    /// </summary>
    private CameraEffects effect;
    //Gestures
    [Header("Gestures")]
    [Space(20)]
    [SerializeField]
    GameObject gestures;
    [SerializeField]
    Image gesturesActionCheck;
    [SerializeField]
    Image gesturesResizeCheck;
    [SerializeField]
    Image gesturesMoveCheck;
    [SerializeField]
    Image gesturesRotateCheck;
    [SerializeField]
    GameObject gesturesNextPanel;
    [SerializeField]
    Vuetton gesturesNextButton;

    /// <summary>
    /// Gate for HandleOnGameEvent: gesture events count only while this is true, from Gestures
    /// until all four gestures are seen.
    /// </summary>
    private bool onGestures;
    private bool modelTouched;
    private bool modelMoved;
    private bool modelRotated;
    private bool modelScaled;
    //Take Selfie
    [Header("Take Selfie")]
    [Space(20)]
    [SerializeField]
    GameObject topPanel;
    [SerializeField]
    GameObject bottomPanel;
    [SerializeField]
    GameObject rightPanel;
    [SerializeField]
    GameObject takeSelfie;
    [SerializeField]
    GameObject takeSelfieHand;
    [SerializeField]
    GameObject takeSelfieBackground;
    [SerializeField]
    Vuetton takePhotoButton;
    [SerializeField]
    GameObject postSelfie;
    [SerializeField]
    Vuetton postSelfieButton;
    private WaterMarker waterMark;

    private bool onTakeSelfie;
    private bool screenshotPrepared;
    //End FTUE
    [Header("End of Tutorial")]
    [Space(20)]
    [SerializeField]
    UnityEngine.UI.Button end;
    [SerializeField]
    GameObject messageEnd;
    [Space(10)]
    [SerializeField]
    GameObject endPanel;
    [SerializeField]
    UnityEngine.UI.Button keepPlayingButtonNHB;
    [SerializeField]
    UnityEngine.UI.Button scanNewPage;
    [SerializeField]
    UnityEngine.UI.Button whereBuyButton;
    [Space(10)]
    [SerializeField]
    GameObject whereCanIGetPanel;
    [SerializeField]
    UnityEngine.UI.Button whereCanIGetStoreButton;
    [SerializeField]
    UnityEngine.UI.Button whereCanIGetSampleButton;
    [Space(10)]
    [SerializeField]
    GameObject printPages;
    [SerializeField]
    GameObject dogPage;
    [SerializeField]
    GameObject catPage;
    [SerializeField]
    GameObject dogButton;
    [SerializeField]
    GameObject catButton;
    [SerializeField]
    UnityEngine.UI.Button exitButton;

    /// <summary>
    /// Set by EndOptionsPanel so the end-option panel opens once, even when the click path and the
    /// 5-second timeout in SkipMessageEnd both finish their fades.
    /// </summary>
    private bool endOptionPanelShown;

   
    public static string ZombiesBookId = "zombies";

    public static string ZombieDogPageName = "arzombiedog_05";

  
    //messages
    System.Collections.Hashtable messageString = new System.Collections.Hashtable();
    /// <summary>
    /// Keys into messageString; Awake fills in the localized text for the keys it adds, and callers
    /// read it back with ToString.
    /// </summary>
    public enum MESSAGES_FTUE
    {
        WELCOME_MESSAGE,
        START_SCREEN_QUESTION,
        TRACKPAGE_PRACTICE,
        TRACKPAGE_ALIGN_PAGE,
        TRACKPAGE_HOLD,
        TRACKPAGE_WOW
    }
    //time Delays
    float appearTime = .7f;
    float effectTime = .5f;
    float delay = .4f;
    float changeTextTime = 4;
    float bounceScale = .95f;

    
    /// <summary>
    /// Model spawned from Resources in PageTracked; EndTutorial and SkipTutorial destroy its object
    /// and clear this reference.
    /// </summary>
    private ColorModel instantiatedModel;
    private GameObject instantiatedModelObject;

    /// <summary>
    /// Loads the localized messages, subscribes to global game events (OnDestroy removes the
    /// handler), and wires the gesture-step next button and the skip button.
    /// </summary>
    protected override void Awake()
    {
        //messages
        this.messageString.Add(MESSAGES_FTUE.WELCOME_MESSAGE, Localization.GetText("FTUE_welcome"));  
        this.messageString.Add(MESSAGES_FTUE.TRACKPAGE_PRACTICE, Localization.GetText("FTUE_scan"));  
        this.messageString.Add(MESSAGES_FTUE.TRACKPAGE_ALIGN_PAGE, Localization.GetText("FTUE_line"));
        this.messageString.Add(MESSAGES_FTUE.TRACKPAGE_HOLD, Localization.GetText("FTUE_hold"));
        this.messageString.Add(MESSAGES_FTUE.TRACKPAGE_WOW, Localization.GetText("WOW!!"));

        //subscribe to actions
        GameEventManager.OnGameEvent += HandleOnGameEvent;

        // Leaving the gesture step hides its panel and opens the selfie step; this is the only
        // path from gestures to TakeSelfie.
        gesturesNextButton.OnPointerClickAction = () =>
        {
            gestures.SetActive(false);
            TakeSelfie();
        };

        skipButton.OnPointerClickAction = () =>
        {
            SkipTutorial();
        };
    }

    /// <summary>
    /// Runs on each enable: hides the top bar, resets the holder to its offset start and re-reads
    /// the pivot positions, so the path always follows the current pivot layout.
    /// </summary>
    void OnEnable()
    {
        CanvasManager.DisableTopBar();

        holder.SetActive(true);
        holder.transform.localPosition = new Vector3(0, initialOffset, 0);
        pivotsHolderPosition = new Vector3[pivotsHolder.Length];
        for (int i = 0; i < pivotsHolder.Length; i++) 
        {
            pivotsHolderPosition[i] = pivotsHolder[i].localPosition;
        }
    }

    /// <summary>
    /// Unsubscribes from the static event so a destroyed view no longer gets game events.
    /// </summary>
    void OnDestroy()
    {
        GameEventManager.OnGameEvent -= HandleOnGameEvent;
    }

    /// <summary>
    /// Polls the holder position each frame while the holder path is active and turns entering and
    /// leaving the box into starting and stopping PageTracked.
    /// </summary>
    void Update()
    {
        if (accelerometerActive)
        {
            // Strict bounds: with range 75, a position of exactly 75 on either axis counts as
            // outside.
            if (holder.transform.localPosition.x > -range && holder.transform.localPosition.x < range &&
            holder.transform.localPosition.y > -range && holder.transform.localPosition.y < range)
            {
                if (!pageTracked)
                {
                    pageTracked = true;
                    // Started by name so the string form of StopCoroutine below can stop it; Unity
                    // only stops a coroutine by name when it was started by name.
                    StartCoroutine("PageTracked");
                }
            }
            else
            {
                // Leaving the box cancels the hold and resets pageTracked so re-entering restarts
                // the full 2.5 s wait; once trackFinished is set, leaving has no effect.
                if (pageTracked && !trackFinished)
                {
                    pageTracked = false;
                    StopCoroutine("PageTracked");
                }
            }
        }
    }

    /// <summary>
    /// Turns on model gestures on the background camera, shows the view and top corner, plays the
    /// zombie book's music, then starts the page-tracking sequence.
    /// </summary>
    public override void Show()
    {
        CanvasManager.CanvasBackground.BackgroundCamera.GetComponent<ModelGestures>().enabled = true;
        base.Show();
        CanvasManager.ShowTopCorner();
        Director.SoundManager.PlayIPMusic(Director.Instance.ColorBooksDatabase.GetColorBookById(ZombiesBookId).IPMusic);
        StartCoroutine(TrackPage());
    }

    /// <summary>
    /// The hardware back button skips the whole tutorial rather than stepping back.
    /// </summary>
    public override void OnDeviceBackButton()
    {
        SkipTutorial();
    }

    #region ShowAnimation

    /// <summary>
    /// Sets alpha to 0 first so the 0.5 s fade always starts from invisible, then reports
    /// completion to the base view.
    /// </summary>
    protected override IEnumerator ShowAnimation()
    {
        canvasGroup.alpha = 0;
        yield return canvasGroup.DOFade(1, .5f).WaitForCompletion();
        OnShowFinished();
    }

    protected override IEnumerator HideAnimation()
    {
        yield return canvasGroup.DOFade(0, .5f).WaitForCompletion();
        OnHideFinished();
    }
    #endregion

    #region GameEventHandler
    /// <summary>
    /// Counts the four model gestures only while this view is current and the gesture step is open;
    /// each event type sets its flag and fades in its check mark over effectTime.
    /// </summary>
    void HandleOnGameEvent(GameEvent gameEvent)
    {
        if (CanvasManager.CurrentView.ViewId == Views.FTUE)
        {
            if (onGestures)
            {
                if (gameEvent.Type == GameEventType.ModelTouched)
                {
                    Director.UserSettingsManager.UnlockAchievement(Director.AchievementsDatabase.GetAchievementById("interactFirstChar"));
                    modelTouched = true;
                    gesturesActionCheck.DOFade(1, effectTime).SetEase(Ease.OutExpo);
                }
                else
                if (gameEvent.Type == GameEventType.ModelMove)
                {
                    modelMoved = true;
                    gesturesMoveCheck.DOFade(1, effectTime).SetEase(Ease.OutExpo);
                }
                else
                if (gameEvent.Type == GameEventType.ModelRotate)
                {
                    modelRotated = true;
                    gesturesRotateCheck.DOFade(1, effectTime).SetEase(Ease.OutExpo);
                }
                else
                if (gameEvent.Type == GameEventType.ModelScale)
                {
                    modelScaled = true;
                    gesturesResizeCheck.DOFade(1, effectTime).SetEase(Ease.OutExpo);
                }

                // Once all four flags are set, the step closes: later events are ignored and the
                // next panel appears.
                if (modelTouched && modelMoved && modelRotated && modelScaled)
                {
                    Director.UserSettingsManager.UnlockAchievement(Director.AchievementsDatabase.GetAchievementById("characterControlTutorial"));
                    Director.SoundManager.PlayVoiceOver("YOU_ROCK");
                    onGestures = false;
                    gesturesNextPanel.SetActive(true);
                    // Infinite yoyo between full size and 0.85 keeps the next button pulsing until
                    // the panel is left.
                    gesturesNextButton.transform.DOScale(new Vector3(.85f, .85f, 1f), .5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
                }
                else
                {
                    // Any event received during the step that leaves a gesture undone schedules a
                    // spoken prompt 1.5 s later for the first gesture still missing.
                    DOVirtual.DelayedCall(1.5f, () => VOGestures());
                }
            }
        }
    }
    #endregion
    #region GuideFunctions
    /// <summary>
    /// Prompts in a fixed order (tap, move, rotate, scale) and speaks only the first gesture not
    /// yet done; with everything done it says nothing.
    /// </summary>
    void VOGestures()
    {
        if (!modelTouched)
        {
            Director.SoundManager.PlayVoiceOver("TAP_MODEL");
        }
        else if (!modelMoved)
        {
            Director.SoundManager.PlayVoiceOver("MOVE_MODEL");
        }
        else if (!modelRotated)
        {
            Director.SoundManager.PlayVoiceOver("ROTATE_MODEL");
        }
        else if (!modelScaled)
        {
            Director.SoundManager.PlayVoiceOver("SCALE_MODEL");
        }
    }

    #endregion

    #region FTUE
    /// <summary>
    /// Waits for camera permission, starts AR on the zombie book and waits for the tracking
    /// callback. It then shows the welcome, practice and align messages with fixed pauses and
    /// finally starts the holder path.
    /// </summary>
    IEnumerator TrackPage()
    {   
        NativePermissionChecker.instance.CameraCheck();
        // Loops until permission is granted: wait out any request in progress, and if permission
        // is still missing, wait one second and ask again. There is no exit without permission.
        while(true)
        {
            while(NativePermissionChecker.RequestingPermission)
            {
                yield return null;
            }
            if(NativePermissionChecker.instance.hasCameraPermission)
            {
                break;
            }
            else
            {
                yield return new WaitForSeconds(1);
                NativePermissionChecker.instance.CameraCheck();
            }
            yield return null;
        }

        // Reached only with camera permission; enables the page overlay's first child image and
        // the model gestures before AR starts.
        trackedPage.transform.GetChild(0).GetComponent<Image>().enabled = true;
        ModelGestures.EnabledGestures = true;
        succeed.SetActive(false);
        Director.Instance.ColorBooksDatabase.SelectColorBook(ZombiesBookId);
        ARController.Instance.StartAR();

        bool continueFTUE = false;
        // The success callback switches the selfie camera and releases the wait loop below; no
        // failure callback is passed.
        ARController.Instance.StartTracking(() =>
        {
            SelfieModeController.Instance.SwitchCamera();
            continueFTUE = true;
        }, null);

        while (!continueFTUE)
        {
            yield return null;
        }

        trackPageMessageLabel.text = messageString[MESSAGES_FTUE.WELCOME_MESSAGE].ToString();
        Director.SoundManager.PlayVoiceOver("WELCOME_MESSAGE");
        trackPageMessagePanel.SetActive(true);
        ModelGestures.ResetModelGestures();
        // The welcome message stays up for 6 s before the tapping listener is added and the
        // practice steps begin.
        yield return new WaitForSeconds(6f);

        // From here a tap on the page starts the holder path early; the guard in
        // ActivateAccelerometer keeps the later timed call from running it again.
        trackedPage.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate
        {
            ActivateAccelerometer();
        });
        StartCoroutine(ChangeText(trackPageMessageLabel, messageString[MESSAGES_FTUE.TRACKPAGE_PRACTICE].ToString(), effectTime));
        Director.SoundManager.PlayVoiceOver("TRACKPAGE_PRACTICE");
        page.DOFade(1, 1f);
        yield return new WaitForSeconds(2f);
        StartCoroutine(ChangeText(trackPageMessageLabel, messageString[MESSAGES_FTUE.TRACKPAGE_ALIGN_PAGE].ToString(), effectTime));
        Director.SoundManager.PlayVoiceOver("TRACKPAGE_ALIGN_PAGE");
        // Waits 3.5 s (timeToActivateAccel + 1) after the align message, then activates the holder
        // path if no tap did so first.
        yield return new WaitForSeconds(timeToActivateAccel + 1);
        ActivateAccelerometer();
        yield return null;
    }

    /// <summary>
    /// Runs while the holder stays inside the box: shows the hold text and waits trackPageTime. On
    /// success it saves the practice page, spawns and textures the model, starts the camera effect
    /// and after 2 s moves on to Gestures.
    /// </summary>
    IEnumerator PageTracked()
    {
        // On re-entry the label already shows the hold text, so ChangeText leaves it unchanged.
        StartCoroutine(ChangeText(trackPageMessageLabel, messageString[MESSAGES_FTUE.TRACKPAGE_HOLD].ToString(), effectTime));

        if (!pageTrackedStarted)
        {
            Director.SoundManager.PlayVoiceOver("TRACKPAGE_HOLD");
            Debug.Log(" hold it");
            pageTrackedStarted = true;
        }

        yield return new WaitForSeconds(trackPageTime);
        // Set before the check so Update stops cancelling from this point on.
        trackFinished = true;
        if (pageTracked)
        {
            succeed.SetActive(true);
            accelerometerActive = false;
            // Moves the message panel to a band near the top (x 0.05–0.95, y 0.675–0.85) over 0.4
            // s, with an OutBack overshoot.
            trackPageMessagePanel.GetComponent<RectTransform>().DOAnchorMin(new Vector2(.05f, .675f), effectTime - .1f, snapping: false).SetEase(Ease.OutBack);
            trackPageMessagePanel.GetComponent<RectTransform>().DOAnchorMax(new Vector2(.95f, .85f), effectTime - .1f, snapping: false).SetEase(Ease.OutBack);
            StartCoroutine(ChangeText(trackPageMessageLabel, messageString[MESSAGES_FTUE.TRACKPAGE_WOW].ToString(), effectTime));
            Director.SoundManager.PlayVoiceOver("TRACKPAGE_WOW");

		    // The practice page is looked up by name; the PageScanned event and the saved model
		    // both use this definition.
		    ColorPageDefinition practicePage = Director.Instance.ColorBooksDatabase.GetPageByName("Zombies005");

		    //emit page scanned event
			GameEventManager.Emit(GameEventType.PageScanned, practicePage);
		    //save model
		    Director.SavedModelsManager.SaveColorModel(practicePage.name, practicePage.BundleFilename, practicePage.ColoredPageSample);
            //removing  [ Page pivot ]
            page.GetComponent<Image>().DOFade(0, effectTime);

            //Load FTUE model
            instantiatedModelObject = Instantiate(Resources.Load("FTUEModel/FTUEZombieDog") as GameObject);  // FTUEZombieDog Prefab
            // The prefab is parented under modelHolder, textured with textureToApply, shown at
            // double scale and turned 180° about Y.
            instantiatedModel = instantiatedModelObject.GetComponent<ColorModel>();
            instantiatedModel.transform.SetParent(modelHolder);
            instantiatedModel.ApplyTexture(textureToApply);
            instantiatedModel.transform.localScale = Vector3.one * 2;
            instantiatedModel.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            // Puts the model and every child on the UI layer; the camera effect below gets the
            // same layer.
            SetLayerOnAllRecursive(instantiatedModel.gameObject, LayerMask.NameToLayer("UI"));

            //Save FTUE model
		    Director.SavedModelsManager.SaveColorModel(model.ColorModelId, model.ColorModelId, instantiatedModel.AppliedTexture);
            //FX model
            effect = new GameObject().AddComponent<CameraEffects>();
            // SkipTutorial uses this exact name with GameObject.Find to remove the effect, so both
            // strings must match.
            effect.gameObject.name = "Camera Effect FTUE";

            effect.CleanCameraEffects();
            effect.StartCameraEffect(cameraEffect);
            // Moves the effect's first child to the world origin after the effect starts.
            effect.transform.GetChild(0).transform.position = Vector3.zero;
            SetLayerOnAllRecursive(effect.gameObject, LayerMask.NameToLayer("UI"));
            Director.SoundManager.PlayAppearSFX();

            // Gives the appear effect 2 s before the page overlay is hidden and the gesture step
            // opens.
            yield return new WaitForSeconds(2f);

            trackedPage.SetActive(false);
            Gestures();
        }
    }


    /// <summary>
    /// Opens the gesture step: clears the four flags, hides the next panel until they are all done,
    /// and plays the tap prompt after 2 s.
    /// </summary>
    private void Gestures()
    {        
        onGestures = true;
        modelTouched = modelMoved = modelRotated = modelScaled = false;
        gesturesNextPanel.SetActive(false);
        DOVirtual.DelayedCall(2, () =>
        {
            Director.SoundManager.PlayVoiceOver("TAP_MODEL");
        });
        gestures.SetActive(true);
    }


    /// <summary>
    /// Sets up the selfie step: hides the background canvas, binds the photo button, resets the
    /// step panels, shows the right panel with all its parents, and hides the skip button for the
    /// rest of the flow.
    /// </summary>
    void TakeSelfie()
    {            
        CanvasManager.CanvasBackground.Canvas.gameObject.SetActive(false);

        takePhotoButton.OnPointerClickAction = () =>
        {
            OnTakePhotoButton();
        };

        onTakeSelfie = true;
        screenshotPrepared = false;
        takeSelfieHand.SetActive(true);
        takeSelfieBackground.SetActive(false);
        postSelfie.SetActive(false);
        takeSelfie.SetActive(true);

        // The right panel may sit under inactive parents, so every ancestor is activated too.
        RecursiveActivateUp(rightPanel);

        skipButton.gameObject.SetActive(false);

        // Separate override-sorting canvases put the photo button at order 3 and the hand hint at
        // order 4, so the hand draws above the button. The raycasters let the re-sorted button
        // still take clicks.
        var takePhotoHolderCanvas = takePhotoButton.GetOrAddComponent<Canvas>();
        var takePhotoHolderRaycaster = takePhotoButton.GetOrAddComponent<GraphicRaycaster>();
        takePhotoHolderCanvas.overrideSorting = true;
        takePhotoHolderCanvas.sortingOrder = 3;

        var takeSelfieHandCanvas = takeSelfieHand.GetOrAddComponent<Canvas>();
        var takeSelfieHandRaycaster = takeSelfieHand.GetOrAddComponent<GraphicRaycaster>();
        takeSelfieHandCanvas.overrideSorting = true;
        takeSelfieHandCanvas.sortingOrder = 4;
    }

    /// <summary>
    /// Adds the watermark, hides the panels, button and hand so they stay out of the capture, then
    /// chains screenshot, flash and preview.
    /// </summary>
    void OnTakePhotoButton()
    {
        // ShowScreenshot destroys the watermark, and Unity's null check is true for destroyed
        // objects, so each later photo makes a new one from the prefab.
        if (waterMark == null)
        {
            var waterMarkPrefab = Resources.Load<WaterMarker>("Prefabs/WaterMarkHolder");
            waterMark = Instantiate(waterMarkPrefab); 
            waterMark.transform.SetParent(content.transform);
        }
        else
        {
            waterMark.gameObject.Activate();
        }

        GameEventManager.Emit(GameEventType.AchievementConfirmed);

        topPanel.SetActive(false);
        bottomPanel.SetActive(false);
        takePhotoButton.gameObject.SetActive(false);

        takeSelfieHand.SetActive(false);

        // The preview opens only after the capture callback and then the flash callback, in that
        // order.
        ScreenshotController.Instance.TakeScreenshot((Texture2D texture) =>
        {
            FlashEffect.Trigger(() =>
            {
                ShowScreenshot(texture);
            });
        });
    }

    /// <summary>
    /// Removes the watermark once the photo is taken and shows the capture in a popup with the
    /// filter panel hidden; closing the popup continues the tutorial.
    /// </summary>
    void ShowScreenshot(Texture2D texture)
    {
        if (waterMark != null)
        {
            Destroy(waterMark.gameObject);
        }
        // The sprite covers the whole texture with a centred pivot.
        Sprite shareSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        
        var photoResultPopup = CanvasManager.PopupHolder.ShowPopup<PhotoResultsPopup>(null);
        photoResultPopup.ScreenshotPreview.sprite = shareSprite;
        photoResultPopup.ToggleFilterPanel(false);
        photoResultPopup.OnClosed = (p) => OnTakeSelfieFinish();
    }

    /// <summary>
    /// Restores the panels hidden for the photo, unlocks the selfie achievement and shows the
    /// post-selfie message, whose fade-out ends the tutorial.
    /// </summary>
    void OnTakeSelfieFinish()
    {
        topPanel.SetActive(true);
        bottomPanel.SetActive(true);

        Director.UserSettingsManager.UnlockAchievement(Director.AchievementsDatabase.GetAchievementById("firstSelfie"));

        takeSelfieHand.SetActive(false);
        takeSelfieBackground.SetActive(false);
        postSelfie.SetActive(true);
        Director.SoundManager.PlayVoiceOver("AWESOME");
        var awesomePanel = postSelfie.transform.GetChild(0);
        // Punches the first child's scale by 20% of the post-selfie scale over 0.5 s.
        awesomePanel.DOPunchScale(postSelfie.transform.localScale * .2f, .5f);
        // The 3.5 s text fade drives timing here: the selfie panel closes and EndTutorial runs
        // only when it completes.
        awesomePanel.GetComponent<Text>().DOFade(0, 3.5f).SetEase(Ease.InQuint).OnComplete(() =>
        {
            takeSelfie.SetActive(false);
            EndTutorial();
        });
    }

    /// <summary>
    /// Marks the tutorial as done, emits the completion event, restores the background canvas,
    /// stops the selfie texture, destroys the model and effect, then shows the end message and
    /// starts its timeout.
    /// </summary>
    void EndTutorial()
    {
        Director.UserSettingsManager.FirstTimeUserExperience = true;

        GameEventManager.Emit(GameEventType.TutorialCompleted, "FTUE");

        CanvasManager.CanvasBackground.Canvas.gameObject.SetActive(true);

        SelfieModeController.Instance.StopUpdateTexture(true);

        if (instantiatedModelObject != null)
        {
            Destroy(instantiatedModelObject);
            instantiatedModel = null;
        }
        if (effect != null)
        {
            Destroy(effect.gameObject);
        }

        messageEnd.gameObject.SetActive(true);
        skipButton.gameObject.SetActive(false);
        end.transform.parent.gameObject.SetActive(true);
        Director.SoundManager.PlayVoiceOver("END");
        // Zero-duration colour tweens set the image and text to opaque white at once, so the
        // message is fully visible before its fades.
        messageEnd.transform.GetComponent<Image>().DOColor(Color.white, 0);
        messageEnd.transform.GetComponentInChildren<Text>().DOColor(Color.white, 0);
        StartCoroutine(SkipMessageEnd());

        // Clicking end fades the message, hides the holders, stops AR tracking, clears the
        // tutorial flag, disables gestures and fades into the page-select scene.
        end.onClick.AddListener(delegate
        {
            end.gameObject.SetActive(false);
            messageEnd.transform.GetComponent<Image>().DOFade(0, effectTime).SetEase(Ease.InQuint);
            messageEnd.transform.GetComponentInChildren<Text>().DOFade(0, effectTime).SetEase(Ease.InQuint).OnComplete(() =>
            {
                messageEnd.gameObject.SetActive(false);
                holder.SetActive(false);
                modelHolder.gameObject.SetActive(false);

                ARController.Instance.StopTrackingMarkers();
                ARController.Instance.StopTracking();

                Director.IsTutorialActive = false;

                CanvasManager.CanvasBackground.BackgroundCamera.GetComponent<ModelGestures>().enabled = false;
                CanvasManager.FadeInSceneTransition(1, .5f, null, null, SceneController.Instance.LoadPageSelect);
            });
        });
    }


    /// <summary>
    /// Adds an end-button listener that fades the message into the options panel, and after 5 s
    /// does the same fade without a click if the panel is not open yet.
    /// </summary>
    IEnumerator SkipMessageEnd()
    {
        end.onClick.AddListener(delegate
        {
            messageEnd.transform.GetComponent<Image>().DOFade(0, effectTime).SetEase(Ease.InQuint);
            messageEnd.transform.GetComponentInChildren<Text>().DOFade(0, effectTime).SetEase(Ease.InQuint).OnComplete(() =>
            {
                messageEnd.gameObject.SetActive(false);
                if (!endOptionPanelShown)
                {
                    EndOptionsPanel();
                }
            }
            );
        });
        // After 5 s the message fades out by itself and the options panel opens.
        yield return new WaitForSeconds(5);
        if (!endOptionPanelShown)
        {
            messageEnd.transform.GetComponent<Image>().DOFade(0, effectTime).SetEase(Ease.InQuint);
            messageEnd.transform.GetComponentInChildren<Text>().DOFade(0, effectTime).SetEase(Ease.InQuint).OnComplete(() =>
            {
                messageEnd.gameObject.SetActive(false);
                // Rechecked inside the callback because the click fade and the timeout fade can
                // both complete, and only the first should open the panel.
                if (!endOptionPanelShown)
                {
                    EndOptionsPanel();
                }
            }
            );
        }
    }

    /// <summary>
    /// Clears the end button's listeners, shows the end panel, animates its three buttons and binds
    /// their actions.
    /// </summary>
    void EndOptionsPanel()
    {
        // Removes both listeners added by EndTutorial and SkipMessageEnd, so the end button no
        // longer triggers them.
        end.onClick.RemoveAllListeners();
        endOptionPanelShown = true;

        endPanel.SetActive(true);
        // Each button scales to full size after appearTime (0.7 s) over 0.5 s; the bounce below
        // starts at 0.7 + 0.5 + 0.1 = 1.3 s, once that finishes.
        keepPlayingButtonNHB.transform.DOScale(Vector3.one, effectTime).SetEase(Ease.OutQuart).SetDelay(appearTime);
        scanNewPage.transform.DOScale(Vector3.one, effectTime).SetEase(Ease.OutQuart).SetDelay(appearTime);
        whereBuyButton.transform.DOScale(Vector3.one, effectTime).SetEase(Ease.OutQuart).SetDelay(appearTime);
        // Loops between full size and 0.95 forever; the shared id lets EndButtonPressed stop all
        // three at once.
        keepPlayingButtonNHB.transform.DOScale(new Vector3(bounceScale, bounceScale, 1f), effectTime).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetDelay(appearTime + effectTime + .1f).SetId("BouncedButtonsEndFTUE");
        scanNewPage.transform.DOScale(new Vector3(bounceScale, bounceScale, 1f), effectTime).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetDelay(appearTime + effectTime + .1f).SetId("BouncedButtonsEndFTUE");
        whereBuyButton.transform.DOScale(new Vector3(bounceScale, bounceScale, 1f), effectTime).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetDelay(appearTime + effectTime + .1f).SetId("BouncedButtonsEndFTUE");

        // Listeners are cleared before adding, so a repeated call leaves one handler per button.
        keepPlayingButtonNHB.onClick.RemoveAllListeners();
        keepPlayingButtonNHB.onClick.AddListener(delegate
        {
            EndButtonPressed();
            // Reads back the model PageTracked saved under model.ColorModelId and hands it to the
            // Play screen once it loads.
            var colorModelData = Director.SavedModelsManager.LoadSavedColorModelData(model.ColorModelId);
            CanvasManager.LoadView(Views.Play, (v) => (v as PlayScreen).LoadSavedModel(colorModelData));
        });
        scanNewPage.onClick.RemoveAllListeners();
        scanNewPage.onClick.AddListener(delegate
        {
            EndButtonPressed();
            CanvasManager.LoadView(Views.Play, null);
        });
        whereBuyButton.onClick.RemoveAllListeners();
        whereBuyButton.onClick.AddListener(delegate
        {
            WhereCanIGet(endPanel);

        });
    }


    /// <summary>
    /// Replaces the given panel with the where-to-get panel. Its store button opens the Store, and
    /// its sample button opens the print pages, whose exit button goes to Main.
    /// </summary>
    void WhereCanIGet(GameObject currentPanel)
    {
        // Zero-duration scales set the buttons to zero so the grow-in below starts from nothing.
        whereCanIGetStoreButton.transform.DOScale(Vector3.zero, 0);
        whereCanIGetSampleButton.transform.DOScale(Vector3.zero, 0);

        currentPanel.SetActive(false);
        whereCanIGetPanel.SetActive(true);

        whereCanIGetStoreButton.transform.DOScale(Vector3.one, effectTime).SetEase(Ease.OutQuart);
        whereCanIGetSampleButton.transform.DOScale(Vector3.one, effectTime).SetEase(Ease.OutQuart);
        // Bounce starts 0.6 s (effectTime + 0.1) after the grow-in, when it has finished; these
        // tweens have no id, so EndButtonPressed does not kill them.
        whereCanIGetStoreButton.transform.DOScale(new Vector3(bounceScale, bounceScale, 1f), effectTime).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetDelay(effectTime + .1f);
        whereCanIGetSampleButton.transform.DOScale(new Vector3(bounceScale, bounceScale, 1f), effectTime).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetDelay(effectTime + .1f);

        whereCanIGetStoreButton.onClick.AddListener(delegate
        {
            EndButtonPressed();
            CanvasManager.LoadView(Views.Store, null);
        });

        // Swaps to the print-pages panel and pops in the dog and cat pages, their buttons and the
        // exit button; the exit button is the only one that does not bounce.
        whereCanIGetSampleButton.onClick.AddListener(delegate
        {
            whereCanIGetPanel.SetActive(false);
            printPages.SetActive(true);

            dogPage.transform.DOScale(Vector3.zero, 0);
            catPage.transform.DOScale(Vector3.zero, 0);
            dogButton.transform.DOScale(Vector3.zero, 0);
            catButton.transform.DOScale(Vector3.zero, 0);
            exitButton.transform.DOScale(Vector3.zero, 0);

            dogPage.transform.DOScale(Vector3.one, effectTime).SetEase(Ease.OutQuart);
            catPage.transform.DOScale(Vector3.one, effectTime).SetEase(Ease.OutQuart);
            dogButton.transform.DOScale(Vector3.one, effectTime).SetEase(Ease.OutQuart);
            catButton.transform.DOScale(Vector3.one, effectTime).SetEase(Ease.OutQuart);
            exitButton.transform.DOScale(Vector3.one, effectTime).SetEase(Ease.OutQuart);

            dogPage.transform.DOScale(new Vector3(bounceScale, bounceScale, 1f), effectTime).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(effectTime + .1f);
            catPage.transform.DOScale(new Vector3(bounceScale, bounceScale, 1f), effectTime).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(effectTime + .1f);
            dogButton.transform.DOScale(new Vector3(bounceScale, bounceScale, 1f), effectTime).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(effectTime + .1f);
            catButton.transform.DOScale(new Vector3(bounceScale, bounceScale, 1f), effectTime).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(effectTime + .1f);

            exitButton.onClick.AddListener(delegate
            {
                EndButtonPressed();
                CanvasManager.LoadView(Views.Main, null);
            });
        });
    }

    //skips FTUE to move on to next screen
    void SkipTutorial()
    {
        // Leaves the tutorial from any step: restores the top bar and background canvas, removes
        // the model and effect, marks the tutorial done, emits the skip event, saves the practice
        // page model, stops AR and fades to page select.
        CanvasManager.EnableTopBar();
        
    	CanvasManager.CanvasBackground.Canvas.gameObject.SetActive(true);
        SelfieModeController.Instance.StopUpdateTexture(false);

    	holder.SetActive(false);

        if (instantiatedModelObject != null)
        {
            Destroy(instantiatedModelObject);
            instantiatedModel = null;
        }

        // The effect is found by the name PageTracked gave it, and is absent if the scan step was
        // never reached.
        var cameraFtue = GameObject.Find("Camera Effect FTUE");
        if (cameraFtue != null)
        {
            Destroy(cameraFtue.gameObject);
        }
        modelHolder.gameObject.SetActive(false);

        Director.UserSettingsManager.FirstTimeUserExperience = true;

        GameEventManager.Emit(GameEventType.TutorialSkipped, "FTUE");

        // The practice page model is saved here as well, so it is available whether the scan
        // finished or not.
        var practicePage = Director.Instance.ColorBooksDatabase.GetPageByName("Zombies005");
        Director.SavedModelsManager.SaveColorModel(practicePage.name, practicePage.BundleFilename, practicePage.ColoredPageSample);

        ARController.Instance.StopTrackingMarkers();
        ARController.Instance.StopTracking();

        Director.IsTutorialActive = false;

        CanvasManager.CanvasBackground.BackgroundCamera.GetComponent<ModelGestures>().enabled = false;
        CanvasManager.FadeInSceneTransition(1, .5f, null, null, SceneController.Instance.LoadPageSelect);
    }


    /// <summary>
    /// Cross-fades a label to new text: after delay, fades to transparent over time, swaps the
    /// text, then fades back to white. With effectTime 0.5 the text changes at 0.5 s and is fully
    /// shown at 1.0 s.
    /// </summary>
    IEnumerator ChangeText(Text label, string text, float time, float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        // Each message change also shows the skip button, so it reappears during page tracking.
        skipButton.gameObject.SetActive(true);
        // Identical text does nothing, which avoids a needless fade-out when the same message is
        // set again.
        if (!string.Equals(label.text, text))
        {
            label.DOColor(new Color(1, 1, 1, 0), time).SetEase(Ease.InQuint);
            yield return new WaitForSeconds(time);
            label.text = text;
            label.DOColor(Color.white, time).SetEase(Ease.OutQuint);
        }
        yield return null;
    }

    #endregion

    #region Helpers
    /// <summary>
    /// Starts the alignment phase once: fades the page overlay, shows the align text, turns on
    /// Update's box check and moves the holder along the pivot path.
    /// </summary>
    void ActivateAccelerometer()
    {
        if (!trackPageFirstStep)
        {
            trackPageFirstStep = true;
            trackedPage.GetComponent<Image>().DOFade(0, effectTime);
            StartCoroutine(ChangeText(trackPageMessageLabel, messageString[MESSAGES_FTUE.TRACKPAGE_ALIGN_PAGE].ToString(), effectTime));
            accelerometerActive = true;
            // Catmull-Rom path through the captured pivot positions over 5 s (timeToActivateAccel
            // * 2), in 2D side-scroller mode with path resolution 10.
            holder.transform.DOLocalPath(pivotsHolderPosition, timeToActivateAccel * 2, PathType.CatmullRom, PathMode.Sidescroller2D, 10, null);
            pageTracked = false;
        }
    }

    /// <summary>
    /// Shared cleanup before leaving from an end option: hides the end button and holder and stops
    /// the end-panel bounce tweens.
    /// </summary>
    void EndButtonPressed()
    {
        end.gameObject.SetActive(false);
        holder.SetActive(false);
        // Kills only tweens tagged with this id, without completing them, so buttons keep whatever
        // scale they had.
        DOTween.Kill("BouncedButtonsEndFTUE", false);
    }

    #endregion

    #region Utility methods
    IEnumerator ToggleScreenshotPrepared(bool value)
    {
        yield return new WaitForSeconds(.25f);
        screenshotPrepared = value;
    }
    /// <summary>
    /// Activates the object and then each parent up to the root, so it becomes active in the
    /// hierarchy.
    /// </summary>
    void RecursiveActivateUp(GameObject obj)
    {
        obj.SetActive(true);
        if(obj.transform.parent != null)
        {
            RecursiveActivateUp(obj.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Depth-first: sets the layer on the object and then on every descendant at any depth.
    /// </summary>
    void SetLayerOnAllRecursive(GameObject obj, int layer)
    {
        obj.layer = layer;
        foreach(Transform child in obj.transform)
        {
            SetLayerOnAllRecursive(child.gameObject, layer);
        }
    }
    #endregion
}
