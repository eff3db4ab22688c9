// The "PlayScreen" scene as its scene file held it: the play canvas (CanvasManager with the play view:
// its top panel, right-hand buttons, add-elements menu with its scrolls and tutorials, the hold-still
// countdown, the recording panel, particle placer and failsafe; the top bar, top corner, achievement
// notification, popup holder, permission panels, flash and click blocker), the menu backdrop, the photo
// background (ARCanvas), the colour extractor and the device and back-key listeners. ARRig() is the AR
// part that the app's first scene held and kept across scenes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VideoRecorder;

public static partial class Scenes
{
	static void BuildPlayScreen()
	{
		ARRig();
		List<GameObject> kept = Engine.RootObjects();
		Node("DeviceManager", null, typeof(DeviceManager));
		Node("ScreenshotController", null, typeof(ScreenshotController));
		Node("AndroidButtonListener", null, typeof(AndroidButtonListener));
		Node("TargetExtractor", null, typeof(TargetExtractor));
		GameObject photo = Node("ARCanvas", null, typeof(SpriteRenderer), typeof(ARCanvas));
		Wire(photo.GetComponent<ARCanvas>(), "cam", photo, typeof(Camera));
		Set(photo.GetComponent<ARCanvas>(), "spriteRenderer", photo.GetComponent<SpriteRenderer>());

		GameObject canvas = Node("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster), typeof(CanvasManager));
		CanvasManager manager = canvas.GetComponent<CanvasManager>();
		PlayScreen play = NewView<PlayScreen>("Play", canvas, Views.Play);
		GameObject content = Content(play);
		GameObject main = Wire(play, "main", content);
		Wire(play, "touchArea", main, typeof(Image));
		GameObject top = Wire(play, "topPanel", main);
		Wire(play, "bookLogo", top);
		EvmevanButton effectSwitch = Wire(play, "scanEffectSwitchButton", top, typeof(Image)).GetComponent<EvmevanButton>();
		Set(effectSwitch, "button", effectSwitch.GetComponent<Button>());
		GameObject right = Wire(play, "rightPanel", main);
		Set(play, "rightPanelHiddenPositionX", 300f);
		Label(Wire(play, "switchCameraButton", right, typeof(Image), typeof(Button)), "Selfie");
		Label(Wire(play, "takePhotoButton", right, typeof(Image), typeof(Button)), "Photo");
		Label(Wire(play, "recordVideoButton", right, typeof(Image), typeof(Button)), "Video");
		Menu(Wire(play, "bottomPanel", main).GetComponent<AddElementsMenu>());
		Wire(play, "scanArea", content);

		MarkerTracker tracker = Wire(play, "markerTracker", content, typeof(MarkerTracker)).GetComponent<MarkerTracker>();
		GameObject hold = Wire(tracker, "content", tracker.gameObject);
		foreach (string part in new[] { "background", "corners", "fill", "border" })
		{
			Wire(tracker, part, hold);
		}
		Label(hold, "Hold still");
		hold.SetActive(false);

		VideoRecordingPanel recording = Wire(play, "videoRecordingPanel", content).GetComponent<VideoRecordingPanel>();
		GameObject rc = Wire(recording, "content", recording.gameObject);
		Label(Wire(recording, "closeButton", rc, typeof(Image)), "Close");
		Label(Wire(recording, "stopRecordingButton", rc, typeof(Image)), "Stop");
		Wire(recording, "recordTime", rc);
		Wire(recording, "frame", rc);
		Wire(recording, "videoWatermarkPortrait", rc);
		Wire(recording, "videoWatermarkLandscape", rc);
		Wire(play, "particlePlacer", content);
		FailsafeController failsafe = Wire(play, "failsafeController", content).GetComponent<FailsafeController>();
		Set(failsafe, "playScreen", play);
		Set(manager, "views", new List<View> { play });
		Set(manager, "currentView", play);

		TopBarPanel bar = Node("TopBarPanel", canvas, typeof(TopBarPanel)).GetComponent<TopBarPanel>();
		GameObject barContent = Wire(bar, "content", bar.gameObject);
		Label(Wire(bar, "backButton", barContent, typeof(Image)), "Back");
		Wire(bar, "newAchievementNotification", Label(Wire(bar, "achievementsButton", barContent, typeof(Image)), "Achievements"));
		Set(play, "topBarPanel", bar.gameObject);
		TopCorner(manager, canvas);

		Notification(canvas);
		PopupHolder popups = Popups(canvas);
		NativePermissionChecker permissions = Permissions(canvas);
		Set(permissions, "playScreen", play);
		GameObject flash = Node("Flash", canvas, typeof(CanvasGroup), typeof(Image), typeof(FlashEffect));
		Set(flash.GetComponent<FlashEffect>(), "canvasGroup", flash.GetComponent<CanvasGroup>());
		flash.SetActive(false);
		Set(manager, "clickBlocker", Node("ClickBlocker", canvas, typeof(Image)));

		CanvasBackground backdrop = Node("CanvasBackground", null, typeof(Canvas), typeof(CanvasBackground)).GetComponent<CanvasBackground>();
		Set(backdrop, "canvas", backdrop.GetComponent<Canvas>());
		Wire(backdrop, "bookCover", backdrop.gameObject, typeof(CanvasGroup));

		foreach (GameObject root in Engine.RootObjects().FindAll(r => !kept.Contains(r)))
		{
			Engine.FillSerializedFields(root);
		}
	}

	/// <summary>The add-elements menu: its four panel buttons, the single and double scrolls (each with
	/// one template button), the scan-to-unlock hint and the menu tutorials.</summary>
	static void Menu(AddElementsMenu menu)
	{
		GameObject m = menu.gameObject;
		foreach (string name in new[] { "firstCharacterPanelButton", "secondCharacterPanelButton", "backgroundPanelButton", "effectPanelButton" })
		{
			GameObject b = Node(name, m, typeof(Image));
			var pb = new AddElementsMenu.PanelButton { gameObject = b, mainButton = b.AddComponent<Vuetton>(), preview = Node("Preview", b, typeof(Image)).GetComponent<Image>() };
			pb.addFrame = Node("Add", b, typeof(Image));
			pb.removeFrame = Node("Remove", b, typeof(Image));
			pb.removeButton = Label(Node("RemoveButton", pb.removeFrame, typeof(Image), typeof(Vuetton)), "X").GetComponent<Vuetton>();
			pb.notification = Node("Notification", b, typeof(Image)).GetComponent<Image>();
			pb.defaultImage = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);
			pb.defaultImage.name = name;
			Set(menu, name, pb);
		}
		Wire(menu, "bannerText", m);
		GameObject group = Wire(menu, "addElementGroup", m);
		Wire(menu, "secondBannerText", group);
		GameObject single = Wire(menu, "singleScrollContainerObject", group);
		GameObject dbl = Wire(menu, "doubleScrollContainerObject", group);
		Transform[] contents =
		{
			Scroll(Wire(menu, "addElementMenu", single)), Scroll(Wire(menu, "doubleAddElementMenuFirstScroll", dbl)),
			Scroll(Wire(menu, "doubleAddElemenMenuSecondScroll", dbl))
		};
		Label(Wire(menu, "scanToUnlock", group, typeof(Image)), "Scan this page to unlock it");
		AddElementsTutorials tutorials = Wire(menu, "tutorials", m).GetComponent<AddElementsTutorials>();
		Set(tutorials, "addElementScrollContent", contents[0]);
		Set(tutorials, "addElementDoubleScrollFirstContent", contents[1]);
		Set(tutorials, "addElementDoubleScrollSecondContent", contents[2]);
		Set(tutorials, "bottomPanel", m);
		// (FTUE) The tutorial overlay (a dimming image) holds the message with its Next and Skip buttons.
		GameObject overlay = Wire(tutorials, "bottomPanelExplanationFTUE", tutorials.gameObject, typeof(Image));
		GameObject holder = Wire(tutorials, "messageHolder", overlay);
		Wire(tutorials, "label", holder);
		Label(Wire(tutorials, "nextButton", holder, typeof(Image)), "Next");
		Label(Wire(tutorials, "skipButton", holder, typeof(Image)), "Skip");
		Wire(tutorials, "hand", holder, typeof(Image), typeof(Canvas));
		overlay.SetActive(false);
	}

	/// <summary>An element scroll with its content and one template button; returns the content.</summary>
	static Transform Scroll(GameObject go)
	{
		AddElementScroll scroll = go.GetComponent<AddElementScroll>();
		ScrollRect rect = Wire(scroll, "scroll", go).GetComponent<ScrollRect>();
		GameObject content = Wire(scroll, "content", rect.gameObject, typeof(GridLayoutGroup));
		rect.content = (RectTransform)content.transform;
		Set(scroll, "grid", content.GetComponent<GridLayoutGroup>());
		AddElementScrollButton button = Node("Button", content, typeof(Image), typeof(Button), typeof(AddElementScrollButton)).GetComponent<AddElementScrollButton>();
		Set(button, "rectTransform", button.transform);
		Set(button, "vuetton", button.gameObject.AddComponent<Vuetton>());
		Wire(button, "preview", button.gameObject);
		Wire(button, "frame", button.gameObject);
		return content.transform;
	}

	/// <summary>The AR part of the app's first scene, kept across scenes (built once, by the first scene that
	/// needs it): the AR controller
	/// with the camera switch, the AR origin, selfie mode and the video recorder; the AR camera (the
	/// Director's) with the model gestures and the recording camera; the tracked scene with the two
	/// model pivots and the character pointers; the first-reposition countdown.</summary>
	public static void ARRig()
	{
		if (ARController.Instance != null)
		{
			return;
		}
		GameObject ar = Node("ARToolKit", null, typeof(DontDestroyOnLoad), typeof(ARController), typeof(SetCameraParams), typeof(AROrigin), typeof(SelfieModeController), typeof(VideoRecorderController));
		ARCamera arCamera = UnityEngine.Object.FindObjectOfType<ARCamera>() ?? Node("ARCamera", ar, typeof(ARCamera)).GetComponent<ARCamera>();
		Camera cam = arCamera.GetComponent<Camera>();
		Set(arCamera.gameObject.AddComponent<ModelGestures>(), "cam", cam);
		// (FTUE) The rig starts on the rear camera, its gestures off until the play view turns them on.
		ar.GetComponent<SetCameraParams>().isFront = false;
		arCamera.GetComponent<ModelGestures>().enabled = false;
		GameObject record = Node("RecordCamera", arCamera.gameObject, typeof(Camera), typeof(AndroidRecorder), typeof(ConfigRecordCamera));
		record.tag = "RecordCamera";
		record.GetComponent<Camera>().enabled = false;
		Set(record.GetComponent<AndroidRecorder>(), "recordCamera", record.GetComponent<Camera>());
		Set(record.GetComponent<ConfigRecordCamera>(), "childCam", Node("ChildCamera", record, typeof(Camera)).GetComponent<Camera>());

		GameObject scene = Node("TrackedScene", null, typeof(DontDestroyOnLoad));
		ModelsHolder models = Node("ModelsHolder", scene, typeof(ModelsHolder)).GetComponent<ModelsHolder>();
		Wire(models, "firstModelPivot", models.gameObject);
		Wire(models, "secondModelPivot", models.gameObject);
		GameObject gizmos = Node("CanvasGizmo", scene, typeof(Canvas), typeof(ModelSetter));
		ModelSetter setter = gizmos.GetComponent<ModelSetter>();
		setter.gizmoCharacter = Gizmo(Node("CharacterGizmo", gizmos, typeof(CharacterGizmo)), gizmos);
		setter.gizmoCharacterSecondModel = Gizmo(Node("CharacterGizmo2", gizmos, typeof(CharacterGizmo)), gizmos);
		FirstRepositionCountdown countdown = Node("CanvasFirstRepositionCountdown", scene, typeof(Canvas), typeof(FirstRepositionCountdown)).GetComponent<FirstRepositionCountdown>();
		GameObject ring = Node("Countdown", countdown.gameObject);
		Set(countdown, "countdown", ring);
		Wire(countdown, "fillCountdown", ring);
		Wire(countdown, "textCountdown", ring);
		ring.SetActive(false);
		Engine.FillSerializedFields(ar);
		Engine.FillSerializedFields(arCamera.gameObject);
		Engine.FillSerializedFields(scene);
		// The camera effects' load-time particles come from a prefab, not from a child that their clean-up destroys.
		GameObject extra = (GameObject)Get(Director.CameraEffects, "extraParticles");
		if (extra != null && extra.transform.parent == Director.CameraEffects.transform)
		{
			UnityEngine.Object.DestroyImmediate(extra);
			Set(Director.CameraEffects, "extraParticles", Resources.Load<GameObject>("Effects/Stars"));
		}
		foreach (CharacterGizmo g in new[] { setter.gizmoCharacter, setter.gizmoCharacterSecondModel })
		{
			UnityEngine.Object.DestroyImmediate(g.model3d);
			Unfill(g, "camera");
			g.texture = null;
		}
	}

	/// <summary>A character pointer: the off-screen arrow, the character's picture and the countdown ring.</summary>
	static CharacterGizmo Gizmo(GameObject go, GameObject canvas)
	{
		CharacterGizmo gizmo = go.GetComponent<CharacterGizmo>();
		Set(gizmo, "canvasRectTransform", canvas.transform);
		((RectTransform)canvas.transform).sizeDelta = new Vector2(1080f, 1920f);
		((RectTransform)Wire(gizmo, "rectLimitPosition", go).transform).sizeDelta = new Vector2(1000f, 1840f);
		((RectTransform)Wire(gizmo, "rectLimitFade", go).transform).sizeDelta = new Vector2(900f, 1700f);
		gizmo.gizmoImage = Node("Pointer", go, typeof(Image)).GetComponent<Image>();
		gizmo.modelImage = Node("Character", gizmo.gizmoImage.gameObject, typeof(Image)).GetComponent<Image>();
		Wire(gizmo, "fillCountdown", gizmo.gizmoImage.gameObject);
		Wire(gizmo, "textCountdown", gizmo.gizmoImage.gameObject);
		gizmo.gizmoImage.gameObject.SetActive(false);
		return gizmo;
	}
}
