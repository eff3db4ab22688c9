/*
 * Feeds the front webcam image into the AR video background in place of the AR camera texture.
 * While IsRunning is true, Update calls UpdateTexture each frame. UpdateTexture creates and plays
 * a WebCamTexture on first need and puts it on the video background's material once a frame
 * arrives. StopUpdateTexture hands rendering back to ARController, and it runs when the view
 * leaves Play or the video background is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelfieModeController : MonoBehaviour
{
    private static SelfieModeController instance;

    #region Webcam and rendering info
    WebCamTexture webcamTexture = null;
    WebCamDevice? frontCamera = null;
    GameObject videoBackground = null;
    Renderer videoRenderer = null;
    #endregion

    bool appPaused = false;

    public bool IsRunning { get; set; }

    public bool IsAvailable
    {
        get { return Utils.GetFrontCamera() != null; }
    }

    public static SelfieModeController Instance
    {
        get { return instance; }
        set { instance = value; }
    }

    void Awake()
    {
        // The first instance to wake keeps the static slot; later ones leave it unchanged.
        instance = instance ?? this;
    }

    void OnEnable()
    {
        CanvasManager.OnViewChanged += HandleOnViewChanged;
    }

    void OnDisable()
    {
        CanvasManager.OnViewChanged -= HandleOnViewChanged;
    }

    void HandleOnViewChanged(View currentView)
    {
        if(currentView.ViewId != Views.Play)
            StopUpdateTexture();
    }

    void Update()
    {
        if(IsRunning)
            UpdateTexture();
    }

    public void UpdateTexture()
    {
        videoBackground = ARController.Instance.VideoSource0;
        if(videoBackground == null)
        {
            StopUpdateTexture();
            return;
        }

        if(webcamTexture == null)
        {
            webcamTexture = new WebCamTexture(frontCamera.Value.name);
            if (webcamTexture == null)
            {
                Debug.LogWarning("Can't access front camera. There is no one or camera is currently being used");
                StopUpdateTexture();
            }
        }

        if (!webcamTexture.isPlaying) webcamTexture.Play();

        // The material switches only after a fresh webcam frame, so the background keeps its old
        // texture while the camera starts.
        if (webcamTexture.isPlaying && webcamTexture.didUpdateThisFrame)
        {
            videoRenderer = videoRenderer ?? videoBackground.GetComponent<Renderer>();
            videoRenderer.material.mainTexture = webcamTexture;
        }
    }

    public void StopUpdateTexture(bool clean = false)  
    {
        // A call while not running does nothing, so repeated stops are ignored.
        if(!IsRunning) return;
        ARController.Instance.SetupVideoSource(false);
        IsRunning = false;
        ARController.Instance.UpdateCameraTexture = true;
        if(webcamTexture != null) webcamTexture.Stop(); 
        if(videoRenderer != null) videoRenderer.material.mainTexture = ARController.Instance.VideoTexture0;

        // With clean set, cached references are dropped, so the next run fetches the video
        // background again and creates a new WebCamTexture.
        if(clean)
        {
            webcamTexture = null;
            videoBackground = null;
            videoRenderer = null;
        }
    }

    public void SwitchCamera()
    {
        SetCameraParams.Instance().SwapCamera();
    }

    void UseFrontCamera()
    {
        frontCamera = frontCamera ?? Utils.GetFrontCamera();
        if(frontCamera == null)
        {
            Debug.LogWarning("Can't activate selfie mode. There is no front camera");
            return;
        }
        // UpdateCameraTexture is cleared here and set back in StopUpdateTexture, which also
        // restores VideoTexture0.
        ARController.Instance.UpdateCameraTexture = false;
        ARController.Instance.SetupVideoSource(true);
        IsRunning = true;
    }
}
