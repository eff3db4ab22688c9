/*
 * Keeps one persistent AR setup object that turns the current colour book's pages into AR marker
 * objects and the tracked objects that sit on them, and drives AR start-up and restarts.
 * TransferBookMarkers copies each page's marker data files from streaming assets into persistent
 * storage. BuildBookMarkers then makes one marker and one tracked object per page. LoadMarkers
 * shows a loading popup, starts tracking those markers and, through a chain of callbacks, opens
 * the Play view. InitializeAR runs that whole sequence again, and the app calls it when it regains
 * focus in the Play view.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VideoRecorder;

public class ARManager : MonoBehaviour
{
	//Used to transfer markers dynamically from Unity Editor to Android
	public static String ARMarkersFolder = "ARMarkerData";
	/// <summary>
	/// Each page's marker data is these three files, named after the page, for example Page1.fset,
	/// Page1.fset3 and Page1.iset.
	/// </summary>
	public static readonly string[] EXTENSIONS = { ".fset", ".fset3", ".iset" };

	public static ARManager Instance { get { return instance; } }

	public List<ARMarker> Markers { get { return markers;} }
    public List<ARKeepTrackedObject> TrackedObjects { get { return trackedObjects; } }
    public ColorBookDefinition LoadedBook { get { return loadedBook; } }

    [SerializeField]
	private Transform trackedObjectsHolder;
    [SerializeField]
	private Transform markersHolder;
    [SerializeField]
	private bool loadMarkersWithoutBundles;

	private static ARManager instance;
	
	private List<ARMarker> markers = new List<ARMarker>();
    private List<ARKeepTrackedObject> trackedObjects = new List<ARKeepTrackedObject>();
	private ColorBookDefinition loadedBook;
    
	private GameObject markerSet;
    private GameObject trackedObjectsSet;

    private string filesNotFound;

	/// <summary>
	/// Adding first removes the same handler, so subscribing a handler twice still makes it run
	/// only once per initialization.
	/// </summary>
	public static event Action OnARInitialized {
		add { 
			_onARInitialized -= value;
			_onARInitialized += value;
		}
		remove { _onARInitialized -= value; }
	}
	private static Action _onARInitialized = null;
	
	public static string MarkersPath;

	private void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(this);
		} else {
			// A duplicate destroys itself and stops here, so it subscribes to nothing.
			DestroyImmediate(gameObject);
			return;
		}

	    CanvasManager.OnViewChanged += HandleOnViewChanged;

        // Destination root for marker files copied out of streaming assets; TransferBookMarkers
        // and TransferMarkerFilesSync depend on this being set here.
        MarkersPath = Path.Combine(Application.persistentDataPath, ARMarkersFolder);
    }

    private void OnDisable() {
        CanvasManager.OnViewChanged -= HandleOnViewChanged;
    }

    private bool appPaused;

    /// <summary>
    /// Only acts when focus comes back after OnApplicationPause has set appPaused. Returning from a
    /// video preview just clears the preview flag. In the Play view with the tracker running or the
    /// front camera on, it cancels any recording and restarts AR. In the Play view with AR idle, or
    /// in the FTUE view, it quits the app.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus) {
        if (appPaused  && hasFocus) {
            //if there is a video showing
            VideoResultsPopup videoResultsPopup = null;
            if (CanvasManager.PopupHolder.CurrentPopup is VideoResultsPopup)
                videoResultsPopup = CanvasManager.PopupHolder.CurrentPopup as VideoResultsPopup;

            // This path returns before appPaused is reset.
            if (videoResultsPopup != null && videoResultsPopup.isPlayingPreview) {
                videoResultsPopup.isPlayingPreview = false;
                return;
            }

            //cancel recording and restart AR to avoid crash.
            if (CanvasManager.CurrentView.ViewId == Views.Play && ARController.Instance.TrackerActive
                || CanvasManager.CurrentView.ViewId == Views.Play && SetCameraParams.Instance().isFront) {
                PlayScreen playscreen = CanvasManager.GetView(Views.Play) as PlayScreen;
                if (VideoRecorderController.IsRecording) {
                    playscreen.VideoRecordPanel.CancelVideoAndClose();
                }
                if (videoResultsPopup != null && !videoResultsPopup.isPlayingPreview) {
                    VideoRecorderController.Instance.DeleteVideo();
                    videoResultsPopup.Close();
                }
                playscreen.Clean();
                playscreen.ToggleUI(false);

                ARController.Instance.UseVideoBackground = false;
                // restart the AR
               InitializeAR();
            }// if the ftue is showing quit
            else if (CanvasManager.CurrentView.ViewId == Views.Play && !ARController.Instance.TrackerActive && !SetCameraParams.Instance().isFront
                    || CanvasManager.CurrentView.ViewId == Views.FTUE) {
                Application.Quit();
            }
            // hasFocus is true at this point, so appPaused always ends up false.
            appPaused = !hasFocus;
        }
    }

    public bool forceReload;

    private void OnApplicationPause(bool pauseStatus) {
        appPaused = pauseStatus;

        // Set on both pause and resume while the PageSelect view is current.
        if (CanvasManager.CurrentView.ViewId == Views.PageSelect)
            forceReload = true;

    }


    private void HandleOnViewChanged(View currentView)
	{
    }

	/// <summary>
	/// Runs the per-page copies one after another, because each is awaited with yield return
	/// StartCoroutine before the next starts. filesNotFound is cleared first, so the warning only
	/// covers this call.
	/// </summary>
	public IEnumerator TransferBookMarkers(ColorBookDefinition book) {
		if (!Directory.Exists(MarkersPath)) {
			Directory.CreateDirectory(MarkersPath);
		}

		var bookMarkersPath = Path.Combine(ARMarkersFolder, book.name);
		filesNotFound = string.Empty;
		
		var colorPages = book.ColorPages;
		for (var i = 0; i < colorPages.Count; i++) {
			yield return StartCoroutine(TransferMarkerFilesSync(bookMarkersPath, colorPages[i].name));
		}
		if (filesNotFound != string.Empty) {
			Debug.LogWarningFormat("These marker files weren't found: {0}", filesNotFound);
		}

        yield return null;
	}

    /// <summary>
    /// Source and destination differ in layout: book "BookA" page "Page1" reads from
    /// streamingAssets/ARMarkerData/BookA/Page1/Page1.fset and writes to
    /// MarkersPath/Page1/Page1.fset, so the output folder is keyed by page name only.
    /// </summary>
    IEnumerator TransferMarkerFilesSync(string bookMarkersPath, string filename) {
        var inDir = Path.Combine(Application.streamingAssetsPath, Path.Combine(bookMarkersPath, filename));
        var outDir = Path.Combine(MarkersPath, filename);
        
        var dir = new DirectoryInfo(outDir);
        if (!dir.Exists) {
            dir.Create();
        }
        
        for (var i = 0; i < EXTENSIONS.Length; i++) {
            var file = filename + EXTENSIONS[i];
            var inFilePath = Path.Combine(inDir, file);
            var outFilePath = Path.Combine(outDir, file);

            // An existing copy is never replaced, so changed marker data in streaming assets will
            // not reach a device that already has the file.
            if (File.Exists(outFilePath)) continue; // No need to overwrite the file
         
            // WWW is used instead of File reads because streaming asset paths can be URLs or
            // archive paths on some platforms, such as Android.
            var www = new WWW(inFilePath);
            yield return www;
         
            // A file that fails to load is skipped silently and the remaining extensions are still
            // tried.
            if (!string.IsNullOrEmpty(www.error)) continue;
         
            // Checked again because the yield above lets other work run before the write.
            if (!File.Exists(outFilePath)) {
                File.WriteAllBytes(outFilePath, www.bytes);
            }
        }
        yield return null;
    }

    //Loads markers and builds the AR Objects that go on top of the marker
    public void BuildBookMarkers(ColorBookDefinition book, bool reload = false) {
        //To load book's marker only if there was a change in the current book
        if (loadedBook == book && !reload) {
            Debug.LogFormat("Markers for book {0} already loaded", book.BookName);
            return;
        }

        loadedBook = book;
        Debug.LogFormat("Loading markers for {0}", book.BookName);

        //Gets all book markers references to make them active in the AR API
        markerSet = markerSet ?? new GameObject();
        markerSet.transform.SetParent(markersHolder, false);

        trackedObjectsSet = trackedObjectsSet ?? new GameObject();
        trackedObjectsSet.transform.SetParent(trackedObjectsHolder, false);
       
        trackedObjectsSet.name = markerSet.name = book.BookId;
        
        //Removes previous book markers
        for (int i = markers.Count - 1; i >= 0; i--) {
            Destroy(markers[i].gameObject);
            markers.RemoveAt(i);

            Destroy(trackedObjects[i].gameObject);
            trackedObjects.RemoveAt(i);
        }

        markers.Clear();

        //Set up of markers for the AR API, usign GameObjects
        for (var i = 0; i < book.ColorPages.Count; i++) {
            var colorPage = book.ColorPages[i];
            // Pages without a bundle file get no marker unless loadMarkersWithoutBundles is set in
            // the inspector.
            if (string.IsNullOrEmpty(colorPage.BundleFilename) && !loadMarkersWithoutBundles)
                continue;

            //Parent GameObject for AR
            var newMarker = new GameObject().AddComponent<ARMarker>(); 
            newMarker.transform.SetParent(markerSet.transform, false);
            
            newMarker.MarkerType = MarkerType.NFT;
            // The GameObject name is the bundle filename. ToggleMarkersSubscription finds markers
            // by this name, not by page name.
            newMarker.name = colorPage.BundleFilename;
            // The page name serves as both the marker data file name and the tag that links the
            // tracked object to its marker through MarkerTag below.
            newMarker.NFTDataName = newMarker.Tag = colorPage.name; 
            
            markers.Add(newMarker);

            /*---Tracked Object Creation---*/
            //This Parent GameObject is set up as a Tracked Object in the AR API
            var newTrackedObject = new GameObject().AddComponent<ARKeepTrackedObject>(); 
            newTrackedObject.transform.SetParent(trackedObjectsSet.transform, false);
            
            newTrackedObject.name = colorPage.BundleFilename;
            newTrackedObject.MarkerTag = newMarker.Tag;
            newTrackedObject.cameraEffect = book.cameraEffect;
            newTrackedObject.pageEffect = book.pageEffect;
            newTrackedObject.particlesReplace = book.particlesReplace;

            newTrackedObject.GetOrAddComponent<AudioSource>();
            trackedObjects.Add(newTrackedObject);
        }

	    // Forces cleanup after destroying the previous book's objects.
	    GC.Collect();
		Resources.UnloadUnusedAssets();
	}
	
	public void LoadMarkers(Action onMarkersLoaded = null) {
        CanvasManager.DisableCorners();
        CanvasManager.DisableTopBar();
		
		Director.ToggleAutoRotation(false, 0);
		var loadingPopup = CanvasManager.PopupHolder.ShowPopup<LoadingPopup>();
        loadingPopup.LoadingProgressBar.FillBarProgress = 0;
        // Fills the bar from 0 to 100 over 30 seconds. If AR starts earlier, the callback at the
        // end of CloseOnARStart completes the tween, jumping the bar to 100.
        var barFill = DOTween.To((() => {
            return loadingPopup.LoadingProgressBar.FillBarProgress;
        }),
        x => {
            loadingPopup.LoadingProgressBar.FillBarProgress = x;
        }, 100, 30);

        // Markers only get built here if nothing has built them yet, using the current book from
        // the database.
        if (markers == null || markers.Count == 0) {
		    Debug.Log("Are the markers being build?");
            BuildBookMarkers(Director.Instance.ColorBooksDatabase.CurrentColorBook);
        }

        var markersToUse = markers.Count;

		// Steps run in order: tracking starts, the popup waits for AR, then a scene fade whose
		// three callbacks change the loading text, turn on camera texture updates, and finally
		// close the popup, enable the video background and open the Play view. onMarkersLoaded
		// runs only after that view has started.
		ARController.Instance.StartTracking(Markers.ToArray(), () => {
            StartCoroutine(loadingPopup.CloseOnARStart(() => {
                CanvasManager.FadeInSceneTransition(0.8f, 1.5f,
                    () => {
                        loadingPopup.LoadingText = Localization.GetText("Calling All Characters!");
                    },
                    () => {
                        loadingPopup.LoadingProgressBar.gameObject.SetActive(false);
                        loadingPopup.LoadingText = Localization.GetText("Starting...");
                        ARController.Instance.UpdateCameraTexture = true;
                    },
                    () => {
                        loadingPopup.Close();
                        CanvasManager.CanvasBackground.gameObject.SetActive(true);
                        ARController.Instance.UseVideoBackground = true;

                        Director.ToggleAutoRotation(true);

                        CanvasManager.StartSceneView(Views.Play, x => {
                            if (onMarkersLoaded != null) onMarkersLoaded();
                        });
                    });
            },
            () => {
                //If the loading got to the end before the ar was loaded correctly it will accelerate the progress bar 
                if ((barFill != null) && barFill.IsPlaying())
                    barFill.Complete();
            }));
        });
    }

    /// <summary>
    /// Enable or disable Tracking
    /// </summary>
    public void ToggleTracking(bool enabled) {
        // Sets AllowTrack on each tracked object before starting or stopping marker tracking on
        // the controller.
        for (int i = 0; i < trackedObjects.Count; i++) {
            trackedObjects[i].AllowTrack = enabled;
        }

        // If the static instance is not set, falls back to searching the scene for an
        // ARController.
        if (ARController.Instance == null) {
            var ar = FindObjectOfType<ARController>();
            if (enabled) ar.StartTrackingMarkers();
            else ar.StopTrackingMarkers();
        } else {
            if (enabled) ARController.Instance.StartTrackingMarkers();
            else ARController.Instance.StopTrackingMarkers();
        }
    }

    /// <summary>
    /// Fully restarts AR. It stops tracking, forces the back camera if the front one was on,
    /// restarts AR and rebuilds markers. BuildBookMarkers returns early if the current book is
    /// already loaded, so the existing markers are reused. After LoadMarkers finishes, it enables
    /// tracking and raises OnARInitialized.
    /// </summary>
    public void InitializeAR()
	{
		ARController.Instance.StopTrackingMarkers();
		ARController.Instance.StopTracking();
        
        var cameraParams = ARController.Instance.GetComponent<SetCameraParams>();
        if (cameraParams.isFront) {
            cameraParams.isFront = false;
            ARController.Instance.SetupVideoSource(cameraParams.isFront);
        }

        // Kept off until LoadMarkers turns it back on partway through the scene transition.
        ARController.Instance.UpdateCameraTexture = false;

        ARController.Instance.StartAR();

        Instance.BuildBookMarkers(Director.Instance.ColorBooksDatabase.CurrentColorBook);

        Instance.LoadMarkers(() => {
            Instance.ToggleTracking(true);
		    
            if (_onARInitialized != null) {
                _onARInitialized();
            }
        });
    }

    /// <summary>
    /// Marker tracking is stopped while the subscriptions change and started again afterwards.
    /// SubscribeMarkersToARUpdate and ToggleMarkersSubscription follow the same order.
    /// </summary>
    public void UnsubscribeMarkersToARUpdate() {
        ARController.Instance.StopTrackingMarkers();
        foreach (var marker in markers) {
            marker.UnsubscribeToMarkerUpdate(false);
        }

        ARController.Instance.StartTrackingMarkers();
    }

    public void SubscribeMarkersToARUpdate() {
        ARController.Instance.StopTrackingMarkers();

        foreach (var marker in markers) {
            marker.SubscribeToMarkerUpdate();
        }

        ARController.Instance.StartTrackingMarkers();
    }

    public void ToggleMarkersSubscription(string markerName, bool subscribe, bool onlyOneActive = false) {
        //stop all markers
        ARController.Instance.StopTrackingMarkers();

        // In this mode the subscribe argument is ignored. The marker with the matching name is
        // subscribed and allowed to track, and every other marker is unsubscribed.
        if (onlyOneActive) {
            foreach (var marker in this.markers) {
                if (marker.gameObject.name != markerName) {
                    //deactivate it
                    marker.UnsubscribeToMarkerUpdate(false);
                }
                else {
                    //activate the marker that matches the name
                    marker.SubscribeToMarkerUpdate();
                    marker.TrackedObject.AllowTrack = true;
                }
            }
        } else {
            //get the marker that match the name
            var marker = this.markers.Find(x => x.gameObject.name == markerName);

            //if the marker was found, subscribe or unsibscribe it
            if (subscribe && marker != null) {
                marker.SubscribeToMarkerUpdate();
            }
            else if (!subscribe && marker != null) {
                marker.UnsubscribeToMarkerUpdate(false);
            }
        }

        ARController.Instance.StartTrackingMarkers();
    }
}
