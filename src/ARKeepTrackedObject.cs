/*
 * Keeps an AR-tracked object aligned with the AR origin and handles what happens around extracting
 * a texture from its marker. UpdateTracking copies the origin's world pose onto this object on
 * each call. The first time it runs after ExtractTexture, while the shared _visibleOrRemain flag
 * is still false, it also starts the page, camera and sound effects and hides the reposition
 * countdown. StopTrackingDelayed starts that countdown plus FadeInTracking, which calls
 * RestorePosition after timeToResetCamera seconds; CancelStopTrackingDelayed stops the wait and
 * restores at once while the object is not tracked. RestorePosition, gated on an extracted
 * texture, resets the target extractor, fires the intro animation and sound, and starts gyroscope
 * monitoring of the AR camera.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Transform))]
public class ARKeepTrackedObject : MonoBehaviour
{
    private const string LogTag = "ARTrackedObject: ";

    /// <summary>
    /// Static, so it is shared by every instance: once UpdateTracking sets it, no tracked object
    /// fires its entry effects from UpdateTracking again while it stays true.
    /// </summary>
    public static bool _visibleOrRemain = false;

    private bool stopActiveCoroutine = false;

    // Nombre del marcador

    [SerializeField]
    private string _markerTag = string.Empty;

    /// <summary>
    /// Assign through Marker rather than directly, so that MarkerTag stays in step with the
    /// marker's tag.
    /// </summary>
    private ARMarker _marker = null;
    /// <summary>
    /// Set to true only by ExtractTexture. It gates the effects in UpdateTracking, all of
    /// RestorePosition, the countdown in StopTrackingDelayed and the Reset branch of
    /// UpdateTracking.
    /// </summary>
    private bool textureExtracted = false;
    private GameObject fx;

    private GameObject extractTextureButton;

    private bool tracked=false;


    private bool foundChild = false;
    private bool checkBundlesToLoad = false;

    /// <summary>
    /// Latch for the pivot block in UpdateTracking; it is set on entry and nothing in this class
    /// clears it, so that block runs at most once per component.
    /// </summary>
    private bool extract = false;
    /// <summary>
    /// Found in Start and read by Reset, which checks the alpha of its gizmo image.
    /// </summary>
    private ModelSetter canvasGizmo;

    public float secondsToRemainVisible;
    /// <summary>
    /// Angle limit in degrees passed with timeToResetCamera to the gyroscope monitor in
    /// RestorePosition.
    /// </summary>
    private const float maxAngle = 30;
    /// <summary>
    /// One value serves three timings: the wait in FadeInTracking, the countdown length in
    /// StopTrackingDelayed and the gyroscope monitor parameter. Changing it keeps the countdown and
    /// the restore in step.
    /// </summary>
    private const float timeToResetCamera = 1;

    public GameObject cameraEffect;
    public GameObject pageEffect;
    public GameObject particlesReplace;
    public AudioClip introSound;
    public float introSoundDelay;
    public static bool hasBeenTracked = false;

    private AudioSource audioSource;

    public string MarkerTag
    {
        get
        { return _markerTag; }

        set
        { _markerTag = value; }
    }

    public ARMarker Marker
    {
        get
        { return _marker; }

        set
        {
            // A null marker leaves the previous MarkerTag in place; only a non-null marker
            // overwrites it.
            _marker = value;
            if(_marker != null)
            {
                MarkerTag = _marker.Tag;
            }
        }
    }

    private bool allowTrack = true;
    /// <summary>
    /// When false, UpdateTracking only resets, and ExtractLoad, RestorePosition,
    /// StopTrackingDelayed and CancelStopTrackingDelayed do nothing.
    /// </summary>
    public bool AllowTrack
    {
        get { return allowTrack; }
        set { allowTrack = value; }

    }

    /// <summary>
    /// Set true by ExtractLoad and false by Reset; CancelStopTrackingDelayed acts only while it is
    /// false.
    /// </summary>
    public bool Tracked
    {
        get { return tracked; }
        set { tracked = value; }
    }

    private void Start()
    {
        // FindObjectOfType takes the first active ModelSetter in the scene, so the scene is
        // expected to hold one before this Start runs.
        canvasGizmo = FindObjectOfType<ModelSetter>();

        audioSource = GetComponent<AudioSource>();
    }


    /// <summary>
    /// Because a coroutine runs synchronously up to its first yield, callers that set
    /// trackedObjWithRoutineRunning right after StartCoroutine do so before this clears it one
    /// second later.
    /// </summary>
    IEnumerator FadeInTracking()
    {
        yield return new WaitForSeconds(timeToResetCamera);
        RestorePosition();
        trackedObjWithRoutineRunning = null;
    }
    /// <summary>
    /// If pageEffect is set, this object is first snapped to the AR origin and the effect is
    /// spawned relative to it, then the camera effects and the intro sound are started.
    /// </summary>
    void Effects()
    {
        if (pageEffect != null)
        {
            var arMatrix = AROrigin.Instance.transform.localToWorldMatrix;

            // Set GameObject's position and rotation to be the same as the ARCamera
            this.transform.position = ARUtilityFunctions.PositionFromMatrix(arMatrix);
            this.transform.rotation = ARUtilityFunctions.QuaternionFromMatrix(arMatrix);

            GameObject instanceEffect = Instantiate(pageEffect);
            Debug.Log("positionBefore = " + instanceEffect.transform.position);
            Debug.Log("rotationBefore = " + instanceEffect.transform.rotation);
            // Parenting with worldPositionStays false puts the prefab's local pose relative to
            // this object, which is now aligned with the AR origin. The second call then moves it
            // under the AR camera while keeping that world pose.
            instanceEffect.transform.SetParent(this.transform, false);
            instanceEffect.transform.SetParent(Director.ARCamera.transform, true);
            Debug.Log("position = " + instanceEffect.transform.position);
            Debug.Log("rotation = " + instanceEffect.transform.rotation);
        }

        // Start the Effect
        Director.CameraEffects.CleanCameraEffects();
        Director.CameraEffects.StartCameraEffect(cameraEffect);

        // Start the extra Effect
        Director.CameraEffects.StartLoadModelExtraParticles();

        // Start the sound
        if (introSound != null)
        {
            // Stopping first cuts any sound already playing before the clip is swapped;
            // PlayDelayed then waits introSoundDelay seconds before playing.
            audioSource.Stop();
            audioSource.clip = introSound;
            audioSource.PlayDelayed(introSoundDelay);
        }
    }

    public void UpdateTracking()
    {
		if (allowTrack)
        {
            // Scale is forced back to one on every tracking update, whatever it was changed to
            // elsewhere.
            gameObject.transform.localScale = Vector3.one;

            // Fires the entry effects only after a texture has been extracted and only while the
            // shared flag is false; setting the flag first stops the next call from repeating
            // them.
            if (!_visibleOrRemain && textureExtracted)
            {
                // Triggers the SystemCanvas effect
                _visibleOrRemain = true;

                // start the event
                Effects();

                // Hides the countdown that StopTrackingDelayed may have started, since the object
                // is being tracked again.
                GameObject.Find("CanvasFirstRepositionCountdown").transform.Find("Countdown").gameObject.SetActive(false);
            }

            // Copies the AR origin's world pose onto this object on every call, not only the
            // first.
            Matrix4x4 arMatrix = AROrigin.Instance.transform.localToWorldMatrix;

            // Set GameObject's position and rotation to be the same as the ARCamera
            this.transform.position = ARUtilityFunctions.PositionFromMatrix(arMatrix);
            this.transform.rotation = ARUtilityFunctions.QuaternionFromMatrix(arMatrix);

            if (!extract)
            {
                extract = true;

                // Miro el plano con menos hijos
                Transform newParent = ModelsHolder.SelectPivot();

                checkBundlesToLoad = false;

                // now we comprobate the user limit
                if (!checkBundlesToLoad)
                {
                    print("Descargar páginas o 2 modelos en pantalla");
                }
                else
                {
                    ColorModel colorModel = newParent.transform.GetChild(0).GetComponent<ColorModel>();
                    Texture2D extractedTexture = ExtractTexture();
                    colorModel.ApplyTexture(extractedTexture);

					GameEventManager.Emit(GameEventType.ModelLoaded, colorModel);

                    // Don't have destroy scan, so we destroy to avoid problems with the gyroscope
                    GameObject scanHelperGO = GameObject.Find("ScanHelper(Clone)");
                    if (scanHelperGO != null)
                        Destroy(scanHelperGO);

                    // Restore position of the targetExtractor to the default. Don't need any more.
                    RestorePosition();
                }
            }

            // Restore max allowed player rotation degrees from camera
            Director.GyroscopeManager.StopMonitor();
        }

        else if (textureExtracted)
        {
            // With tracking disallowed, a previously extracted texture leads to Reset instead of
            // repositioning.
            Reset();
        }
    }

    public void ParticlesOnPage()
    {
    }

    public void ExtractAndLoad()
    {
        StartCoroutine(ExtractLoad());
    }

    IEnumerator ExtractLoad()
    {
        if (allowTrack)
        {
            // Set before the wait, so CancelStopTrackingDelayed leaves this object, and the
            // running ExtractLoad coroutine, alone from here on.
            tracked = true;

            transform.localScale = Vector3.one;

            Transform pivot = ModelsHolder.SelectPivot();

            yield return new WaitForSeconds(0.2f);

            checkBundlesToLoad = false;

            // now we comprobate the user limit
            if (checkBundlesToLoad)
            {
                ColorModel colorModel = pivot.transform.GetChild(0).GetComponent<ColorModel>();
                Texture2D extractedTexture = ExtractTexture();
                colorModel.ApplyTexture(extractedTexture);

                // add the selected model to the user gallery
                Utils.AddScannedCharacterToCanvas(_marker.name, extractedTexture, pivot.gameObject);

                canvasGizmo.Init(pivot.transform.GetChild(0).gameObject, extractedTexture);
                GameEventManager.Emit(GameEventType.ModelLoaded, colorModel);

                // Don't have destroy scan, so we destroy to avoid problems with the gyroscope
                GameObject scanHelperGO = GameObject.Find("ScanHelper(Clone)");
                if (scanHelperGO != null)
                    Destroy(scanHelperGO);

                Effects();

                // Start the character sound
                Director.SoundManager.PlayAppearSFX();

                // Start coroutine
                StartCoroutine(FadeInTracking());
                trackedObjWithRoutineRunning = _markerTag;

                RestorePosition();
            }
        }
    }

    public void RestorePosition()
    {
        // Without an extracted texture nothing is restored, so a FadeInTracking that finishes
        // before ExtractTexture has run has no effect.
        if (allowTrack && textureExtracted)
        {
            // Hide our target extractor
            TargetExtractor.Instance.ResetExtractor();

            // GetComponentsInChildren also returns an Animator on this object itself; inactive
            // children are skipped by default.
            var animators = gameObject.GetComponentsInChildren<Animator>();
            foreach (var animator in animators)
            {
                animator.SetTrigger("TriggerIntroAnimation");
            }

            if (introSound != null)
            {
                audioSource.Stop();
                audioSource.clip = introSound;
                audioSource.PlayDelayed(introSoundDelay);
            }

            // Restore the zero rotation
            Utils.ChangeARCamera(false);
            // Returns control to the AR camera and has the gyroscope monitor it with the 30 degree
            // limit and the one-second reset time.
            Director.GyroscopeManager.StartMonitor(Director.ARCamera.transform, maxAngle, timeToResetCamera);
        }
    }

    public void StopTrackingDelayed()
    {
        if (allowTrack)
        {
            // Trigger the countdown to reset the pivot position...
            if (textureExtracted)
            {
                // The countdown and FadeInTracking both use timeToResetCamera, so the countdown
                // ends as RestorePosition runs.
                GameObject.Find("CanvasFirstRepositionCountdown").GetComponent<FirstRepositionCountdown>().StartCountdown(timeToResetCamera);
            }

            // Start FadeIn
            StartCoroutine(FadeInTracking());
            trackedObjWithRoutineRunning = _markerTag;
        }
    }

    public void CancelStopTrackingDelayed()
    {
        if (allowTrack && !tracked)
        {
            // Stops every coroutine on this component, including a pending FadeInTracking, so the
            // delayed restore does not run a second time after the immediate one below.
            StopAllCoroutines();
            RestorePosition();
            trackedObjWithRoutineRunning = null;
        }
    }

    #region TEXTURE EXTRACTION

    public Texture2D ExtractTexture()
    {
        // The flag is set after extraction, so RestorePosition and the effects in UpdateTracking
        // only see it once a texture exists.
        Texture2D extractedTexture = TargetExtractor.Instance.ExtractTarget(_marker);
        textureExtracted = true;

        return extractedTexture;
    }
    #endregion
    public void Reset()
    {
        // Show the model selection canvas
        if (canvasGizmo.gizmoCharacter.gizmoImage.color.a == 1f)
        {
            canvasGizmo.SetAlpha(false);
        }
        tracked = false;
        checkBundlesToLoad = false;
    }

    /// <summary>
    /// Static and shared by all instances: it holds the tag of the last object that started a
    /// FadeInTracking wait, and is null once any such wait finishes or is cancelled.
    /// </summary>
    public static string trackedObjWithRoutineRunning = null;
}
