/*
 * Drives the play view's add-element menus, camera-effect switch, photo and video capture, selfie
 * camera, permission checks and pause through the shared Use and PlayTests helpers, then checks
 * the engine objects and files each action leaves. Most tests first reach the play view and scan
 * one page so that a character is on screen. Open taps a bottom-panel button and must then skip a
 * tutorial before the menu's slots can be tapped. Each test runs in the fresh engine and data
 * folder that Session gives it, so any file counted in DataDir comes only from that test.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The play view's extras (jobs J25 to J31 and J34), run as a user runs them.
/// </summary>
[Collection("ContentServer")]
public class PlayExtrasTests : Session
{
	const string Menu = PlayTests.Menu;
	const string Tutorial = Menu + "tutorials/bottomPanelExplanationFTUE/messageHolder/skipButton";
	/// <summary>
	/// Prefix of the two-list menu that the effect panel uses: the first list picks a colour and
	/// the second an effect.
	/// </summary>
	const string Double = Menu + "addElementGroup/doubleScrollContainerObject/";
	const string Right = "Canvas/Play/Content/main/rightPanel/";

	/// <summary>The play view with a scanned character on it.</summary>
	void EnterWithCharacter()
	{
		// The play view has to be reached first, because Scan needs the view's tracker running;
		// the page PNG is written into this test's DataDir.
		PlayTests.EnterPlay();
		PlayTests.Scan(PlayTests.Page(DataDir), "Zombies001");
	}

	/// <summary>Opens a menu of the add-elements panel, skipping its first-time tutorial.</summary>
	static void Open(string panelButton)
	{
		Assert.True(Use.Tap(Menu + panelButton));
		// Tapped right after every menu open. Each test starts from fresh data, so the first-time
		// tutorial is expected to be up, and Open fails if its skip button is not there.
		Assert.True(Use.Tap(Tutorial));
	}

	[Fact]
	public void J25_ABackgroundFromTheListOrTheGalleryStopsTrackingUntilItIsRemoved()
	{
		PlayTests.EnterPlay();
		string page = PlayTests.Page(DataDir);
		Open("backgroundPanelButton");
		// In a fresh session only some backgrounds are listed: beach is expected and night is not.
		Assert.True(Use.Shown(PlayTests.Slots + "beach"));
		Assert.False(Use.Shown(PlayTests.Slots + "night"));
		Assert.True(Use.Tap(PlayTests.Slots + "park"));
		// Picking a list entry puts a sprite named after it on the AR canvas background.
		Assert.Equal("Park", ARCanvas.Instance.Background.sprite.name);
		// With a background set, three seconds of the page in view load no character, which is how
		// the test sees that tracking stopped.
		Use.Run("camera " + page + " Zombies001", "wait 3", "camera none");
		Assert.Equal(0, ModelsHolder.ModelsCount);

		Use.Run("pick " + page);
		Assert.True(Use.Tap(PlayTests.Slots + "loadFromGalleryButton"));
		// The gallery image replaces the list background; its 600-pixel width is the width of the
		// page PNG that Page wrote.
		Assert.Equal(600, ARCanvas.Instance.Background.sprite.texture.width);
		// The gallery load leaves no file matching picked_* behind in the data folder.
		Assert.Empty(Directory.GetFiles(DataDir, "picked_*"));

		// Removing the background clears the sprite. Scan then passes only if tracking is back,
		// since it waits up to 10 seconds for the character.
		Assert.True(Use.Tap(Menu + "backgroundPanelButton/Remove/RemoveButton"));
		Assert.Null(ARCanvas.Instance.Background.sprite);
		PlayTests.Scan(page, "Zombies001");
	}

	[Fact]
	public void J26_AColourAndAnEffectSendParticlesOutOfTheCharactersPartsOfThatColour()
	{
		EnterWithCharacter();
		Open("effectPanelButton");
		// Red is the colour of the page's top-left quarter, so the coloured character has red
		// parts for particles to come from.
		Assert.True(Use.Tap(Double + "doubleAddElementMenuFirstScroll/scroll/content/red"));
		Assert.True(Use.Tap(Double + "doubleAddElemenMenuSecondScroll/scroll/content/sparkles"));
		Use.Run("wait 1");
		// The first renderer under the character in slot 1 gives the frame that the particle
		// positions are measured in.
		Transform body = ModelsHolder.GetCharacter(1).GetComponentInChildren<Renderer>().transform;
		// Only live particle systems under the play screen's placer count. Each world position is
		// taken into the body's own space through the inverse of its local-to-world matrix.
		Vector3[] spots = Object.FindObjectOfType<PlayScreen>().ParticlePlacer.GetComponentsInChildren<ParticleSystem>().Where(p => p.IsAlive()).Select(p => body.localToWorldMatrix.inverse.MultiplyPoint3x4(p.transform.position)).ToArray();
		Assert.NotEmpty(spots);
		// Every live emitter must sit at negative local x and above 0.7 local y, the region the
		// test holds the red parts to. All passes on an empty array, which is why NotEmpty is
		// checked first.
		Assert.All(spots, p => Assert.True(p.x < 0f && p.y > 0.7f));
	}

	[Fact]
	public void J27_TheBooksScanEffectSwitchTurnsTheCameraEffectOffAndOn()
	{
		EnterWithCharacter();
		const string effectSwitch = "Canvas/Play/Content/main/topPanel/scanEffectSwitchButton";
		// The Sparkles clone under the director's camera effects is what the switch toggles; if no
		// clone is found, reading gameObject fails before any tap.
		GameObject effect = Director.CameraEffects.transform.Find("Sparkles(Clone)").gameObject;
		Assert.True(effect.activeSelf);
		Assert.True(Use.Tap(effectSwitch));
		// One second lets the switch take effect before activeSelf is read.
		Use.Run("wait 1");
		Assert.False(effect.activeSelf);
		Assert.True(Use.Tap(effectSwitch));
		Use.Run("wait 1");
		Assert.True(effect.activeSelf);
	}

	[Fact]
	public void J28_APhotoFlashesThenPreviewsWithFiltersAndSavesAWatermarkedFilteredImage()
	{
		EnterWithCharacter();
		bool watermarked = false;
		// The handler is added before the tap and ORs into the flag. One ScreenshotPrepared event
		// seen while the watermark holder exists is enough, and later events cannot clear it.
		GameEventManager.OnGameEvent += e => watermarked |= e.Type == GameEventType.ScreenshotPrepared && Use.Shown("Canvas/Play/Content/WaterMarkHolder(Clone)");
		Assert.True(Use.Tap(Right + "takePhotoButton"));
		Use.Run("wait 0.1");
		Assert.True(watermarked);
		// The flash overlay is up after 0.1 s; one more second brings up the results popup.
		Assert.True(Use.Shown("Canvas/Flash"));
		Use.Run("wait 1");
		var popup = (PhotoResultsPopup)CanvasManager.PopupHolder.CurrentPopup;
		// The preview is 1080 pixels wide. The watermark holder is gone again, so it is on screen
		// only while the shot is being prepared.
		Assert.Equal(1080, popup.ScreenshotPreview.sprite.texture.width);
		Assert.False(Use.Shown("Canvas/Play/Content/WaterMarkHolder(Clone)"));

		const string photo = Use.Popups + "PhotoResultsPopup(Clone)/";
		// The grayscale entry turns on the _2dxFX_GrayScale component of the preview image.
		Assert.True(Use.Tap(photo + "addFilterScroll/content/grayScale/vuetton"));
		Assert.True(popup.ScreenshotPreview.GetComponent<_2dxFX_GrayScale>().enabled);
		Assert.True(Use.Tap(photo + "saveButton"));
		Use.Run("wait 0.5");
		Assert.Equal("IMAGE SAVED", Use.Text("Canvas/PopupHolder/content/messageBanner/messageText"));
		// Exactly one saved jpg in this test's folder matches Evmevan(*).jpg.
		Assert.Single(Directory.GetFiles(DataDir, "Evmevan(*).jpg"));
		Use.Run("wait 2");
		// Two more seconds let the popup close by itself after the banner.
		Assert.Null(CanvasManager.PopupHolder.CurrentPopup);
	}

	[Fact]
	public void J29_AVideoRecordsWithItsCountdownThenPlaysAndIsSavedOrDiscarded()
	{
		EnterWithCharacter();
		const string panel = "Canvas/Play/Content/videoRecordingPanel/content/";
		const string results = Use.Popups + "VideoResultsPopup(Clone)/";
		string movies = Path.Combine(DataDir, "Movies");
		// Take 0 plays the clip and then saves it; take 1 closes the results popup, which discards
		// the clip. Both takes must leave the Movies folder empty and one video in Gallery.
		for (int take = 0; take < 2; take++)
		{
			Assert.True(Use.Tap(Right + "recordVideoButton"));
			Use.Run("wait 3");
			Assert.True(VideoRecorder.VideoRecorderController.IsRecording);
			// Three seconds in, the record time reads anything from 00:20 to 00:29.
			Assert.Matches("^00:2[0-9]$", Use.Text(panel + "recordTime"));
			Assert.True(Use.Tap(panel + "stopRecordingButton"));
			Use.Run("wait 1");
			Assert.False(VideoRecorder.VideoRecorderController.IsRecording);
			// Stopping writes the vidPreview.png thumbnail into Movies before the results popup is
			// used.
			Assert.True(File.Exists(Path.Combine(movies, "vidPreview.png")));
			Assert.True(Use.Tap(results + (take == 0 ? "playVideoButton" : "closeButton")));
			// The popup's isPlayingPreview must match whether this take tapped play.
			Assert.Equal(take == 0, ((VideoResultsPopup)CanvasManager.PopupHolder.CurrentPopup).isPlayingPreview);
			Use.Run("wait 3");
			if (take == 0)
			{
				// After two seconds the saved file is read as text. At 30 fps, the 55 to 65 frames
				// checked mean about 1.8 to 2.2 seconds of video.
				Assert.True(Use.Tap(results + "saveVideoButton"));
				Use.Run("wait 2");
				// Frames paced at the recording's rate over the seconds recorded.
				Assert.Matches(" 30 fps .*: (5[5-9]|6[0-5]) frames", File.ReadAllText(Directory.GetFiles(Path.Combine(DataDir, "Gallery"), "Video*.mp4")[0]));
			}
			Assert.Null(CanvasManager.PopupHolder.CurrentPopup);
			Assert.Empty(Directory.GetFiles(movies));
			// Single still holds on take 1, because the discarded second clip adds nothing to
			// Gallery.
			Assert.Single(Directory.GetFiles(Path.Combine(DataDir, "Gallery"), "Video*.mp4"));
			// The record button comes back with the next character.
			Assert.False(Use.Tap(Right + "recordVideoButton"));
			// Zombies002 is scanned at the end of both takes; Scan waits until that character is
			// on screen.
			PlayTests.Scan(PlayTests.Page(DataDir), "Zombies002");
		}
	}

	[Fact]
	public void J30_SelfieModeSwitchesToTheFrontCameraAndBackToTheRearOneWhichRestartsTracking()
	{
		EnterWithCharacter();
		Assert.True(Use.Tap(Right + "switchCameraButton"));
		// Six seconds let the switch finish. With the front camera, AR keeps running with its
		// video background but with the tracker off, and the character stays.
		Use.Run("wait 6");
		Assert.True(SetCameraParams.Instance().isFront);
		Assert.True(ARController.Instance.Running && ARController.Instance.UseVideoBackground);
		Assert.False(ARController.Instance.TrackerActive);
		Assert.Equal(1, ModelsHolder.ModelsCount);

		Assert.True(Use.Tap(Right + "switchCameraButton"));
		// Switching back is awaited for up to 30 seconds, until no popup is up and the video
		// background is back.
		Assert.True(Engine.RunUntil(() => CanvasManager.PopupHolder.CurrentPopup == null && ARController.Instance.UseVideoBackground, 30f));
		Assert.False(SetCameraParams.Instance().isFront);
		Assert.True(ARController.Instance.TrackerActive);
		// Restarting tracking on the rear camera leaves no character, so a new scan is needed.
		Assert.Equal(0, ModelsHolder.ModelsCount);
		PlayTests.Scan(PlayTests.Page(DataDir), "Zombies002");
	}

	[Fact]
	public void J31_CameraMicrophoneAndGalleryChecksLetThePlaySceneTheRecordingAndTheSaveThrough()
	{
		// The camera check lets "scan new page" into the play scene.
		EnterWithCharacter();
		Assert.True(Use.Tap(Right + "recordVideoButton"));
		Use.Run("wait 1");
		// The microphone check lets the recording start.
		Assert.True(VideoRecorder.VideoRecorderController.IsRecording);
		Use.Run("tap Canvas/Play/Content/videoRecordingPanel/content/stopRecordingButton", "wait 1", "tap " + Use.Popups + "VideoResultsPopup(Clone)/saveVideoButton", "wait 2");
		// The gallery check lets the save through.
		Assert.Single(Directory.GetFiles(Path.Combine(DataDir, "Gallery"), "Video*.mp4"));
		// No permission request is still pending, and none of the four permission message panels
		// is shown.
		Assert.False(NativePermissionChecker.RequestingPermission);
		foreach (string msg in new[] { "msgNeedCameraPanel", "msgCloseAppPanel", "msgNeedCameraRollMsg", "msgNeedMicMsg" })
		{
			Assert.False(Use.Shown("Canvas/NativePermissionChecker/" + msg));
		}
	}

	[Fact]
	public void J34_PausingWhilePlayingStopsGameTimeAndResumingCarriesOnWithTheCharacter()
	{
		EnterWithCharacter();
		Use.Run("pause");
		// Pause sets the time scale to zero; resume puts it back to one, checked two seconds
		// later.
		Assert.Equal(0f, Time.timeScale);
		Use.Run("resume", "wait 2");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1, ModelsHolder.ModelsCount);
		Assert.True(ARController.Instance.Running && ARController.Instance.TrackerActive);
		Assert.True(CanvasManager.CurrentView.IsVisible);
		Assert.Null(CanvasManager.PopupHolder.CurrentPopup);
	}

	[Fact]
	public void J29_ClosingARunningRecordingStopsTheCaptureDiscardsTheClipAndTheNextFreesItsTexture()
	{
		EnterWithCharacter();
		// The recorder's camera is taken before recording so that its target texture can be read
		// once capture starts.
		Camera record = Object.FindObjectOfType<VideoRecorder.AndroidRecorder>().GetComponent<Camera>();
		Assert.True(Use.Tap(Right + "recordVideoButton"));
		Use.Run("wait 2");
		RenderTexture first = record.targetTexture;
		// Use.Log collects what is printed while close is tapped, so the written-video line can be
		// checked.
		string log = Use.Log(() => Use.Run("tap Canvas/Play/Content/videoRecordingPanel/content/closeButton", "wait 1"));
		Assert.Contains("Android: video written", log);
		Assert.False(VideoRecorder.VideoRecorderController.IsRecording);
		Assert.Empty(Directory.GetFiles(Path.Combine(DataDir, "Movies")));

		PlayTests.Scan(PlayTests.Page(DataDir), "Zombies002");
		Assert.True(Use.Tap(Right + "recordVideoButton"));
		Use.Run("wait 1");
		// With Unity's equality, first compares equal to null once that render texture has been
		// destroyed, and the new recording must have set a fresh target texture.
		Assert.True(first == null && record.targetTexture != null);
	}
}
