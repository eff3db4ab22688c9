/*
 * Checks Android camera, gallery and microphone permissions. When one is missing, it shows an
 * explanatory panel with a pulsing Next button. For the mic and gallery, tapping Next stores the
 * caller's callback and asks the plugin for the permission. The system dialog pauses the app, and
 * the next resume while a request is open runs and clears that callback, hides the panel and
 * restores auto-rotation. A denial reported by the plugin opens the close-app panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.iOS;
using System;

public class NativePermissionChecker : MonoBehaviour
{
    public static NativePermissionChecker instance;

    public PlayScreen playScreen;

    public GameObject msgNeedCameraPanel, msgCloseAppPanel, msgNeedCameraRollMsg, msgNeedMicMsg;
    /// <summary>
    /// Static so that other code can read RequestingPermission. CameraCheck and the Request methods
    /// set it; the resume after a pause clears it, and so does CameraCheck when permission is
    /// already held.
    /// </summary>
    private static bool requestingPermission;

    private Transform nextButtonTransform;
    private Tween activeTween;

    /// <summary>
    /// Holds the previous pause state, so that only a resume following a pause is treated as the
    /// return from the system dialog.
    /// </summary>
    private bool wasPaused;

    /// <summary>
    /// Holds the caller's callback between the Next tap and the resume. It runs once, then is
    /// cleared.
    /// </summary>
    private Action onPermissionCheckResult;

    private GameObject msgToClose;

    public static bool RequestingPermission
    {
        get
        {
            return requestingPermission;
        }
    }

	private void Awake()
	{
		instance = this;
	}

	private void OnEnable()
	{
        Android_CAPlugin.PermissionRequestCallback += OnPermissionGranted;
	}

	private void OnDisable()
	{
		Android_CAPlugin.PermissionRequestCallback -= OnPermissionGranted;
	}

	private void OnApplicationPause(bool isPaused)
	{
        // Acts only on the first resume after a pause, and only while a request is open. The
        // stored callback runs whether or not the permission was granted.
        if(wasPaused && requestingPermission)
        {
            requestingPermission = false;

            if (onPermissionCheckResult != null)
            {
                onPermissionCheckResult();
                onPermissionCheckResult = null;
            }
            
            if(msgToClose != null)
            {
                msgToClose.SetActive(false);
                msgToClose = null;
            }

            Director.ToggleAutoRotation(Director.UserSettingsManager.FirstTimeUserExperience);
        }

        wasPaused = isPaused;
    }

	#region Permission Request (With popup)

	/// <summary>
	/// Turns off auto-rotation, shows the panel and remembers it for closing on resume. It finds
	/// the child named NextButton, and when a click action is given, that action replaces the
	/// button's Vuetton click action. Any earlier pulse is killed before the new one loops the
	/// button between scale 1 and 1.2 every 0.4 seconds, with no end.
	/// </summary>
	private void AnimateMsgNextButton(GameObject activeMsg, Action onCheckContinued = null)
	{
        Director.ToggleAutoRotation(false);
        activeMsg.SetActive(true);
        msgToClose = activeMsg;
		if (activeTween != null) activeTween.Kill();
		nextButtonTransform = null;
		nextButtonTransform = activeMsg.transform.Find("NextButton");
        if(onCheckContinued != null)
        {
			var vuetton = nextButtonTransform.GetComponent<Vuetton>();
			if (vuetton != null)
			{
				vuetton.OnPointerClickAction = null;
				vuetton.OnPointerClickAction = onCheckContinued;
			}
		}
		if (nextButtonTransform != null)
		{
			DOTween.Init();
			nextButtonTransform.localScale = Vector3.one;
			activeTween = nextButtonTransform.DOScale(nextButtonTransform.localScale * 1.2f, 0.4f)
				.SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
		}
	}

	/// <summary>
	/// Only shows the camera panel; it sets no click action and makes no request.
	/// requestingPermission stays true until the next resume after a pause.
	/// </summary>
	public void CameraCheck()
	{
		Debug.Log("*********Camera Check Called");
        requestingPermission = true;
        if (!HasCameraPermission())
        {
            if (!msgNeedCameraPanel.activeInHierarchy)
            {
				AnimateMsgNextButton(msgNeedCameraPanel);
            }
        }
        else
        {
            requestingPermission = false;
        }
    }

    /// <summary>
    /// When permission is already held, the callback runs at once. Otherwise it runs only after the
    /// user taps Next and the app resumes from the system dialog. If the panel is already showing,
    /// the call does nothing.
    /// </summary>
    public void MicCheck(Action onMicCheckResult = null)
    {
        Debug.Log("*********Mic Check Called");
        if (!HasMicPermission())
        {
            if (!msgNeedMicMsg.activeInHierarchy)
            {
				AnimateMsgNextButton(msgNeedMicMsg, delegate
				{
					onPermissionCheckResult = onMicCheckResult;
                    RequestMicPermission();
				});
            }
        }
        else
        {
			Debug.LogError("Native permission Mic Check");
			if (onMicCheckResult != null) onMicCheckResult();
        }
    }

    public void CameraRollCheck(Action onCameraRollCheckResult = null)
    {
        Debug.Log("*********CameraRoll Check Called");
        if (!HasCameraRollPermission())
        {
            if (!msgNeedCameraRollMsg.activeInHierarchy)
            {
				AnimateMsgNextButton(msgNeedCameraRollMsg, delegate
				{
					onPermissionCheckResult = onCameraRollCheckResult;
                    RequestCameraRollPermission();
				});
            }
        }
        else
        {
			if (onCameraRollCheckResult != null) onCameraRollCheckResult();
        }
    }

    #endregion

    #region Ask Permission To Native

    public void RequestCameraPermission()
    {
        requestingPermission = true;
        AndroidGrantCameraPermission();
    }

    public void RequestCameraRollPermission()
    {
        requestingPermission = true;
        Android_CAPlugin.GrantPermission(Android_CAPlugin.AndroidPermission.GALLERY);
    }

    public void RequestMicPermission()
    {
        requestingPermission = true;
        Android_CAPlugin.GrantPermission(Android_CAPlugin.AndroidPermission.MIC);
    }

    #endregion

    
    public void GoToMainScreen() {
        CanvasManager.LoadView(Views.Main);
    }

    public void CloseApp() {
    	Application.Quit();
    }

    public bool hasCameraPermission{
        get {return HasCameraPermission();}
    }

    public bool hasCameraRollPermission{
        get {return HasCameraRollPermission();}
    }

    public bool hasMicPermission{
        get {return HasMicPermission();}
    }

    private bool HasCameraPermission()
    {
		return AndroidCameraCheck();
    }

    private bool HasCameraRollPermission()
    {
		return AndroidGalleryCheck();
    }

    private bool HasMicPermission()
    {
		return AndroidMicCheck();
    }

	#region PRIVATE

	/// <summary>
	/// At API level 22 and below, Android grants permissions at install time, so this reports true
	/// there. Above that level, the plugin is asked.
	/// </summary>
	private bool AndroidCameraCheck()
	{
		if (Android_CAPlugin.instance.GetAPILevel() > 22)
		{
			return Android_CAPlugin.instance.GetCameraPermission();
		}
		else
		{
			return true;
		}
	}
	private bool AndroidMicCheck()
    {
		if (Android_CAPlugin.instance.GetAPILevel() > 22)
		{
			return Android_CAPlugin.instance.GetMicPermission();
		}
		else
		{
			return true;
		}
    }
    private bool AndroidGalleryCheck()
    {
		if (Android_CAPlugin.instance.GetAPILevel() > 22)
		{
			return Android_CAPlugin.instance.GetGalleryPermission();
		}
		else
		{
			return true;
		}
    }

    private void AndroidGrantCameraPermission()
    {
        Android_CAPlugin.GrantPermission(Android_CAPlugin.AndroidPermission.CAMERA);
    }
    /// <summary>
    /// Only a denial has an effect: it opens the close-app panel.
    /// </summary>
    private void OnPermissionGranted(bool granted)
    {
        if (granted) { }
        else
        {
            msgCloseAppPanel.SetActive(true);
        }
    }
    private void AndroidCloseApp()
    {
        Application.Quit();
    }
	#endregion
}
