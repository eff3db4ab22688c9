/*
 * Runs a record button that switches between a recording UI and the normal UI. The first press
 * hides the top bar and the effect button, configures the record camera, and shows the border and
 * a timer. It also grabs a camera frame into the preview image with the current effect applied. A
 * second press, or the timer reaching MaxVideoLength, restores the UI and stops the recorder.
 * ToggleUI does the switching, and isRecording decides both the branch Record takes and how long
 * Timer runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VideoRecorder;

public class RecordVideoButton : MonoBehaviour
{
	[SerializeField]
	private Image borderRecording;
	[SerializeField]
	private Text recordTime;
	[SerializeField]
	private ConfigRecordCamera configCamera;
	[SerializeField]
	private VideoRecorderController videoRecorderController;
	[SerializeField]
	private bool activateEffects;
	[SerializeField]
	CopyImage RecordCamera;
	[SerializeField]
	Image VideoPreview;
	[SerializeField]
	VideoEffectsController VideoEffController;
	[SerializeField]
	GameObject effectButton;
	bool isRecording;

	VideoRecorderController VideoRecorderController  {
		get {
			// Searches the scene for a controller on first read if none was assigned, then keeps
			// it.
			videoRecorderController = videoRecorderController ?? FindObjectOfType<VideoRecorderController>();
			return videoRecorderController;
		}
		set 
		{
			videoRecorderController = value;
		}
	}

	void Awake()
	{
		configCamera = configCamera ?? FindObjectOfType<ConfigRecordCamera>();

		if(!activateEffects)
		{
			// Hidden once here; ToggleUI only shows it again when activateEffects is true.
			effectButton.SetActive(false);
		}
	}

	public void Record()
	{
		if (!isRecording)
		{
			ToggleUI(true);
			StartCoroutine(SaveVideoPreview());
		}
		else
		{
			ToggleUI(false);
			VideoRecorderController.StopRecording();
		}
	}

	public void CancelRecording()
	{
		ToggleUI(false);
	}

	void ToggleUI(bool enabled)
	{
		configCamera = configCamera ?? FindObjectOfType<ConfigRecordCamera>();

		
		if(enabled) //If starting recording
		{
			CanvasManager.DisableTopBar();
			if (activateEffects){
				effectButton.SetActive(false);
			}
		}
        else//If stoping recording
		{
			CanvasManager.EnableTopBar();
			if(activateEffects){
				Director.ARCamera.GetComponent<VideoEffectsController>().Activate(0);
				effectButton.SetActive(true);
			}
		}

		borderRecording.gameObject.SetActive(enabled);

		if(enabled)
		{
			configCamera.ConfigCamera();
		}
		else
		{
			configCamera.resetVideoTransform();
		}

		// Must be true before Timer starts, because its loop runs only while isRecording holds.
		isRecording = enabled;

		recordTime.gameObject.SetActive(enabled);

		if(enabled)
		{
			StartCoroutine("Timer");
		}
		else
		{
			// Stopping by name only works because Timer was started by name above.
			StopCoroutine("Timer");
		}
	}

	IEnumerator Timer()
	{
		float seconds = 0;
		recordTime.gameObject.SetActive(true);
		recordTime.text = "00:00";
		while (isRecording)
		{

			yield return new WaitForSeconds(1f);

			// After 65 ticks the text reads "01:05"; only minutes and seconds are shown, so hours
			// drop out.
			if (seconds < VideoRecorderController.MaxVideoLength)
			{
				seconds++;

				TimeSpan t = TimeSpan.FromSeconds(seconds);        
				recordTime.text = string.Format("{0:D2}:{1:D2}", 
					t.Minutes, 
					t.Seconds);
			}
			else
			{
				// isRecording is true here, so Record takes its stop branch and clears it, ending
				// this loop.
				Record();
			}
		}
		recordTime.gameObject.SetActive(false);
		yield return null;
	}

	IEnumerator SaveVideoPreview(){
		RecordCamera.grab = true;
		// Waits until the grab flag is reset to false, then reads grabTexture.
		while (RecordCamera.grab){
			yield return new WaitForSeconds(0.05f);
		}
		VideoPreview.sprite = Sprite.Create(RecordCamera.grabTexture, new Rect(0.0f, 0.0f, RecordCamera.grabTexture.width, RecordCamera.grabTexture.height), new Vector2(0.5f,0.5f));
		ApplyEffect(VideoEffController.ActualEffect, true);
		yield return null;
	}

	void ApplyEffect(int type, bool activate = true){
		switch (type){
		case 0:
			break;
		case 1:
			VideoPreview.gameObject.GetComponent<_2dxFX_GrayScale>().enabled = activate;
			break;
		case 2:
			VideoPreview.gameObject.GetComponent<_2dxFX_Sepia>().enabled = activate;
			break;
		case 3:
			VideoPreview.gameObject.GetComponent<_2dxFX_Blur>().enabled = activate;
			break;
		case 4:
			VideoPreview.gameObject.GetComponent<_2dxFX_Noise>().enabled = activate;
			break;
		case 5:
			VideoPreview.gameObject.GetComponent<_2dxFX_CircleFade>().enabled = activate;
			break;
		}
	}
	public void ResetFilters(Transform contentFilters){
		// Each child index is treated as an effect type, so only indices 1 to 5 disable a
		// component.
		for (int i = 0; i < contentFilters.childCount; i++) {
			ApplyEffect(i,false);
		}
	}
}
