/*
 * Runs the AR play view, from showing and hiding the screen to loading coloured models, photos and
 * video recording. Show turns on gestures, tracking, the particle placer and auto-rotation, and
 * Hide and Clean undo them. LoadModel asks ColorModelManager for a model by name and shows a
 * loading popup while progress arrives. OnModelLoaded then puts the model on one of two pivots,
 * registers it with ModelsHolder and reveals the right panel of camera buttons. Game events save
 * scanned textures, reset and restart AR when tracking is found, and hide the right panel when no
 * model is left. The menu, particle placer, watermark and scan-effect flag are shared by all these
 * paths.
 */
using System.Collections;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using VideoRecorder;

public class PlayScreen : View {
    [SerializeField] private GameObject markerTracker;
    [SerializeField] private GameObject main;
    [SerializeField] private GameObject scanArea;
    [SerializeField] private GameObject topBarPanel;
    [SerializeField] private AddElementsMenu bottomPanel;
    /// <summary>
    /// Static, so it is shared by every PlayScreen. Awake resets it and StartRecording sets it
    /// before the microphone check, so a denied attempt still leaves it true.
    /// </summary>
    public static bool isRecordButtonClicked = false;
    
    [SerializeField] private RectTransform rightPanel;
    /// <summary>
    /// Written into both offsetMin.x and offsetMax.x by HideRightPanel, which slides the panel
    /// sideways without resizing it. ShowRightPanel writes 0 to both.
    /// </summary>
    [SerializeField] private float rightPanelHiddenPositionX;

    [SerializeField] private FailsafeController failsafeController;
    [SerializeField] private ParticlePlacer particlePlacer;

    [SerializeField] private Button touchArea;

    [SerializeField] private GameObject topPanel;
    [SerializeField] private Image bookLogo;

    [SerializeField] private EvmevanButton scanEffectSwitchButton;
    [SerializeField] private Vuetton switchCameraButton;
    [SerializeField] private Vuetton takePhotoButton;
    [SerializeField] private Vuetton recordVideoButton;

    [SerializeField] private VideoRecordingPanel videoRecordingPanel;

    private Coroutine preloadAllModelsCoroutine;

    /// <summary>
    /// Created from a Resources prefab on the first photo and reused afterwards by activating and
    /// deactivating it.
    /// </summary>
    private WaterMarker waterMark;

    /// <summary>
    /// Starts true. It is flipped by the switch button and forced on by ScanEffects. In the
    /// "frozen" book it also decides whether models loaded from disk get scan effects.
    /// </summary>
    private bool scanEffectEnabled = true;

    public ParticlePlacer ParticlePlacer => particlePlacer;

    public bool IsInRecordMode { get; set; }

    /// <summary>
    /// Looks the menu up in the scene when the serialized reference is null, so callers get a menu
    /// even before Awake or Show has resolved it.
    /// </summary>
    public AddElementsMenu BottomPanel {
        get {
            this.bottomPanel = this.bottomPanel ?? FindObjectOfType<AddElementsMenu>();
            return this.bottomPanel;
        }
    }

    public VideoRecordingPanel VideoRecordPanel => this.videoRecordingPanel;

    /// <summary>
    /// Looks for a failsafe controller in the scene first and loads the prefab from Resources only
    /// when none is found.
    /// </summary>
    protected override void Awake() {
        
        base.Awake();
        PlayScreen.isRecordButtonClicked = false;
        
        this.bottomPanel = FindObjectOfType<AddElementsMenu>();
        this.failsafeController = FindObjectOfType<FailsafeController>();
        
        if(this.failsafeController == null) {
            this.failsafeController = Resources.Load<FailsafeController>("Prefabs/FailsafeController");
        }
        
        
        // The second scene search tells a loaded prefab asset apart from a scene object. When the
        // field already came from the scene, nothing is instantiated.
        if(this.failsafeController != null && FindObjectOfType<FailsafeController>() == null) {
            // The field is pointed at the clone so later calls, such as WaitToShowFailsafe, reach
            // the live copy rather than the asset.
            var failsafeController = this.failsafeController = Instantiate(this.failsafeController);
            failsafeController.name = "FailsafeController";
            failsafeController.transform.SetParent(this.transform, false);
            failsafeController.BookAndPagesPopup.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// These three subscriptions are paired with the unsubscriptions in OnDisable.
    /// </summary>
    private void OnEnable() {
        GameEventManager.OnGameEvent += this.HandleOnGameEvent;
        DeviceManager.OnScreenOrientationChange += this.HandleScreenOrientationChange;
        CanvasManager.OnViewChanged += this.HandleOnViewChanged;
    }

    private void OnDisable() {
        Debug.Log("PlayScreen Disabled");
        CanvasManager.OnViewChanged -= this.HandleOnViewChanged;
        GameEventManager.OnGameEvent -= this.HandleOnGameEvent;
        DeviceManager.OnScreenOrientationChange -= this.HandleScreenOrientationChange;
    }

    /// <summary>
    /// Hides the scan-effect switch whenever another view becomes current. ToggleUI(true) shows it
    /// again if the book allows switching.
    /// </summary>
    private void HandleOnViewChanged(View currentView) {
        if(currentView.ViewId != Views.Play && this.scanEffectSwitchButton != null) {
            this.scanEffectSwitchButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The click lambdas read this.bottomPanel when clicked, so they use whatever reference Awake
    /// or Show resolved last.
    /// </summary>
    protected override void Start() {
        this.viewId = Views.Play;
        this.viewName = "Play";

        this.touchArea.onClick.AddListener(() => this.bottomPanel.HideAddElementMenu(false));

        //buttons right panel

        this.switchCameraButton.OnPointerClickAction = () => {
            // The background element is removed before the camera is switched.
            this.bottomPanel.BackgroundPanelButton.RemoveElement();
            SelfieModeController.Instance.SwitchCamera();
        };

        this.takePhotoButton.OnPointerClickAction = () => { this.OnTakePhotoButton(); };

        this.recordVideoButton.OnPointerClickAction = () => { this.StartRecording(); };

        this.scanEffectSwitchButton.OnPointerClickAction = () => { this.OnEffectSwitchButton(); };
    }

    private void OnEffectSwitchButton() {
        this.ToggleScanEffect(!this.scanEffectEnabled);
    }

    /// <summary>
    /// Stores the flag, tweens the button tint over 0.5 s (yellow when on, white when off) and
    /// passes the state to the camera effects.
    /// </summary>
    private void ToggleScanEffect(bool enabled) {
        this.scanEffectEnabled = enabled;
        this.scanEffectSwitchButton.GetComponent<Image>().DOColor(this.scanEffectEnabled ? Color.yellow : Color.white, 0.5f);
        Director.CameraEffects.ToggleEffect(enabled);
    }

    /// <summary>
    /// Works in priority order: skip an active tutorial, then close the add-elements menu, then
    /// cancel a running recording, and only otherwise fall back to the default back handling. Each
    /// branch returns, so one press does one thing.
    /// </summary>
    public override void OnDeviceBackButton() {
        if(this.bottomPanel.Tutorials.IsTutorialActive) {
            this.bottomPanel.Tutorials.SkipTutorial();
            return;
        }

        if(this.bottomPanel.MenuShown) {
            this.bottomPanel.HideAddElementMenu(false);
            return;
        }

        if(VideoRecorderController.IsRecording) {
            this.videoRecordingPanel.CancelVideoAndClose();
            return;
        }

        base.OnDeviceBackButton();
    }

    /* Buttons Right panel */

    private void OnTakePhotoButton() {
        GameEventManager.Emit(GameEventType.AchievementConfirmed);
        CanvasManager.PopupHolder.ClosePopup();
        // UI, background and top bar are hidden before the capture so they stay out of the
        // screenshot. Making the canvas non-interactable blocks a second capture until
        // ShowScreenshot turns it back on.
        this.ToggleUI(false);
        
        this.canvasGroup.interactable = false;

        if(this.waterMark == null) {
            WaterMarker markerPrefab = Resources.Load<WaterMarker>("Prefabs/WaterMarkHolder");
            this.waterMark = Instantiate(markerPrefab);
            // Parented under the content so the watermark is part of the captured image.
            this.waterMark.transform.SetParent(this.content.transform);
        } else {
            this.waterMark.gameObject.Activate();
        }
        
        /* disable Background */
        if(CanvasManager.CanvasBackground != null) {
            CanvasManager.CanvasBackground.gameObject.SetActive(false);
        }
        
        /* disable TopBar */
        CanvasManager.TopBarPanel.gameObject.SetActive(false);
        
        // The UI is restored only inside the flash callback, which runs after the screenshot
        // texture is delivered.
        ScreenshotController.Instance.TakeScreenshot(texture => {
            FlashEffect.Trigger(() => {
                this.ShowScreenshot(texture);
                
                /* enable Background */
                if(CanvasManager.CanvasBackground != null) {
                    CanvasManager.CanvasBackground.gameObject.SetActive(true); }
                /* enable TopBar */
                if (Director.LastScreenOrientation != ScreenOrientation.LandscapeLeft && 
                    Director.LastScreenOrientation != ScreenOrientation.LandscapeRight) {
                    // The top bar is restored only outside landscape, matching the orientation
                    // handler, which keeps it hidden in landscape.
                    CanvasManager.TopBarPanel.gameObject.SetActive(true);
                }
                this.ToggleUI(true);
            });
        });
    }

    private void ShowScreenshot(Texture2D texture) {
        this.canvasGroup.interactable = true;
        if(this.waterMark != null) {
            this.waterMark.gameObject.Deactivate();
        }
        
        // The sprite covers the whole texture with a centred pivot, for example a rect of 0,0 to
        // 1080,1920 for a 1080x1920 capture.
        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        
        var photoResults = CanvasManager.PopupHolder.ShowPopup<PhotoResultsPopup>();
        photoResults.ScreenshotPreview.sprite = sprite;
    }

    /// <summary>
    /// Handles three event types. Garbage collection and asset unloading run after every event,
    /// including unrelated ones, unless an exception is thrown first.
    /// </summary>
    private void HandleOnGameEvent(GameEvent gameEvent) {
        if(gameEvent.Type == GameEventType.TextureExtracted) {
            // The first value must be an ARMarker, otherwise the cast throws.
            var markerName = ((ARMarker)gameEvent.Values[0]).NFTDataName;
            var pageDefinition = Director.Instance.ColorBooksDatabase.GetPageByName(markerName);
            
            // A marker with no matching page throws, which stops the handler before anything is
            // saved.
            if(pageDefinition == null) {
                throw new Exception(string.Format("Can't find color page with marker: {0}", markerName));
            }
            
            // The extracted texture comes from the event context. A context that is not a
            // Texture2D is passed on as null.
            var savedModelData = Director.SavedModelsManager.SaveColorModel(markerName, pageDefinition.BundleFilename, gameEvent.Context as Texture2D);
            savedModelData.ColorPage = pageDefinition;
            
            this.bottomPanel.UpdateSavedModelsScrollButtons(savedModelData);
            
            GameEventManager.Emit(GameEventType.PageScanned, pageDefinition);
        }else if(gameEvent.Type == GameEventType.TrackingFound) {
            // Acts only when the loaded scene is "PlayScreen" and this view is visible. It clears
            // models and UI before starting AR again.
            if(SceneController.Instance.SceneName == "PlayScreen" && IsVisible) {
                ARController.Instance.UseVideoBackground = false;
                this.Clean();
                this.ToggleUI(false);
                ARManager.Instance.InitializeAR();
            }
        } else if(gameEvent.Type == GameEventType.ModelRemoved) {
            // The right panel is hidden only once no character remains on screen.
            if(ModelsHolder.IsCharacterOnScreen() == false) {
                this.HideRightPanel();
            }
        }
        
        
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    public override T Show<T>() {
        ((ModelGestures)Director.ARCamera.GetComponent("ModelGestures")).enabled = true;

        this.ToggleUI(true);

        /* disable Background */
        if(CanvasManager.CanvasBackground != null) {
            CanvasManager.CanvasBackground.gameObject.SetActive(false);
            // The background is hidden and moved behind the AR camera. Hide puts it back with
            // RestorePreviousLayer.
            CanvasManager.CanvasBackground.RenderBehindARCamera();
        }

        /* Switch to Dark corners */
        ((Image)CanvasManager.TopCornerDarkenedImage.GetComponent("Image")).enabled = true;

        //toggle tracks
        if(ARManager.Instance == null) {
            // The ARManager singleton may not be assigned yet, so the scene is searched instead.
            FindObjectOfType<ARManager>().ToggleTracking(true);
        } else {
            ARManager.Instance.ToggleTracking(true);
        }

        this.videoRecordingPanel.Hide();

        this.bottomPanel = this.bottomPanel ?? FindObjectOfType<AddElementsMenu>();
        if(this.bottomPanel != null) {
            //clear select buttons
            this.bottomPanel.HideAddElementMenu(true);
            // Selections are kept during a reload. The flag is cleared at the end of Show, so it
            // affects only one Show.
            if(!SetCameraParams.isReloading) {
                this.bottomPanel.ClearSelections();
            }
        }

        // Falls back from the serialized field to a child (inactive ones included), then to any
        // scene instance, and finally creates a new object, so Init has a target.
        this.particlePlacer = this.particlePlacer ?? GetComponentInChildren<ParticlePlacer>(true) ?? FindObjectOfType<ParticlePlacer>() ?? new GameObject("ParticlePlacer").AddComponent<ParticlePlacer>();
        this.particlePlacer.Init();

        // Auto-rotation is enabled only while the AR controller is running.
        if(ARController.Instance == null) {
            ARController arCtrl = FindObjectOfType<ARController>();
            if(arCtrl.Running) {
                Director.ToggleAutoRotation(true);
            }
        } else if(ARController.Instance.Running) {
            Director.ToggleAutoRotation(true);
        }

        Director.SoundManager.StopMusic(0.4f);
        SetCameraParams.isReloading = false;
        return base.Show<T>();
    }

    protected override void OnShowFinished() {
        base.OnShowFinished();
        // The failsafe wait starts only after the fade-in has completed.
        this.failsafeController.WaitToShowFailsafe();
    }

    protected override IEnumerator ShowAnimation() {
        // Alpha is reset to 0 so the 0.3 s fade always starts from fully transparent.
        this.canvasGroup.alpha = 0;
        yield return this.canvasGroup.DOFade(1, 0.3f).WaitForCompletion();
        this.OnShowFinished();
    }

    protected override IEnumerator HideAnimation() {
        yield return this.canvasGroup.DOFade(0, 0.3f).WaitForCompletion();
        this.OnHideFinished();
    }
    
    private void HandleScreenOrientationChange(ScreenOrientation currentOrientation) {

        var bottomPanelExplanationFTUE = this.bottomPanel.Tutorials.BottomPanelExplanationFTUE;

        // No layout changes are made while the bottom-panel explanation tutorial is showing.
        if(bottomPanelExplanationFTUE.activeInHierarchy) {
            return;
        }

        if(CanvasManager.PopupHolder.CurrentPopup != null) {
            var currentPopupType = CanvasManager.PopupHolder.CurrentPopup.GetType();
            // Any popup other than the five listed types is closed when the device rotates.
            if(currentPopupType != typeof(LoadingPopup) &&
                currentPopupType != typeof(PhotoResultsPopup) &&
                currentPopupType != typeof(VideoResultsPopup) &&
                currentPopupType != typeof(BookAndPagesPopup) &&
                currentPopupType != typeof(AchievementsPopup)) { CanvasManager.PopupHolder.ClosePopup(); }
        }

        Debug.Log($" Orientation change = {currentOrientation}");

        if (currentOrientation == ScreenOrientation.LandscapeLeft ||
            currentOrientation == ScreenOrientation.LandscapeRight) {
            this.topBarPanel.SetActive(false);
            this.topPanel.SetActive(false);
            // The bottom panel changes after a 0.15 s delay. The true argument makes the delay
            // ignore Time.timeScale.
            DOVirtual.DelayedCall(0.15f, () => bottomPanel.gameObject.SetActive(false), true);
        } else if(currentOrientation == ScreenOrientation.Portrait ||
                   currentOrientation == ScreenOrientation.PortraitUpsideDown) {
            this.topBarPanel.SetActive(true);
            this.topPanel.SetActive(true);
            DOVirtual.DelayedCall(0.15f, () => bottomPanel.gameObject.SetActive(true), true);
        }
    }

    /// <summary>
    /// The order matters: the markers are built from the current book before tracking starts on
    /// that marker array.
    /// </summary>
    private void CreateAndLoadMarkers() {
        CanvasManager.PopupHolder.ShowPopup<LoadingPopup>();

        ARManager.Instance.BuildBookMarkers(Director.Instance.ColorBooksDatabase.CurrentColorBook);

        ARController.Instance.StartTracking(ARManager.Instance.Markers.ToArray());
        ARManager.Instance.ToggleTracking(true);

        this.ToggleUI(true);
    }

    public override T Hide<T>() {
        Debug.LogError("Play screen hide called.");
        ((ModelGestures)Director.ARCamera.GetComponent("ModelGestures")).enabled = false;

        /* disable Background */
        if(CanvasManager.CanvasBackground != null) {
            // Undoes RenderBehindARCamera from Show.
            CanvasManager.CanvasBackground.RestorePreviousLayer();
        }

        /* disable Top Banner */
        CanvasManager.TopBannerBackground.gameObject.SetActive(false);

        /* disable Dark corners */
        ((Image)CanvasManager.TopCornerDarkenedImage.GetComponent("Image")).enabled = false;

        this.Clean();
        Director.GyroscopeManager.StopMonitor();
        Director.ToggleAutoRotation(false);
        this.particlePlacer.DeInit();

        if(this.preloadAllModelsCoroutine != null) {
            StopCoroutine(this.preloadAllModelsCoroutine);
        }

        // The handlers are also removed here, so a hidden screen stops reacting to orientation and
        // game events even while it stays enabled.
        DeviceManager.OnScreenOrientationChange -= this.HandleScreenOrientationChange;
        GameEventManager.OnGameEvent -= this.HandleOnGameEvent;
        this.HideRightPanel();
        return base.Hide<T>();
    }

    public void Clean() {
        ModelsHolder.CleanModels();
        this.HideRightPanel();
        this.CleanParticles();

        if(this.bottomPanel == null) {
            this.bottomPanel = FindObjectOfType<AddElementsMenu>();
        }

        // Hidden instantly with true, as in Show.
        this.bottomPanel.HideAddElementMenu(true);
        this.bottomPanel.ClearSelections();

        SelfieModeController.Instance.StopUpdateTexture(true);
        this.RemoveBackground();
        
        ColorModelManager.Instance.UnloadAllColorModels();

        Director.CameraEffects.CleanCameraEffects();

        ARManager.Instance.ToggleTracking(false);

        // The asset cache is purged only when it uses more than half of the allowed space. For
        // example, with a 1000 MB limit it is purged above 500 MB.
        if(Caching.spaceOccupied > Caching.maximumAvailableDiskSpace * 0.5f) {
            Caching.CleanCache();
        }

        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    public void CleanParticles() {
        if(this.particlePlacer != null) { 
            this.particlePlacer.CleanParticles(); 
        }
    }

    public void LoadSavedModel(SavedColorModelData modelToLoad) {
        this.StartCoroutine(this.WaitInitializationToLoadModel(modelToLoad));
    }

    /// <summary>
    /// Polls each frame until the AR controller is running and every marker of ARManager has
    /// loaded, then loads the saved model with its extracted texture.
    /// </summary>
    private IEnumerator WaitInitializationToLoadModel(SavedColorModelData modelToLoad) {
        while(!ARController.Instance.Running || ARMarker.LoadedMarkers < ARManager.Instance.Markers.Count) { yield return new WaitForEndOfFrame(); }
        this.LoadModel(modelToLoad.ColorModelId, modelToLoad.ExtractedTexture);
    }

    public void LoadModel(string name, Texture2D texture, bool scanned = true, int modelNumber = -1, Action<ColorModel> onModelLoaded = null) {
        // A duplicate model, or a full set of slots (ModelsCount equal to MaxModels), is only
        // logged and then ignored.
        if(ModelsHolder.IsCharacterOnScreen(name) == true) {
            Debug.LogFormat("Model {0} already on screen", name);
            return;
        }

        if(ModelsHolder.ModelsCount == ModelsHolder.MaxModels) {
            Debug.Log("Max models reached. Unload a model first to load a new one");
            return;
        }

        // Shared by the three callbacks below. Whichever of the start or progress callbacks runs
        // first creates the popup, and the completion callback closes it.
        LoadingPopup loadingPopup = null;

        Debug.LogError("Play screen Load model called.");

        ColorModelManager.Instance.LoadColorModel(name, (model) => {
            if(loadingPopup != null) {
                loadingPopup.Close();
            }
                    
            this.ToggleUI(true);
                    
            // When the model is null, the completion callback only closes the popup and turns the
            // UI back on.
            if(model != null) {
                this.OnModelLoaded(model, texture, modelNumber);
                if(onModelLoaded != null) {
                    onModelLoaded(model);
                }
                //scanned or save model from disk (only in frozen)
                if(scanned || (
                    Director.Instance.ColorBooksDatabase.CurrentColorBook.BookId == "frozen" 
                    && this.scanEffectEnabled)
                    ) {
                    // Scan effects run for freshly scanned models. Saved models get them only in
                    // the "frozen" book and only while the switch is on.
                    this.ScanEffects();
                }

            }
        }, () => {
            loadingPopup = loadingPopup ?? CanvasManager.PopupHolder.ShowPopup<LoadingPopup>();
            Debug.LogError("Loading pop up loaded");
        }, (progress) => {
            Debug.LogError("Loading pop up progress");
            loadingPopup = loadingPopup ?? CanvasManager.PopupHolder.ShowPopup<LoadingPopup>();
            loadingPopup.LoadingProgressBar.FillBarProgress = progress;
        });

        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    
    /// <summary>
    /// Forces the scan-effect switch on, clears any running camera effect, then starts the book's
    /// effect, extra particles and the appear sound.
    /// </summary>
    private void ScanEffects() {
        var colorbook = Director.Instance.ColorBooksDatabase.CurrentColorBook;
        this.ToggleScanEffect(true);
        Director.CameraEffects.CleanCameraEffects();
        Director.CameraEffects.StartCameraEffect(colorbook.cameraEffect);
        Director.CameraEffects.StartLoadModelExtraParticles();
        Director.SoundManager.PlayAppearSFX();
    }

    private void OnModelLoaded(ColorModel model, Texture2D texture, int modelNumber = -1) {
        if(model == null) {
            return;
        }

        Debug.LogError("Play screen OnModelLoaded called.");

        model.ApplyTexture(texture);
        Transform pivot = null;
        
        // A modelNumber of 1 or 2 picks that pivot directly. Any other value, such as the default
        // -1, lets ModelsHolder choose, and the number is derived from the pivot it returns.
        if(modelNumber != 1 && modelNumber != 2) {
            pivot = ModelsHolder.SelectPivot();

            modelNumber = pivot == ModelsHolder.FirstModelPivot ? 1 : 2;
        } else if(modelNumber == 1) {
            pivot = ModelsHolder.FirstModelPivot;
        } else {
            pivot = ModelsHolder.SecondModelPivot;
        }
        
        model.transform.SetParent(pivot.transform, false);
        model.transform.localPosition = new Vector3(0, 0, 0);
        // Placed at the pivot origin and turned 180 degrees around Y, so every model starts with
        // the same local pose.
        model.transform.localEulerAngles = new Vector3(0, 180, 0);

        var modelName = model.name;

        ModelsHolder.SetModel(pivot, model);

        // The whole model hierarchy is moved onto the pivot's layer.
        Utils.SetLayerRecursively(model.gameObject, pivot.gameObject.layer);

        ModelsHolder.ResetCameraPosition(false);

        // Gyroscope monitoring starts with 45 here only when the AR canvas has no background
        // sprite. ChangeBackground uses 30.
        if(ARCanvas.Instance.Background.sprite == null) {
            Director.GyroscopeManager.StartMonitor(Director.ARCamera.transform, 45);
        }
        
        this.bottomPanel.UpdateLoadedCharacterPanelButtons();
        
        if(model.ColorPageDefinition == null) {
            // The model's GameObject name is used as the bundle filename to look up its page.
            model.ColorPageDefinition = Director.Instance.ColorBooksDatabase.GetPageByBundleFilename(modelName);
        }
        
        var modelSetter = FindObjectOfType<ModelSetter>();
        if(modelSetter != null) {
            modelSetter.Init(model.gameObject, model.ColorPageDefinition.GizmoPreview);
        }

        // Marker tracking stops once more than one model is on screen and restarts when there is
        // one.
        if(ModelsHolder.ModelsCount > 1) {
            ARController.Instance.StopTrackingMarkers();
        } else {
            ARController.Instance.StartTrackingMarkers();
        }
        
        this.ParticlePlacer.RecognizeModelMeshes(model);
        
        Director.SoundManager.PlayCurrentIPMusic();
        
        /* Tutorials stuff */
        
        if(!Director.UserSettingsManager.CompletedTutorials[0] 
           && ModelsHolder.ModelsCount == 1 
           && pivot == ModelsHolder.FirstModelPivot) {
            // Tutorial slot 0 is completed only by the first model landing on the first pivot, and
            // slot 1 by having two models. Each fires only while its flag is still false.
            Director.UserSettingsManager.CompletedTutorials[0] = true;
             bottomPanel.FirstCharacterPanelButton.ToggleNotification(true);
             GameEventManager.Emit(GameEventType.TutorialSkipped, "Add First Character Tutorial");
        }

        if(!Director.UserSettingsManager.CompletedTutorials[1] && ModelsHolder.ModelsCount == 2) {
            Director.UserSettingsManager.CompletedTutorials[1] = true;
            bottomPanel.SecondCharacterPanelButton.ToggleNotification(true);
             GameEventManager.Emit(GameEventType.TutorialSkipped, "Add Second Character Tutorial");
        }

        // Called after every successful load, so the camera buttons become usable.
        this.ShowRightPanel();

        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    public void UnloadModel(ColorModel model) {
        if(model == null) {
            Debug.Log("No model to unload");
            return;
        }

        Debug.Log(" model removed (playScreen) = " + model.ColorModelId);

        this.ParticlePlacer.CleanModelParticles(model);

        ModelsHolder.RemoveCharacter(model);
        
        this.bottomPanel.UpdateLoadedCharacterPanelButtons();
        
        // Tracking is switched back on after any removal.
        ARManager.Instance.ToggleTracking(true);
    }

    /// <summary>
    /// Looks up the character in the given slot and passes it to the overload above, which logs and
    /// returns when the slot is empty.
    /// </summary>
    public void UnloadModel(int modelNumber) {
        this.UnloadModel(ModelsHolder.GetCharacter(modelNumber));
    }

    /// <summary>
    /// A non-null sprite turns off tracking and the gyroscope. A null sprite, as sent by
    /// RemoveBackground, turns both back on with the gyroscope value 30.
    /// </summary>
    public void ChangeBackground(Sprite background) {
        ARCanvas.Instance.SetBackground(background);
        if(background != null) {
            ARManager.Instance.ToggleTracking(false);
            Director.GyroscopeManager.StopMonitor();
        } else {
            ARManager.Instance.ToggleTracking(true);
            Director.GyroscopeManager.StartMonitor(Director.ARCamera.transform, 30);
        }
        Resources.UnloadUnusedAssets();
    }

    public void RemoveBackground() {
        this.ChangeBackground(null);
    }

    /// <summary>
    /// Disabling drops the top bar and corners. Enabling refreshes the book logo and switch button
    /// and restores the bars and background. In both cases main ends up matching the enabled flag.
    /// </summary>
    public void ToggleUI(bool enabled) {
        if(!enabled) {
            Debug.LogError("Play screen Toggle UI called");
            CanvasManager.DisableTopBar();
            CanvasManager.DisableCorners();
        } else {
            this.bookLogo.sprite = Director.Instance.ColorBooksDatabase.CurrentColorBook.BookLogo;

            // Scan effects can be toggled in only some color books
            if(Director.Instance.ColorBooksDatabase.CurrentColorBook.CameraEffectCanBeSwitched) {
                this.scanEffectSwitchButton.gameObject.SetActive(true);
                this.scanEffectSwitchButton.GetComponent<Image>().sprite = Director.Instance.ColorBooksDatabase.CurrentColorBook.EffectSwitchButtonImage;
            } else {
                this.scanEffectSwitchButton.gameObject.SetActive(false);
            }

            CanvasManager.EnableTopBar();
            CanvasManager.EnableCorners();
            if(CanvasManager.CanvasBackground != null) {
                CanvasManager.CanvasBackground.gameObject.SetActive(true);
            }
        }

        this.main.SetActive(enabled);
    }

    public void ShowRightPanel() {
        this.rightPanel.offsetMin = new Vector2(0, this.rightPanel.offsetMin.y);
        this.rightPanel.offsetMax = new Vector2(0, this.rightPanel.offsetMax.y);
        // The buttons follow the panel's visibility so they cannot be pressed while the panel is
        // slid away.
        this.recordVideoButton.GetComponent<Button>().interactable = true;
        this.switchCameraButton.GetComponent<Button>().interactable = true;
        this.takePhotoButton.GetComponent<Button>().interactable = true;
    }

    public void HideRightPanel() {
        this.rightPanel.offsetMin = new Vector2(this.rightPanelHiddenPositionX, this.rightPanel.offsetMin.y);
        this.rightPanel.offsetMax = new Vector2(this.rightPanelHiddenPositionX, this.rightPanel.offsetMax.y);
        this.recordVideoButton.GetComponent<Button>().interactable = false;
        this.switchCameraButton.GetComponent<Button>().interactable = false;
        this.takePhotoButton.GetComponent<Button>().interactable = false;
    }
    
    /***********************/
    /*   R   E   C   O   R */
    /***********************/
    public void StartRecording() {
        PlayScreen.isRecordButtonClicked = true;
        
        // RecordVideo runs as the callback of the microphone check.
        NativePermissionChecker.instance.MicCheck(() => { this.RecordVideo(); });
    }
    
    
    private void RecordVideo() {
        
        // Disabled to block a second start. It is re-enabled only when the microphone permission
        // is missing.
        this.recordVideoButton.GetComponent<Button>().interactable = false;

        if(NativePermissionChecker.instance.hasMicPermission) {
            
            this.ToggleUI(false);
            
            Debug.LogError("Play screen RecordVideo condition true");
            
            // The preview coroutine runs on this object and receives the panel's Show as its
            // callback.
            StartCoroutine(VideoRecorderController.Instance.SaveVideoPreview(this.videoRecordingPanel.Show));
        } else {
            this.recordVideoButton.GetComponent<Button>().interactable = true;
        }
    }
    
    
    
    
    public void ToggleMarkerTrackerUpdate(bool enabled) {
        // Relies on a MarkerTracker component being present on markerTracker.
        this.markerTracker.GetComponent<MarkerTracker>().ToggleMarkerFoundEvents(enabled);
    }
}
