/*
 * Keeps one persistent instance that the rest of the app reaches through static properties for its
 * databases, managers and AR objects, and runs the startup sequence. Awake claims the singleton
 * and, when the game is starting and the first-time-experience flag is false, calls Initialize,
 * which starts InitCoroutine. That coroutine shows the splash screen, loads the databases,
 * transfers book markers, updates the remote config, prepares and downloads bundles, then opens
 * the first scene or view. Most static accessors read through Instance, so they fail if used
 * before an Awake has assigned it. Update and GyroscopeManager share the cached screen
 * orientation, and every scene load refreshes missing scene references.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Central access point for the databases and managers of the app; runs the startup sequence.
/// </summary>
public class Director : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; static accessors below dereference it without a null check.
	/// </summary>
	public static Director Instance;

	/// <summary>
	/// Serialized database references; InitCoroutine only loads from Resources the ones left empty
	/// here.
	/// </summary>
	[Header("Databases")]
	[SerializeField]
	private ColorParticlesDatabase colorParticlesDatabase;
	[SerializeField]
	private AchievementsDatabase achievementsDatabase;
	[SerializeField]
	private ColorBooksDatabase colorBooksDatabase;
	[SerializeField]
	private SimpleColorBookDataBase simpleColorBooksDatabase;
	[SerializeField]
	private BackgroundsDatabase backgroundsDatabase;
	[SerializeField]
	private FiltersDatabase filtersDatabase;

	[Header("ARTookit objects")]
	[SerializeField]
	private ARCamera arCamera;
	[SerializeField]
	private CameraEffects cameraEffects;

	[Space(20f)]
	[SerializeField]
	private GyroscopeManager gyroscopeManager;
	[SerializeField]
	private BundleManager bundles;
	[SerializeField]
	private ExtractionParams extractionParams;
	[SerializeField]
	private ColorModelManager colorModelsManager;
	[SerializeField]
	private SavedModelsManager savedModelsManager;
	[SerializeField]
	private UserSettingsManager userSettingsManager;
	[SerializeField]
	private SoundManager soundManager;
	/// <summary>
	/// Filled in Awake, and lazily during marker transfer if still null.
	/// </summary>
	private ARManager arManager;
	[SerializeField]
	private IAPController iapController;

	public ColorBookDefinition tmpCurrentColorBook;
	private AppConfig appconfig;
	/// <summary>
	/// Written only by the rotation toggles; GyroscopeManager reads it to decide whether a screen
	/// rotation resets the camera.
	/// </summary>
	private bool autoRotationEnabled;

	[SerializeField]
	private EventSystem es;
	[SerializeField]
	private int buildNumber;

	/// <summary>
	/// These two flags are read through PlayFTUE and AllBooksEnabled; playFTUE makes InitCoroutine
	/// jump straight to the FTUE scene before bundle loading.
	/// </summary>
	[Header("[Hint: Enable only for test builds]")]
	[SerializeField]
	private bool playFTUE;
	[SerializeField]
	private bool enableAllBooks;

	public bool colorAliveMsgCounted;

	[Space(30f)]
	private bool[] buttonsUsed = new bool[4];
	/// <summary>
	/// Compared with Screen.orientation every frame in Update.
	/// </summary>
	private ScreenOrientation lastScreenOrientation = ScreenOrientation.Portrait;
	/// <summary>
	/// Base camera rotation for each orientation, indexed like the Orientations enum: 0
	/// LandscapeLeft, 1 PortraitUpsideDown, 2 LandscapeRight, 3 Portrait. GyroscopeManager picks
	/// its entry by the same mapping.
	/// </summary>
	private Vector3[] initialARCameraRotation = new Vector3[] {
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, 0f, 90f),
		new Vector3(0f, 0f, 180f),
		new Vector3(0f, 0f, 270f)
	};
	[SerializeField]
	private string bookImagesUrl = "https://content.example/test/coloralive/BookImages";

	public static bool loadBundles = true;
	/// <summary>
	/// When false, InitCoroutine skips transferring book markers to the AR manager.
	/// </summary>
	public static bool loadMarkers = true;

	/// <summary>
	/// Values match the indexes of initialARCameraRotation.
	/// </summary>
	public enum Orientations
	{
		LandscapeLeft = 0,
		PortraitUpSideDown = 1,
		LandscapeRight = 2,
		Portrait = 3,
	}

	protected Director()
	{
	}

	#region Properties
	public static ARCamera ARCamera {
		get {
			return Instance.arCamera;
		}
	}

	public static CameraEffects CameraEffects {
		get {
			return Instance.cameraEffects;
		}
	}

	public static ColorModelManager ColorModelManager {
		get {
			return Instance.colorModelsManager;
		}
	}

	/// <summary>
	/// Unlike most accessors this is an instance property, yet it reads and writes the singleton's
	/// field rather than this object's.
	/// </summary>
	public ColorBooksDatabase ColorBooksDatabase {
		get {
			return Instance.colorBooksDatabase;
		}
		set {
			Instance.colorBooksDatabase = value;
		}
	}

	public SimpleColorBookDataBase SimpleColorBooksDatabase {
		get {
			return Instance.simpleColorBooksDatabase;
		}
		set {
			Instance.simpleColorBooksDatabase = value;
		}
	}

	public static ColorParticlesDatabase ColorParticlesDatabase {
		get {
			return Instance.colorParticlesDatabase;
		}
	}

	public static AchievementsDatabase AchievementsDatabase {
		get {
			return Instance.achievementsDatabase;
		}
	}

	public static BackgroundsDatabase BackgroundsDatabase {
		get {
			return Instance.backgroundsDatabase;
		}
	}

	public static FiltersDatabase FiltersDatabase {
		get {
			return Instance.filtersDatabase;
		}
	}

	public static UserSettingsManager UserSettingsManager {
		get {
			return Instance.userSettingsManager;
		}
	}

	public static SavedModelsManager SavedModelsManager {
		get {
			return Instance.savedModelsManager;
		}
	}

	public static GyroscopeManager GyroscopeManager {
		get {
			return Instance.gyroscopeManager;
		}
		set {
			Instance.gyroscopeManager = value;
		}
	}

	public static BundleManager Bundles {
		get {
			return Instance.bundles;
		}
	}

	public static ExtractionParams ExtractionParams {
		get {
			return Instance.extractionParams;
		}
	}

	public static ScreenOrientation LastScreenOrientation {
		get {
			return Instance.lastScreenOrientation;
		}
		set {
			Instance.lastScreenOrientation = value;
		}
	}

	/// <summary>
	/// Returns the live array, so a caller that changes an entry changes the rotation used by every
	/// later camera reset.
	/// </summary>
	public static Vector3[] InitialARCameraRotation {
		get {
			return Instance.initialARCameraRotation;
		}
	}

	public static SoundManager SoundManager {
		get {
			return Instance.soundManager;
		}
	}

	public static IAPController IAPController {
		get {
			return Instance.iapController;
		}
	}

	public static AppConfig AppConfig {
		get {
			return Instance.appconfig;
		}
	}

	public static bool[] ButtonsUsed {
		get {
			return Instance.buttonsUsed;
		}
		set {
			Instance.buttonsUsed = value;
		}
	}

	/// <summary>
	/// True from the moment the loading bar passes 10% until it reaches 100% in InitCoroutine.
	/// </summary>
	public static bool IsLoading {
		get;
		protected set;
	}

	/// <summary>
	/// Set to true by InitCoroutine when it sends the app into the FTUE scene.
	/// </summary>
	public static bool IsTutorialActive {
		get;
		set;
	}

	public static bool AutoRotationEnabled {
		get {
			return Instance.autoRotationEnabled;
		}
	}

	public static bool AllBooksEnabled {
		get {
			return Instance.enableAllBooks;
		}
	}

	public static bool PlayFTUE {
		get {
			return Instance.playFTUE;
		}
		set {
			Instance.playFTUE = value;
		}
	}

	public static string BookImagesURL {
		get {
			return Instance.bookImagesUrl;
		}
	}

	public static int ApplicationBuildNumber {
		get {
			return Instance.buildNumber;
		}
	}
	#endregion Properties

	#region Unity events
	public void Awake()
	{
		// The first Director survives scene loads; any later one destroys its own GameObject.
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad(this);
		} else {
			DestroyImmediate(gameObject);
		}

		// Startup runs only when SceneController reports a game start and the
		// first-time-experience flag is false; otherwise Awake stops here.
		if (!SceneController.Instance.isGameStart || UserSettingsManager.FirstTimeUserExperience) {
			return;
		}

		Initialize();
		Debug.Log("----Director Awake called");

		// Scale the drag threshold with the screen density
		int dragFactor = 6;
		int referenceDpi = 180;
		// The integer cast and the multiply before the divide keep this in whole pixels: at 360
		// dpi, 6 * 360 / 180 = 12 px; at 100 dpi, 600 / 180 = 3 px.
		int dragThreshold = dragFactor * (int)Screen.dpi / referenceDpi;
		if (es) {
			es.pixelDragThreshold = dragThreshold;
		}

		arManager = ARManager.Instance;
	}

	private void OnEnable()
	{
		// Paired with the removal in OnDisable so a disabled Director stops reacting to scene
		// loads.
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}

	private void OnDisable()
	{
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

	public void Update()
	{
		// On a change the new value is cached first, because GyroscopeManager reads
		// LastScreenOrientation to pick the camera's base rotation.
		if (lastScreenOrientation != Screen.orientation) {
			lastScreenOrientation = Screen.orientation;
			Utils.ChangeARCameraOrientation(false);
		}
	}

	public void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
	{
		Debug.Log("+++++Director OnLevelFinishedLoading");
		// Scene objects are recreated on each load, so missing references are found again before
		// anything uses them.
		GetReferences();

		// Both the PageSelect and PlayScreen scenes make the books database load with a null
		// argument.
		if (scene.name == "PageSelect") {
			Instance.colorBooksDatabase.LoadBook(null);
		}

		if (scene.name == "PlayScreen") {
			Instance.colorBooksDatabase.LoadBook(null);
		}
	}
	#endregion Unity events

	#region Initialization
	/// <summary>
	/// Needs Instance to be set, because the coroutine runs on it.
	/// </summary>
	public static void Initialize()
	{
		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Instance.StartCoroutine(InitCoroutine());
	}

	private static IEnumerator InitCoroutine()
	{
		// Overwrites the serialized manager with the component on this GameObject, which is null
		// if none is attached.
		Instance.colorModelsManager = Instance.GetComponent<ColorModelManager>();

		Screen.orientation = ScreenOrientation.AutoRotation;
		// Startup allows only the two portrait orientations; the landscape ones stay locked until
		// ToggleAutoRotation changes them.
		Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = true;
		Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = false;

		Localization.Init();

		SplashScreen splashScreen = CanvasManager.LoadView(Views.SplashScreen, null) as SplashScreen;
		// Polls once per frame until the splash view reports it has finished.
		while (!splashScreen.showingDone) {
			yield return null;
		}

		LoadingScreen loadingScreen = CanvasManager.GetView(Views.Loading) as LoadingScreen;
		// The bar moves 2, 10, 20, then 20 to 100 during the bundle download, and finally 100.
		loadingScreen.LoadingProgressBar.FillBarProgress = 2f;
		loadingScreen.ShowLoadingProgress();

		yield return new WaitForSeconds(1.5f);

		loadingScreen.LoadingProgressBar.FillBarProgress = 10f;
		IsLoading = true;
		Instance.lastScreenOrientation = Screen.orientation;

		// Each database uses the serialized reference first and falls back to Resources; a missing
		// one throws, which ends this coroutine and leaves the loading screen up.
		Instance.colorBooksDatabase = Instance.colorBooksDatabase ?? Resources.Load<ColorBooksDatabase>("Databases/ColorBooksDatabase");

		Instance.achievementsDatabase = Instance.achievementsDatabase ?? Resources.Load<AchievementsDatabase>("Databases/AchievementsDatabase");
		if (Instance.achievementsDatabase != null) {
			Instance.achievementsDatabase.Initialize();
		} else {
			throw new Exception("Can't find achievements database");
		}

		Instance.backgroundsDatabase = Instance.backgroundsDatabase ?? Resources.Load<BackgroundsDatabase>("Databases/BackgroundsDatabase");
		if (Instance.backgroundsDatabase != null) {
			Instance.backgroundsDatabase.Initialize();
		} else {
			throw new Exception("Can't find backgrounds database");
		}

		Instance.filtersDatabase = Instance.filtersDatabase ?? Resources.Load<FiltersDatabase>("Databases/FiltersDatabase");
		if (Instance.filtersDatabase != null) {
			Instance.filtersDatabase.Initialize();
		} else {
			throw new Exception("Can't find filters database");
		}

		Instance.colorParticlesDatabase = Instance.colorParticlesDatabase ?? Resources.Load<ColorParticlesDatabase>("Databases/ColorParticlesDatabase");
		if (Instance.colorParticlesDatabase != null) {
			Instance.colorParticlesDatabase.Initialize();
		} else {
			throw new Exception("Can't find particles database");
		}

		// The user settings and saved models managers are constructed when not assigned and
		// initialized before the marker and bundle steps that read them.
		Instance.userSettingsManager = Instance.userSettingsManager ?? new UserSettingsManager();
		Instance.userSettingsManager.Initialize();

		yield return new WaitForSeconds(0.25f);

		Instance.savedModelsManager = Instance.savedModelsManager ?? new SavedModelsManager();
		Instance.savedModelsManager.Initialize();

		yield return new WaitForSeconds(0.25f);

		if (Instance.colorBooksDatabase == null) {
			throw new Exception("Something is really wrong: can't find ColorBooks database");
		}

		if (loadMarkers) {
			Debug.Log("Transfering book markers");
			// Books are handled one at a time; each transfer coroutine finishes before the next
			// starts.
			for (int i = 0; i < Instance.colorBooksDatabase.ColorBooks.Count; i++) {
				ColorBookDefinition book = Instance.colorBooksDatabase.ColorBooks[i];
				if (Instance.arManager == null) {
					Instance.arManager = FindObjectOfType<ARManager>();
				}
				yield return Instance.StartCoroutine(Instance.arManager.TransferBookMarkers(book));
			}
		}

		Instance.appconfig = Instance.appconfig ?? global::AppConfig.Instance;
		// Asks for a remote config update only when some network is reachable.
		Instance.appconfig.updateConfigFromRemote = Application.internetReachability != NetworkReachability.NotReachable;
		yield return Instance.StartCoroutine(Instance.appconfig.UpdateConfig());

		if (Instance.extractionParams == null) {
			Instance.extractionParams = new ExtractionParams();
		}

		yield return new WaitForSeconds(0.5f);

		loadingScreen.LoadingProgressBar.FillBarProgress = 20f;

		// The FTUE shortcut leaves before bundles are set up, so the bar stays at 20 and IsLoading
		// stays true.
		if (Instance.playFTUE) {
			CanvasManager.FadeInSceneTransition(1f, 0.5f, null, null, SceneController.Instance.LoadFTUE, true);
			yield break;
		}

		if (Instance.bundles == null) {
			Instance.bundles = FindObjectOfType<BundleManager>();
		}

		if (Instance.bundles != null) {
			Instance.bundles.Init();

			// The first launch needs a connection to get the bundles manifest
			if (!BundleManager.BundlesManifestExists) {
				while (Application.internetReachability == NetworkReachability.NotReachable) {
					bool continueToApp = false;
					CanvasManager.PopupHolder.ShowPrompt("An internet connection is needed for first launch.\n Please, connect to a network to continue.", () => {
						continueToApp = true;
					});
					while (!continueToApp) {
						yield return null;
					}
					yield return new WaitForSeconds(1f);
				}
			}

			if (Application.internetReachability != NetworkReachability.NotReachable) {
				yield return Instance.StartCoroutine(Instance.bundles.UpdateManifestFromRemote(null));
			}

			// Unity reports ReachableViaLocalAreaNetwork for Wi-Fi or cable, so the checks below
			// treat that value as Wi-Fi.
			if (Instance.bundles.DownloadAllAtStart) {
				string[] toDownload = Instance.bundles.GetAllBundlesToDownload();
				if (toDownload.Length > 0) {
					bool downloadBundles = false;

					// The first full download keeps prompting until Wi-Fi is available; later
					// updates download only if Wi-Fi is already on, and otherwise are skipped for
					// this launch after the user confirms the prompt.
					if (!Instance.userSettingsManager.InitialDownloadComplete) {
						// The initial download is only allowed over Wi-Fi
						while (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork) {
							bool continueToApp = false;
							CanvasManager.PopupHolder.ShowPrompt("A Wi-Fi Internet connection is required to download content.\nConnect via Wi-Fi to continue.", () => {
								continueToApp = true;
							});
							while (!continueToApp) {
								yield return null;
							}
							yield return new WaitForSeconds(2.5f);
						}
						downloadBundles = true;
					} else if (Instance.userSettingsManager.InitialDownloadComplete && Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork) {
						bool continueToApp = false;
						CanvasManager.PopupHolder.ShowPrompt("New updates available.\nConnect to Internet via Wi-Fi to download updates.", () => {
							continueToApp = true;
						});
						while (!continueToApp) {
							yield return null;
						}
						downloadBundles = false;
					} else if (Instance.userSettingsManager.InitialDownloadComplete && Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
						downloadBundles = true;
					}

					yield return new WaitForSeconds(2.5f);

					if (downloadBundles) {
						yield return Instance.StartCoroutine(Instance.bundles.DownloadBundleSet(toDownload, (int totalToDownload, int downloaded) => {
							float percent = (float)downloaded / totalToDownload * 100f;
							// Maps the download onto the remaining 80% of the bar: with 30 of 60
							// bundles done, percent is 50 and the bar shows 20 + 0.8 * 50 = 60.
							loadingScreen.LoadingProgressBar.FillBarProgress = 20f + 0.8f * percent;
						}));

						// The flag is set only after a completed download, and SaveUserData is
						// emitted so it is stored.
						if (!Instance.userSettingsManager.InitialDownloadComplete) {
							Instance.userSettingsManager.InitialDownloadComplete = true;
							GameEventManager.Emit(GameEventType.SaveUserData);
						}
					}
				}
			}
		}

		loadingScreen.LoadingProgressBar.FillBarProgress = 100f;
		IsLoading = false;

		yield return new WaitForSeconds(0.75f);

		Application.runInBackground = false;

		// Chooses between the FTUE scene with the tutorial marked active and the main view,
		// depending on the first-time-experience flag.
		if (!UserSettingsManager.FirstTimeUserExperience) {
			IsTutorialActive = true;
			CanvasManager.FadeInSceneTransition(1f, 0.5f, null, null, SceneController.Instance.LoadFTUE, true);
		} else {
			CanvasManager.LoadView(Views.Main, null);
		}
	}

	/// <summary>
	/// Only fills references that are null, so assigned ones are kept across scene loads.
	/// </summary>
	public static void GetReferences()
	{
		if (GyroscopeManager == null) {
			GyroscopeManager = FindObjectOfType<GyroscopeManager>();
		}

		if (Instance.es == null) {
			Instance.es = FindObjectOfType<EventSystem>();
		}

		if (Instance.bundles == null) {
			Instance.bundles = FindObjectOfType<BundleManager>();
		}
	}
	#endregion Initialization

	#region AR and orientation
	/// <summary>
	/// The AR camera is found lazily on first use; ARController.Instance must exist, because its
	/// GameObject is switched together with the camera before AR starts or stops.
	/// </summary>
	public static void ToggleAR(bool on)
	{
		if (Instance.arCamera == null) {
			Instance.arCamera = FindObjectOfType<ARCamera>();
		}

		Instance.arCamera.gameObject.SetActive(on);
		ARController.Instance.gameObject.SetActive(on);

		if (on) {
			ARController.Instance.StartAR();
		} else {
			ARController.Instance.StopAR();
		}
	}

	public static void ToggleAutoRotation(bool enabled, float time = 0f)
	{
		// One chained assignment sets all four autorotate flags,
		// DeviceManager.AllowOrientationChange and the cached flag to the same value.
		Instance.autoRotationEnabled = DeviceManager.AllowOrientationChange =
			Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown =
			Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = enabled;
	}

	/// <summary>
	/// After the delay it changes only the axis the screen is not on: when the last orientation was
	/// landscape, the portrait flags change; otherwise the landscape flags.
	/// </summary>
	private static IEnumerator WaitToToggleAutoRotation(bool enabled, float time)
	{
		yield return new WaitForSeconds(time);

		Instance.autoRotationEnabled = enabled;

		if (LastScreenOrientation == ScreenOrientation.LandscapeLeft || LastScreenOrientation == ScreenOrientation.LandscapeRight) {
			Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = enabled;
		} else {
			Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = enabled;
		}

		DeviceManager.AllowOrientationChange = enabled;
	}

	/// <summary>
	/// Stops tracking, polls once per second until AR reports stopped, restarts it, polls until
	/// running, then rebuilds the current book's markers and turns tracking on once they have
	/// loaded.
	/// </summary>
	private IEnumerator ResetAR()
	{
		ARController.Instance.StopTrackingMarkers();
		ARController.Instance.StopTracking();

		while (ARController.Instance.Running) {
			yield return new WaitForSeconds(1f);
		}

		Debug.Log("********* AR Stopped");
		ARController.Instance.StartAR();

		while (!ARController.Instance.Running) {
			yield return new WaitForSeconds(1f);
		}

		Debug.Log("********* AR started");
		Instance.arManager.BuildBookMarkers(Instance.ColorBooksDatabase.CurrentColorBook, false);
		Instance.arManager.LoadMarkers(() => {
			Instance.arManager.ToggleTracking(true);
		});
	}
	#endregion AR and orientation
}
