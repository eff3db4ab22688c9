/*
 * Switches a canvas between full-screen views and exposes the top bar, corner decoration, popup
 * holder and background through static accessors that all read the single Instance set in Awake. A
 * load finds the target view by id, type or reference, raises the click blocker and hides the
 * current view; the hide callback then calls SwitchView, which activates and shows the target,
 * deactivates the old view, fires the change event and drops the blocker. Scene fades reuse the
 * blocker's Image and tween its alpha with DOTween. Every static member goes through Instance, so
 * it needs a live manager between Awake and OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine.UI;

public class CanvasManager : MonoBehaviour
{
    #region Public Properties

    /// <summary>
    /// Handlers receive the view that has just become current, or whatever ForceOnViewChanged
    /// looked up.
    /// </summary>
    public delegate void ViewChangeHandler(View currentView);

    private static event ViewChangeHandler onViewChanged;
    /// <summary>
    /// Adding first removes the same delegate, so a handler that subscribes twice is still called
    /// once per change; removing a handler that is not subscribed has no effect.
    /// </summary>
    public static event ViewChangeHandler OnViewChanged
    {
        add
        {
            onViewChanged -= value;
            onViewChanged += value;
        }
        remove
        {
            onViewChanged -= value;
        }
    }


    #endregion

    #region Private Properties
    [SerializeField]
    private TopBarPanel topBarPanel;

    [SerializeField]
    private CanvasBackground canvasBackground;

    /// <summary>
    /// Set from the inspector or by Start, and replaced on every switch; LoadView compares against
    /// it to detect a request for the view already shown.
    /// </summary>
    [SerializeField]
    private View currentView;
    /// <summary>
    /// Set to the outgoing view at the start of each LoadView, and overwritten by LoadPreviousView
    /// with a fixed back target.
    /// </summary>
    private View previousView;

    /// <summary>
    /// Lookups use List.Find, so when two entries share an id or a type, the earlier one wins.
    /// </summary>
    [SerializeField]
    private List<View> views = new List<View>();

    [SerializeField]
    private PopupHolder popupHolder;

    [SerializeField]
    private DownloadInfo downloadInfo;

    [SerializeField]
    private Text labelVersion;

    [SerializeField]
    private GameObject topCorner;
    #endregion

    #region Static Properties

    /// <summary>
    /// Assigned in Awake; if several managers exist, the last one to wake replaces the others.
    /// </summary>
    public static CanvasManager Instance;

    /// <summary>
    /// Its Image is also the fade layer, so enabling it for a load can interrupt a running fade's
    /// visual state.
    /// </summary>
    public GameObject clickBlocker;

    #endregion

    #region Properties
    public static PopupHolder PopupHolder { get { return Instance.popupHolder; } set { Instance.popupHolder = value; } }
    /// <summary>
    /// Looked up lazily from the scene the first time it is read while unset; after that, the
    /// cached reference is returned.
    /// </summary>
    public static CanvasBackground CanvasBackground
    {
        get
        {
            if (Instance.canvasBackground == null)
            {
                Instance.canvasBackground = FindObjectOfType<CanvasBackground>();
            }

            return Instance.canvasBackground;
        }
        set
        {
            Instance.canvasBackground = value;
        }
    }
    public static View CurrentView
    {
        get
        {
            return Instance.currentView;
        }
        protected set
        {
            Instance.currentView = value;
        }
    }
    public static View PreviousView
    {
        get
        {
            return Instance.previousView;
        }
        protected set
        {
            Instance.previousView = value;
        }
    }
    public static TopBarPanel TopBarPanel
    {
        get
        {
            return Instance.topBarPanel;
        }
        set
        {
            Instance.topBarPanel = value;
        }
    }

    /// <summary>
    /// Both accessors rely on the child order of topCorner: child 0 is the banner background, child
    /// 1 is toggled by Show/HideTopCorner, and child 2 is the darkened image. Reordering the
    /// hierarchy changes what they return.
    /// </summary>
    public static Transform TopBannerBackground { get { return Instance.topCorner.transform.GetChild(0); } }
    public static Transform TopCornerDarkenedImage { get { return Instance.topCorner.transform.GetChild(2); } }

    #endregion

    #region Methods

    public static void ShowTopCorner()
    {
        Instance.topCorner.transform.GetChild(1).gameObject.SetActive(true);
    }
    public static void HideTopCorner()
    {
        Instance.topCorner.transform.GetChild(1).gameObject.SetActive(false);
    }


    #endregion

    #region Unity Lifecycle

    /// <summary>
    /// Set in Awake rather than Start so that other components can use the static members from
    /// their own Start.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Instance.topBarPanel = Instance.topBarPanel ?? FindObjectOfType<TopBarPanel>();
        Instance.topBarPanel.gameObject.SetActive(true);

        PreviousView = null;

        // On a normal game start after the first-run experience, every visible view except the
        // splash screen is hidden, and the splash view becomes current without being shown here.
        if (SceneController.Instance.isGameStart && !Director.UserSettingsManager.FirstTimeUserExperience)
        {
            for(int i = 0; i < views.Count; i++)
            {
                if(views[i].ViewId != Views.SplashScreen)
                {
                    if (views[i].IsVisible)
                        views[i].Hide();
                }
                else
                    currentView = views[i];
            }
        }

        // fadeOnly with a first argument of 0 fades the blocker to fully transparent and then
        // releases it.
        FadeInSceneTransition(0f, 0.5f,null,null,null,true);

        // The popup holder is filled in from the scene when the inspector left it empty, then
        // forced active.
        popupHolder = popupHolder ?? FindObjectOfType<PopupHolder>();
        popupHolder.gameObject.SetActive(true);

        if (labelVersion != null)
        {
            labelVersion.text = Director.ApplicationBuildNumber.ToString();
        }
    }

    private void OnDestroy()
    {
        // The static setters write through Instance, so Instance must be cleared last.
        TopBarPanel = null;
        PreviousView = null;
        CurrentView = null;
        CanvasBackground = null;
        Instance = null;
    }

    /// <summary>
    /// Performs the same scene-search fallback as Start for the top bar and the popup holder.
    /// </summary>
    private void GetReferences()
    {
        Instance.topBarPanel = Instance.topBarPanel ?? FindObjectOfType<TopBarPanel>();

        popupHolder = popupHolder ?? FindObjectOfType<PopupHolder>();
    }

    /// <summary>
    /// Polls once a second until the AR controller reports running, then waits five more seconds
    /// before force-showing the bar; it only runs when started with StartCoroutine.
    /// </summary>
    private IEnumerator ShowTopBar()
    {
        while (!ARController.Instance.Running)
        {
            yield return new WaitForSeconds(1.0f);
        }

        yield return new WaitForSeconds(5.0f);

        topBarPanel.ForceShow();

    }

    public static void EnableTopBar()
    {
        Debug.Log(" ++++ Show top bar panel(canvasManager)");
        Instance.topBarPanel.Show(true);
    }

    public static void DisableTopBar()
    {
        Instance.topBarPanel.Hide(true);
    }

    public static void DisableCorners()
    {
        Instance.topCorner.SetActive(false);
    }

    public static void EnableCorners()
    {
        Instance.topCorner.SetActive(true);
    }

    /// <summary>
    /// Loads a view by its unique view id
    /// </summary>
    /// <param name="viewId">View unique id</param>
    /// <param name="onShown">Called after the view finished show animation</param>
    /// <returns>Returns the view reference</returns>
    public static View LoadView(Views viewId, Action<View> onShown = null)
    {
        View targetView = Instance.views.Find(v => v.ViewId == viewId);

        // An unknown id logs and returns null before the blocker is raised, so no input is left
        // blocked.
        if (targetView == null)
        {
            Debug.LogErrorFormat("There is no view in collection with id {0}. Can't continue.", viewId);
            return null;
        }

        EnableClickBlocker();

        return LoadView(targetView, onShown);
    }

    /// <summary>
    /// Loads the view by type
    /// </summary>
    /// <typeparam name="T">Target view type</typeparam>
    /// <param name="onShown">Called after the view finished show animation</param>
    /// <returns>Returns the targeted view</returns>
    public static T LoadView<T>(Action<T> onShown = null) where T : View
    {
        // Matches the exact runtime type, so a subclass of T is not found; unlike the id overload,
        // a miss throws.
        T targetView = Instance.views.Find(v => v.GetType() == typeof(T)) as T;
        if (targetView == null)
        {
            throw new Exception("There is no view with type " + typeof(T));
        }

        EnableClickBlocker();

        // The callback is wrapped so that the caller receives the view already cast to T.
        return LoadView(targetView, (v) => { if (onShown != null) onShown(v as T); }) as T;
    }

    public static View LoadView(View targetView, Action<View> onShown = null)
    {
        // Asking for the view already shown returns at once, with no hide, no show and no change
        // event, and releases the click blocker that the by-id and by-type loads raised.
        if (targetView == CurrentView)
        {
            Debug.LogFormat("Already on view {0}", CurrentView.name);
            DisableClickBlocker();
            return CurrentView;
        }

        // Recorded before the hide starts, so the hide callback and SwitchView see the outgoing
        // view.
        PreviousView = CurrentView;

        EnableClickBlocker();

        // With no current view, the switch happens synchronously inside this call.
        if (PreviousView != null)
        {
            PreviousView.Hide((v) =>
            {
                Debug.LogFormat("{0} hidden", v.ViewName);
                SwitchView(targetView, onShown);
            });
        }
        else
        {
            SwitchView(targetView, onShown);
        }

        // CurrentView changes only in the hide callback, so the target is returned.
        return targetView;
    }

    /// <summary>
    /// Makes a view current directly, with no hide of the old view, no PreviousView update, no
    /// change event and no click blocker.
    /// </summary>
    public static void StartSceneView(Views viewId, Action<View> onShown = null)
    {
        View targetView = Instance.views.Find(v => v.ViewId == viewId);

        CurrentView = targetView;
        CurrentView.gameObject.SetActive(true);
        CurrentView.Show(onShown);

        Instance.topCorner.SetActive(CurrentView.ViewId != Views.FTUE);
    }

    /// <summary>
    /// Runs only once the previous view has finished hiding, or at once when there was none.
    /// </summary>
    private static void SwitchView(View targetView, Action<View> onShown = null)
    {
        CurrentView = targetView;
        CurrentView.gameObject.SetActive(true);
        CurrentView.Show(onShown);

		// The old view is deactivated only after the target has been activated and its Show
		// started.
		if (PreviousView != null)
			PreviousView.gameObject.SetActive(false);

        // Fires once Show has been started, not when the show animation finishes.
        if (onViewChanged != null)
            onViewChanged(CurrentView);

        // The corner decoration is hidden only for the first-run view.
        Instance.topCorner.SetActive(CurrentView.ViewId != Views.FTUE);

		// Released right after Show is started, so input may return while the show animation is
		// still running.
		DisableClickBlocker();
    }

    /// <summary>
    /// Back navigation follows a fixed map rather than the history: PageSelect or Store goes to
    /// Main, Play goes to PageSelect, and BoughtBook goes to Store. Any other view logs a warning
    /// and stays put. For example, from Play, PreviousView becomes the PageSelect view, LoadView
    /// hides Play and shows PageSelect, and PreviousView ends up as Play.
    /// </summary>
    public static void LoadPreviousView()
    {
        if (CurrentView.ViewId == Views.PageSelect || CurrentView.ViewId == Views.Store)
        {
            PreviousView = Instance.views.Find(v => v.ViewId == Views.Main);
        }
        else if (CurrentView.ViewId == Views.Play)
        {
            PreviousView = Instance.views.Find(v => v.ViewId == Views.PageSelect);
        }
        else if (CurrentView.ViewId == Views.BoughtBook)
        {
            PreviousView = Instance.views.Find(v => v.ViewId == Views.Store);
        }
        else
        {
            PreviousView = null;
        }

        if (PreviousView == null)
        {
            Debug.LogWarning("There is no previous view.");
            return;
        }

        LoadView(PreviousView);
    }

    public static void EnableClickBlocker()
    {
        Instance.clickBlocker.SetActive(true);
    }

    public static void FadeInSceneTransition(float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f, Action onSceneFadeStarted = null, Action onSceneFadeTransition = null, Action onSceneFadeEnded = null, bool fadeOnly = false)
    {
        // fadeOnly selects the single-tween FadeOutScene; otherwise the two-phase RollInScene
        // runs.
        if(!fadeOnly)
            Instance.StartCoroutine(Instance.RollInScene(fadeInDuration, fadeOutDuration, onSceneFadeStarted, onSceneFadeTransition, onSceneFadeEnded));
        else
            Instance.StartCoroutine(Instance.FadeOutScene(fadeInDuration, fadeOutDuration, onSceneFadeStarted, onSceneFadeTransition, onSceneFadeEnded));
    }

    /// <summary>
    /// Covers the screen and uncovers it again: the blocker fades to opaque over fadeInDuration,
    /// onSceneFadeTransition runs while the screen is covered, and then the blocker fades back to
    /// an alpha of 0.03 over fadeOutDuration.
    /// </summary>
    private IEnumerator RollInScene(float fadeInDuration, float fadeOutDuration, Action onSceneFadeStarted, Action onSceneFadeTransition, Action onSceneFadeEnded)
    {
        EnableClickBlocker();
        DOTween.Init();

        if (onSceneFadeStarted != null)
            onSceneFadeStarted();

       // WaitForCompletion keeps the transition callback from running until the screen is fully
       // covered.
       yield return Instance.clickBlocker.GetComponent<Image>().DOFade(1.0f, fadeInDuration).WaitForCompletion();

        if (onSceneFadeTransition != null)
            onSceneFadeTransition();

        // The blocker is disabled from the tween's OnComplete, while onSceneFadeEnded runs after
        // this yield rather than inside OnComplete.
        yield return Instance.clickBlocker.GetComponent<Image>().DOFade(0.03f, fadeOutDuration).OnComplete(()=> DisableClickBlocker());

        if (onSceneFadeEnded != null)
            onSceneFadeEnded();
    }

    /// <summary>
    /// The start and transition callbacks both run before any tween. The blocker's alpha then
    /// tweens to the value of fadeInDuration over a fixed 0.5 seconds.
    /// </summary>
    private IEnumerator FadeOutScene(float fadeInDuration, float fadeOutDuration, Action onSceneFadeStarted, Action onSceneFadeTransition, Action onSceneFadeEnded)
    {
        EnableClickBlocker();
        DOTween.Init();

        if (onSceneFadeStarted != null)
            onSceneFadeStarted();


        if (onSceneFadeTransition != null)
            onSceneFadeTransition();

        // Only a target alpha of 0 releases the blocker; for example, Start passes 0, so the
        // screen clears and input returns. onSceneFadeEnded runs in OnComplete in either case.
        yield return Instance.clickBlocker.GetComponent<Image>().DOFade(fadeInDuration, 0.5f).OnComplete(() => {

            if (fadeInDuration == 0)
                DisableClickBlocker();

            if (onSceneFadeEnded != null)
                onSceneFadeEnded();
            });

  
    }

 
    public static void DisableClickBlocker()
    {
        Instance.clickBlocker.SetActive(false);
    }

    /// <summary>
    /// Returns null when no view has the id.
    /// </summary>
    public static View GetView(Views view)
    {
        return Instance.views.Find(delegate (View x) { return x.ViewId == view; });
    }

    /// <summary>
    /// Notifies subscribers about a view without switching to it; an unknown id passes null.
    /// </summary>
    public static void ForceOnViewChanged(Views viewId)
    {
        View targetView = Instance.views.Find(v => v.ViewId == viewId);
        if (onViewChanged != null)
            onViewChanged(targetView);
    }

    #endregion

    #region Debug System

    /// <summary>
    /// Losing focus sets timeScale to 0 and regaining it sets timeScale to 1, which overrides any
    /// other value that was set meanwhile.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
            Time.timeScale = 1;
        else
            Time.timeScale = 0;
    }
    #endregion
}
