// The "FTUE" scene as its scene file held it: the device and back-key listeners, the tutorial canvas
// (CanvasManager with the one FTUE view, top bar, top corner, achievement notification, popup holder,
// flash, permission panels, click blocker), the menu backdrop whose camera carries the tutorial's
// gestures, the AR rig kept across scenes, the screenshot taker and the voice-over.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Scenes
{
	static void BuildFTUE()
	{
		Node("DeviceManager", null, typeof(DeviceManager));
		Node("AndroidButtonListener", null, typeof(AndroidButtonListener));
		GameObject canvas = Node("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster), typeof(CanvasManager));
		CanvasManager manager = canvas.GetComponent<CanvasManager>();
		FTUE ftue = NewView<FTUE>("FTUE", canvas, Views.FTUE);
		GameObject content = Content(ftue);

		// Practice page: the holder moves along the pivots; the tracked page is a button, its frame child 0.
		GameObject holder = Wire(ftue, "holder", content);
		Wire(ftue, "page", holder, typeof(Image));
		GameObject trackedPage = Wire(ftue, "trackedPage", holder, typeof(Image), typeof(Button));
		Node("Frame", trackedPage, typeof(Image)).GetComponent<Image>().enabled = false;
		Vector3[] path = { new Vector3(-110f, 40f, 0f), new Vector3(95f, -20f, 0f), Vector3.zero };
		var pivots = new Transform[path.Length];
		for (int i = 0; i < path.Length; i++)
		{
			pivots[i] = Node("Pivot" + i, content).transform;
			pivots[i].localPosition = path[i];
		}
		Set(ftue, "pivotsHolder", pivots);
		GameObject message = Wire(ftue, "trackPageMessagePanel", content, typeof(Image));
		Wire(ftue, "trackPageMessageLabel", message);
		message.SetActive(false);
		Wire(ftue, "succeed", content, typeof(Image)).SetActive(false);
		Wire(ftue, "modelHolder", content);
		Set(ftue, "model", Resources.Load<GameObject>("FTUEModel/FTUEZombieDog").GetComponent<ColorModel>());
		Set(ftue, "textureToApply", Resources.Load<Texture2D>("[ColorBooks]/PageColored"));
		Set(ftue, "cameraEffect", Resources.Load<GameObject>("Effects/Sparkles"));

		// Gestures: four checks and the Next button.
		GameObject gestures = Wire(ftue, "gestures", content);
		foreach (string check in new[] { "Action", "Resize", "Move", "Rotate" })
		{
			Label(Wire(ftue, "gestures" + check + "Check", gestures, typeof(Image)), check);
		}
		Label(Wire(ftue, "gesturesNextButton", Wire(ftue, "gesturesNextPanel", gestures), typeof(Image)), "Next").transform.parent.gameObject.SetActive(false);
		gestures.SetActive(false);

		// Selfie: the photo button on the right panel; the "awesome" text is child 0 of the post-selfie panel.
		Wire(ftue, "topPanel", content);
		Wire(ftue, "bottomPanel", content);
		Label(Wire(ftue, "takePhotoButton", Wire(ftue, "rightPanel", content), typeof(Image)), "Photo").transform.parent.gameObject.SetActive(false);
		GameObject selfie = Wire(ftue, "takeSelfie", content);
		Wire(ftue, "takeSelfieHand", selfie, typeof(Image));
		Wire(ftue, "takeSelfieBackground", selfie, typeof(Image));
		GameObject post = Wire(ftue, "postSelfie", selfie);
		Node("Awesome", post, typeof(Text)).GetComponent<Text>().text = "AWESOME!";
		Wire(ftue, "postSelfieButton", post, typeof(Image));
		post.SetActive(false);
		selfie.SetActive(false);

		// End: the end message (image, text child) and the end button share a holder shown at the end.
		Label(Wire(ftue, "skipButton", content, typeof(Image)), "Skip");
		GameObject end = Node("End", content);
		Label(Wire(ftue, "messageEnd", end, typeof(Image)), "You finished the tutorial!").SetActive(false);
		Label(Wire(ftue, "end", end, typeof(Image)), "End");
		end.SetActive(false);
		// The end options, where-to-get and sample-pages panels.
		foreach (string[] p in new[] { new[] { "endPanel", "keepPlayingButtonNHB", "scanNewPage", "whereBuyButton" }, new[] { "whereCanIGetPanel", "whereCanIGetStoreButton", "whereCanIGetSampleButton" }, new[] { "printPages", "dogPage", "catPage", "dogButton", "catButton", "exitButton" } })
		{
			GameObject options = Wire(ftue, p[0], content);
			for (int i = 1; i < p.Length; i++)
			{
				Wire(ftue, p[i], options, typeof(Image));
			}
			options.SetActive(false);
		}
		// The sample pages: each preview is named after its page file on the content server, each print button follows it.
		var print = ((GameObject)Get(ftue, "printPages")).AddComponent<PrintPageFTUE>();
		Set(print, "images", new List<Image> { Node("Zombies001", (GameObject)Get(ftue, "dogPage"), typeof(Image)).GetComponent<Image>(), Node("Zombies002", (GameObject)Get(ftue, "catPage"), typeof(Image)).GetComponent<Image>() });
		Set(print, "printButtons", new List<Button> { ((GameObject)Get(ftue, "dogButton")).AddComponent<Button>(), ((GameObject)Get(ftue, "catButton")).AddComponent<Button>() });
		Set(manager, "views", new List<View> { ftue });

		TopBarPanel top = Node("TopBarPanel", canvas, typeof(TopBarPanel)).GetComponent<TopBarPanel>();
		GameObject bar = Wire(top, "content", top.gameObject);
		Wire(top, "backButton", bar, typeof(Image));
		Wire(top, "newAchievementNotification", Wire(top, "achievementsButton", bar, typeof(Image)));
		TopCorner(manager, canvas);
		Notification(canvas);
		PopupHolder popups = Popups(canvas);
		FlashEffect flash = Node("FlashEffect", canvas, typeof(Image), typeof(CanvasGroup), typeof(FlashEffect)).GetComponent<FlashEffect>();
		Set(flash, "canvasGroup", flash.GetComponent<CanvasGroup>());
		flash.gameObject.SetActive(false);
		NativePermissionChecker permissions = Permissions(canvas);
		Set(manager, "clickBlocker", Node("ClickBlocker", canvas, typeof(Image)));

		// The backdrop's camera carries the gestures and sees the tutorial model 10 units ahead.
		CanvasBackground backdrop = Node("CanvasBackground", null, typeof(Canvas), typeof(CanvasBackground)).GetComponent<CanvasBackground>();
		Set(backdrop, "canvas", backdrop.GetComponent<Canvas>());
		GameObject camera = Wire(backdrop, "backgroundCamera", backdrop.gameObject, typeof(ModelGestures));
		camera.transform.position = new Vector3(0f, 0f, -10f);
		Set(camera.GetComponent<ModelGestures>(), "cam", camera.GetComponent<Camera>());
		camera.GetComponent<ModelGestures>().enabled = false;

		// The AR rig kept across scenes (built here on a first run); the screenshot taker and the voice-over.
		ARRig();
		VoiceOver voice = Node("Managers", null, typeof(ScreenshotController), typeof(VoiceOver), typeof(AudioSource)).GetComponent<VoiceOver>();
		Set(voice, "VOSFX", voice.GetComponent<AudioSource>());
		Set(voice, "VOclips", System.Array.ConvertAll(new int[12], i => AudioClip.Create("VO", 44100, 1, 44100, false)));

		foreach (GameObject root in new[] { canvas, backdrop.gameObject, voice.gameObject })
		{
			Engine.FillSerializedFields(root);
		}
		Unfill(permissions, "playScreen");
		Unfill(popups, "popups");
	}
}
