/*
 * Drives the on-screen recording mode. Show swaps the play screen UI for this panel, picks the
 * watermark for the current orientation, blinks the frame, starts a countdown and asks
 * VideoRecorderController to record. Recording ends by the stop button, by the countdown running
 * out, or by the close button, which discards the clip; the first two then open VideoResultsPopup.
 * Hide undoes the UI changes and stops the countdown coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using DG.Tweening;
using VideoRecorder;

public class VideoRecordingPanel : MonoBehaviour 
{
	[SerializeField]
	PlayScreen playScreen;

	[SerializeField]
	Transform content;

	[SerializeField]
	Vuetton closeButton;

	[SerializeField]
	Vuetton stopRecordingButton;

	[SerializeField]
	Text recordTime;

	[SerializeField]
	Image frame;

	Tweener frameTween;

	public Image videoWatermarkPortrait;
	public Image videoWatermarkLandscape;

    void Start()
    {
        playScreen = playScreen ?? FindObjectOfType<PlayScreen>();
		closeButton.OnPointerClickAction = () => 
		{
            CancelVideoAndClose();
		};
        
        stopRecordingButton.OnPointerClickAction = () => 
        {
            StopRecording();
            CanvasManager.PopupHolder.ShowPopup<VideoResultsPopup>();
        };
		content.gameObject.SetActive(false);
		// The landscape watermark is moved per aspect ratio: 9:16 puts it at (-20, 150), 2:3 at
		// (-20, 180), and 3:4 only sets y to 240. Any other ratio keeps the position set in the
		// scene.
		Utils.DeviceAspectRatio deviceAspectRatio = Utils.GetDeviceAspectRatio();
		Vector3 waterMarkPosition = videoWatermarkLandscape.rectTransform.anchoredPosition3D;
		if (deviceAspectRatio == Utils.DeviceAspectRatio.NineBySixteen) {
			waterMarkPosition.x = -20f;
			waterMarkPosition.y = 150f;
		} else if(deviceAspectRatio == Utils.DeviceAspectRatio.TwoByThree) {
			waterMarkPosition.x = -20f;
			waterMarkPosition.y = 180f;
		}
		else if(deviceAspectRatio == Utils.DeviceAspectRatio.ThreeByFour) {
			waterMarkPosition.y = 240f;
		}
		videoWatermarkLandscape.rectTransform.anchoredPosition3D = waterMarkPosition;
    }

	public void Show()
	{
		if(Director.LastScreenOrientation == ScreenOrientation.LandscapeLeft || Director.LastScreenOrientation == ScreenOrientation.LandscapeRight)
		{
			videoWatermarkPortrait.enabled = false;
			videoWatermarkLandscape.enabled = true;
		}
		else
		{
			videoWatermarkLandscape.enabled = false;
			videoWatermarkPortrait.enabled = true;
		}

        CanvasManager.DisableTopBar();
		ToggleUI (true);     
		DOTween.Init();
		frame.color = new Color (1, 1, 1, 1);
		// The frame starts fully opaque, fades to transparent over one second and back, and loops
		// until Hide kills the tween.
		frameTween = frame.DOFade(0, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
		StartCoroutine (Timer ());
		VideoRecorderController.Instance.StartRecording();
		Director.SoundManager.ToggleMusic(false);
		playScreen.IsInRecordMode = true;
	}

	public void Hide()
	{
		videoWatermarkLandscape.enabled = false;
		videoWatermarkPortrait.enabled = false;
        CanvasManager.EnableTopBar();
		ToggleUI (false);
		frameTween.Kill (false);
		StopAllCoroutines ();
		playScreen.IsInRecordMode = false;
	}

	void ToggleUI(bool enabled)
    {
    	content.gameObject.SetActive(enabled);
		playScreen.ToggleUI(!enabled);
    }

	public void CancelVideoAndClose()
	{
        // Recording is stopped and the panel hidden first, and only then is the clip discarded.
        playScreen.ToggleUI(true);
		StopRecording ();
        VideoRecorderController.Instance.DeleteVideo();
	}

	public void StopRecording()
	{
		Director.SoundManager.ToggleMusic(true);
        VideoRecorderController.Instance.StopRecording ();
		Hide ();
	}

	IEnumerator Timer()
	{
            // Counts down from VideoRecorderController.MaxVideoLength. With 30, the label starts
            // at "00:30", reads "00:29" after one second and "00:00" after thirty seconds. The
            // next tick stops recording and shows the results, so a run lasts about 31 seconds.
            float seconds = VideoRecorderController.MaxVideoLength;
			recordTime.text = string.Format("00:{0}", seconds);

        while (true)
		{
			yield return new WaitForSeconds (1);

                if (seconds > 0)
				{
                    seconds--;
				
					TimeSpan time = TimeSpan.FromSeconds (seconds);
					recordTime.text = string.Format ("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
			}
			else
			{
				StopRecording ();
                CanvasManager.PopupHolder.ShowPopup<VideoResultsPopup> ();
				yield break;
			}
		}
	}
}
