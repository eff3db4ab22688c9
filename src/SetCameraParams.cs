/*
 * Switches the AR camera between front and rear facing and restarts AR for it. SetCamera and
 * SwapCamera store the facing flags and start SetCam. SetCam stops tracking, waits for
 * ARController to stop, reconfigures the video, then restarts AR on a path chosen by facing and
 * first-time experience. On the rear path and the first-time front path, OnCameraSwapped handlers
 * run once the new camera is ready. On Android, orientation changes set the video source scale.
 */
using System;
using UnityEngine;

public class SetCameraParams : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake; Instance() returns it, or null before any Awake.
    /// </summary>
    private static SetCameraParams sInstance = null;

    public ARController arControl;

    public static bool isReloading;

    const string macCamName = "FaceTime HD Camera";
    const string macDualBootCamName = "FaceTime HD Camera (Built-in)";

    public bool isFront = true;
    public bool isHighRes = true;

    private ScreenOrientation currentOrientation;

    public static SetCameraParams Instance()
    {
        return sInstance;
    }

    public ScreenOrientation Orientation()
    {
        return currentOrientation;
    }

    public event Action OnCameraSwapped
    {
        add
        {
            // Removing before adding keeps a handler from being subscribed twice, because adding
            // the same delegate again still leaves one copy.
            _onCameraSwapped -= value;
            _onCameraSwapped += value;
        }

        remove
        {
            _onCameraSwapped -= value;
        }
    }

    private Action _onCameraSwapped;

    void Awake()
    {
        sInstance = this;
    }

    void OnEnable()
    {
        // The ARController must sit on this same object; if it is absent, the component disables
        // itself.
        if ((arControl = GetComponent<ARController>()) == null)
        {
            Debug.LogError("ERROR! Can't find the ARController script");
            enabled = false;
        }
        DeviceManager.OnScreenOrientationChange += HandleOnScreenOrientationChange;
    }

    void OnDisable()
    {
        DeviceManager.OnScreenOrientationChange -= HandleOnScreenOrientationChange;
    }

    void HandleOnScreenOrientationChange(ScreenOrientation currentOrientation)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (isFront)
            {
                // Only the front camera in portrait gets scale (-1, -1, 1), which flips both axes
                // and so turns the image 180 degrees; every other case uses scale 1.
                if (currentOrientation == ScreenOrientation.LandscapeLeft || currentOrientation == ScreenOrientation.LandscapeRight)
                    ARController.Instance.VideoSource0.transform.localScale = new Vector3(1, 1, 1);
                else if (currentOrientation == ScreenOrientation.Portrait || currentOrientation == ScreenOrientation.PortraitUpsideDown)
                    ARController.Instance.VideoSource0.transform.localScale = new Vector3(-1, -1, 1);
            }
            else
            {
                if (currentOrientation == ScreenOrientation.LandscapeLeft || currentOrientation == ScreenOrientation.LandscapeRight)
                    ARController.Instance.VideoSource0.transform.localScale = new Vector3(1, 1, 1);
                else if (currentOrientation == ScreenOrientation.Portrait || currentOrientation == ScreenOrientation.PortraitUpsideDown)
                    ARController.Instance.VideoSource0.transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }

    public void SetCamera()
    {
        SetCamera(isFront, isHighRes);
    }

    public void SetCamera(bool isFront, bool isHighRes)
    {
        this.isFront = isFront;
        this.isHighRes = isHighRes;

        // SetCam reads the fields just set, so it sees the new facing.
        StartCoroutine(SetCam());
    }
    public void SwapCamera()
    {
        isFront = !isFront;

        // Only switching to front raises the static isReloading flag; nothing here clears it.
        if(isFront)
        {
            isReloading = true;
        }

        SetCamera(isFront, isHighRes);
    }

    public void StopCamera()
    {
        arControl.StopTrackingMarkers();
        arControl.StopTracking();
    }

    public bool IsLowEndDevice()
    {
        return false;
    }

    private System.Collections.IEnumerator SetCam()
    {
        StopCamera();

        // Reconfiguring must wait until ARController reports it has stopped, which is checked once
        // per frame.
        while (arControl.Running)
        {
            yield return null;
        }

        arControl.UseNativeGLTexturingIfAvailable = false; //To avoid flashes when loading each scene we must not use NG GL texturing

        arControl.videoCParamName0 = "camera_para";

        arControl.SetupVideoConfiguration(isFront);

        Director.ToggleAutoRotation(false);

        ARController.Instance.UseVideoBackground = false;
        // This handler restores the video background and auto-rotation turned off just above, once
        // the swap completes.
        _onCameraSwapped += () =>
        {
            ARController.Instance.UseVideoBackground = true;
            Director.ToggleAutoRotation(true);
        };

        // On the rear camera the play screen is cleared and its UI hidden, and markers for the
        // current colour book are built and loaded. Video setup, tracking and the swap handlers
        // run only after loading.
        if (isFront == false)
        {
            PlayScreen playScreen = CanvasManager.GetView(Views.Play) as PlayScreen;
            playScreen.Clean();
            playScreen.ToggleUI(false);

            arControl.StartAR();
            ARManager.Instance.BuildBookMarkers(Director.Instance.ColorBooksDatabase.CurrentColorBook, true);

            ARManager.Instance.LoadMarkers(() =>
            {
                arControl.SetupVideoSource(isFront);
                ARManager.Instance.ToggleTracking(true);

                if (_onCameraSwapped != null)
                    _onCameraSwapped();
            });
        }
        else
        {
            // The front camera outside the first-time experience starts AR and shows the
            // background at once, with no transition.
            if (!Director.UserSettingsManager.FirstTimeUserExperience)
            {
                arControl.StartAR();
                arControl.SetupVideoSource(isFront);
                ARController.Instance.UseVideoBackground = true;
            }
            else
            {
                // In the first-time experience the restart runs inside a scene transition, with AR
                // start, video setup and the swap handlers passed as its three callbacks in that
                // order.
                CanvasManager.FadeInSceneTransition(2.5f, 2.5f, () =>
                {
                    arControl.StartAR();
                }, () =>
                {
                    arControl.SetupVideoSource(isFront);
                }, () =>
                {
                    if (_onCameraSwapped != null)
                        _onCameraSwapped();
                }, false);
            }
        }
    }
}
