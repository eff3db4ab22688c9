/*
 * Drives the play scene end to end through text commands and taps, and holds the helpers that the
 * other play tests share. EnterPlay reaches the play view, Page writes a test page, Scan shows
 * that page to the camera until its character appears, and AssertQuarters checks that an extracted
 * texture carries the page's four colours. A test usually calls EnterPlay, writes a page into its
 * DataDir, and scans one or two markers into the two character slots. It then reads ModelsHolder,
 * the AR camera transform, the user settings or the UI paths. Quarters ties the page that is
 * written to the textures that are checked.
 */
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The play scene (jobs J19 to J24), run as a user runs it: page select's "scan new page", the camera
/// seeing a coloured page, taps on the play view, touches and the gyroscope.
/// </summary>
[Collection("ContentServer")]
public class PlayTests : Session
{
	public const string Menu = "Canvas/Play/Content/main/bottomPanel/";
	/// <summary>
	/// Item list of the single-list add-element menu; the panel button tapped under Menu decides
	/// which slot or menu fills it.
	/// </summary>
	public const string Slots = Menu + "addElementGroup/singleScrollContainerObject/addElementMenu/scroll/content/";

	/// <summary>Colours of the page's quarters, as seen: top left, top right, bottom left, bottom right.</summary>
	public static readonly Color32[] Quarters = { new Color32(255, 0, 0, 255), new Color32(0, 200, 0, 255), new Color32(0, 0, 255, 255), new Color32(255, 255, 0, 255) };

	/// <summary>A returning user opens the book's pages and taps "scan new page"; the play view shows.</summary>
	public static void EnterPlay()
	{
		Use.Menu();
		// Use.Menu leaves the main view up; two seconds give page select time to show before scan
		// new page is tapped.
		Use.Run("tap Canvas/Main/Content/playButton", "wait 2", "tap Canvas/PageSelect/Content/scanNewPageButton");
		// Waits up to 30 seconds of engine time for the play screen to be the current view and
		// visible.
		Assert.True(Engine.RunUntil(() => CanvasManager.CurrentView is PlayScreen p && p.IsVisible, 30f));
	}

	/// <summary>A photo of a coloured page (its quarters painted in Quarters), written as a PNG.</summary>
	public static string Page(string dir)
	{
		var page = new Texture2D(600, 800);
		for (int y = 0; y < 800; y++)
		{
			for (int x = 0; x < 600; x++)
			{
				// Texture rows count from the bottom, so y below 400 is the bottom half and adds
				// 2. For example, pixel (100, 100) takes index 0 + 2 = 2, blue, and (450, 700)
				// takes 1 + 0 = 1, green.
				page.SetPixel(x, y, Quarters[(x < 300 ? 0 : 1) + (y < 400 ? 2 : 0)]);
			}
		}
		string path = Path.Combine(dir, "page.png");
		// The file is always page.png in the given folder, so a later call overwrites an earlier
		// one.
		File.WriteAllBytes(path, page.EncodeToPNG());
		return path;
	}

	/// <summary>The camera sees the page with that marker, then loses it once its character is on screen.</summary>
	public static void Scan(string image, string marker)
	{
		Use.Run("camera " + image + " " + marker);
		// Fails the test if the character is not on screen within 10 seconds.
		Assert.True(Engine.RunUntil(() => ModelsHolder.IsCharacterOnScreen(marker), 10f));
		// Taking the page away and waiting a second means the next step starts with no marker in
		// view.
		Use.Run("camera none", "wait 1");
	}

	internal static void AssertQuarters(Texture2D texture)
	{
		// Extracted textures are 512 by 512. Each sample is at the centre of one 256-pixel
		// quarter, and y 384 lies in the top half, so the four reads line up with Quarters; for
		// example, (128, 384) is top left and should be red.
		Assert.Equal(512, texture.width);
		Assert.Equal(512, texture.height);
		Color32[] seen = { texture.GetPixel(128, 384), texture.GetPixel(384, 384), texture.GetPixel(128, 128), texture.GetPixel(384, 128) };
		Assert.Equal(Quarters, seen);
	}

	[Fact]
	public void J19_EnteringThePlaySceneStartsARLoadsTheBookMarkersAndShowsThePlayView()
	{
		EnterPlay();
		Assert.True(ARController.Instance.Running && ARController.Instance.TrackerActive);
		// The markers must be listed in this order, by their NFT data names.
		Assert.Equal(new[] { "Zombies001", "Zombies002", "Zombies005" }, ARManager.Instance.Markers.ConvertAll(m => m.NFTDataName));
		Assert.True(Use.Shown("Canvas/Play/Content/main/rightPanel/takePhotoButton"));
		Assert.Null(CanvasManager.PopupHolder.CurrentPopup);
	}

	[Fact]
	public void J19_BackLeavesThePlaySceneAndASavedCharacterReopensItWithThatCharacter()
	{
		EnterPlay();
		Scan(Page(DataDir), "Zombies001");
		Assert.True(Use.Tap("Canvas/TopBarPanel/content/backButton"));
		// CanvasManager.Instance is checked before CurrentView, so the condition waits until the
		// canvas manager exists again.
		Assert.True(Engine.RunUntil(() => CanvasManager.Instance != null && CanvasManager.CurrentView is PageSelectScreen p && p.IsVisible, 10f));
		Assert.True(Use.Tap("Canvas/PageSelect/Content/savedCharactersScroll/buttonsHolder/SavedCharacter"));
		// Picking the saved character must bring Zombies001 back within 30 seconds, carrying the
		// page colours.
		Assert.True(Engine.RunUntil(() => ModelsHolder.IsCharacterOnScreen("Zombies001"), 30f));
		AssertQuarters(ModelsHolder.GetCharacter(1).AppliedTexture);
	}

	[Fact]
	public void J20_ScanningAPageCountsDownExtractsItsColoursOntoItsCharacterAndSavesIt()
	{
		EnterPlay();
		Use.Run("camera " + Page(DataDir) + " Zombies001");
		// While the countdown runs, the tracker panel covers the play view's main content.
		Assert.True(Use.Shown("Canvas/Play/Content/markerTracker/content"));
		Assert.False(Use.Shown("Canvas/Play/Content/main"));
		Use.Run("wait 1");
		// There is no character after one second, but after two more the model is in slot 1, so
		// loading completes between one and three seconds in.
		Assert.Null(ModelsHolder.GetCharacter(1));
		Use.Run("wait 2");

		ColorModel model = ModelsHolder.GetCharacter(1);
		Assert.Equal("Zombies001", model.ColorModelId);
		AssertQuarters(model.AppliedTexture);
		// The applied texture must be the same object that the renderer's material uses as
		// _MainTex.
		Assert.Same(model.AppliedTexture, model.GetComponentInChildren<Renderer>().material.GetTexture("_MainTex"));
		Assert.False(Use.Shown("Canvas/Play/Content/markerTracker/content"));
		Assert.Contains("Zombies001", Director.UserSettingsManager.ScannedPages);
		Assert.Contains("scan1Pages", Director.UserSettingsManager.UnlockedAchievements);

		// A new SavedModelsManager reads back what was stored, separately from the one that is
		// running.
		var saved = new SavedModelsManager();
		saved.Initialize();
		AssertQuarters(saved.LoadSavedColorModelData("Zombies001").ExtractedTexture);
	}

	[Fact]
	public void J21_WithNothingScannedThePromptLeadsToThePagePickerWhoseCaptureExtractsThePage()
	{
		EnterPlay();
		// No prompt is up after 9 seconds, but the page-scan prompt is up by 11.
		Use.Run("wait 9");
		Assert.Null(CanvasManager.PopupHolder.CurrentPopup);
		Use.Run("wait 2");
		Assert.Equal("Did your page scan?", Use.Text(Use.Prompt() + "/text"));
		Assert.True(Use.Tap(Use.Prompt() + "/buttonsHolder/Button2"));
		const string picker = Use.Popups + "BookAndPagesPopup(Clone)/";
		// Each tap comes after a one-second wait so that the picker's next step can show: the
		// book, next, the page, next.
		foreach (string button in new[] { "previewGrid/Zombies/vuetton", "nextButton", "previewGrid/Zombies001/vuetton", "nextButton" })
		{
			Use.Run("wait 1");
			Assert.True(Use.Tap(picker + button));
		}
		// Capture fails while the camera sees nothing.
		Assert.False(Use.Tap(picker + "captureButton"));
		Use.Run("camera " + Page(DataDir) + " Zombies001", "wait 3");
		// With the picker open, three seconds of the page in view load no character; only the
		// capture button does.
		Assert.Equal(0, ModelsHolder.ModelsCount);
		Assert.True(Use.Tap(picker + "captureButton"));
		Use.Run("wait 2");
		Assert.Null(CanvasManager.PopupHolder.CurrentPopup);
		AssertQuarters(ModelsHolder.GetCharacter(1).AppliedTexture);
	}

	[Fact]
	public void J22_SavedCharactersAreAddedReplacedAndRemovedInBothSlots()
	{
		EnterPlay();
		string page = Page(DataDir);
		Scan(page, "Zombies001");
		Scan(page, "Zombies002");
		// The second scan goes into slot 2 because slot 1 is taken.
		Assert.Equal("Zombies002", ModelsHolder.GetCharacter(2).name);

		Assert.True(Use.Tap(Menu + "secondCharacterPanelButton/Remove/RemoveButton"));
		Assert.True(ModelsHolder.GetCharacter(2) == null);
		Assert.True(Use.Tap(Menu + "firstCharacterPanelButton"));
		Assert.Equal("ADD CHARACTER #1", Use.Text(Menu + "bannerText"));
		Assert.True(Use.Tap(Slots + "Zombies005"));
		// Zombies005 was never scanned in this session, so tapping it only shows its
		// scan-to-unlock mark.
		Assert.True(Use.Shown(Slots + "Zombies005/scanToUnlock"));
		// Zombies002, scanned earlier, can then be put into slot 1.
		Assert.True(Use.Tap(Slots + "Zombies002"));
		Use.Run("wait 1");
		Assert.Equal("Zombies002", ModelsHolder.GetCharacter(1).name);
		Assert.True(Use.Tap(Menu + "secondCharacterPanelButton"));
		Assert.True(Use.Tap(Slots + "Zombies001"));
		Use.Run("wait 1");
		Assert.Equal("Zombies001", ModelsHolder.GetCharacter(2).name);
		// Slot 2 gets the saved Zombies001 with its extracted colours, and its remove button
		// shows.
		AssertQuarters(ModelsHolder.GetCharacter(2).AppliedTexture);
		Assert.True(Use.Shown(Menu + "secondCharacterPanelButton/Remove/RemoveButton"));
	}

	[Fact]
	public void J23_TouchAnimatesTheCharacterDragMovesItSwipeRotatesItPinchScalesIt()
	{
		EnterPlay();
		Scan(Page(DataDir), "Zombies001");
		ColorModel model = ModelsHolder.GetCharacter(1);
		// A tap on the character marks it as interacted with in the user settings.
		Use.Run("touch 540 960 began", "touch 540 960 ended");
		Assert.Contains("Zombies001", Director.UserSettingsManager.CharactersInteracted);

		// Dragging from (540, 960) to (300, 1000) must lift the model above 0.1 world y.
		Use.Run("wait 1", "touch 540 960 began", "touch 400 1000 moved", "touch 300 1000 moved", "touch 300 1000 ended", "wait 1");
		Assert.True(model.transform.position.y > 0.1f);
		Use.Run("touch 1000 960 began", "touch 1060 960 moved", "touch 1060 960 ended");
		// A 60-pixel sideways swipe must leave the local y rotation at 135 degrees, checked to one
		// decimal place.
		Assert.Equal(135f, model.transform.localEulerAngles.y, 1);
		// Two touches start 80 pixels apart and end 280 apart; the pinch must leave an x scale of
		// 2, checked to three decimal places.
		Use.Run("touch 500 960 began 580 960 began", "touch 400 960 moved 680 960 moved", "touch 400 960 ended 680 960 ended");
		Assert.Equal(2f, model.transform.localScale.x, 3);
	}

	[Fact]
	public void J24_TheGyroscopeTurnsTheViewThePointerShowsTheCharacterAndTheViewComesBack()
	{
		EnterPlay();
		Scan(Page(DataDir), "Zombies001");
		// The scanned character is removed and then put back from the saved list before the
		// gyroscope readings start.
		Assert.True(Use.Tap(Menu + "firstCharacterPanelButton/Remove/RemoveButton"));
		Assert.True(Use.Tap(Menu + "firstCharacterPanelButton"));
		Assert.True(Use.Tap(Slots + "Zombies001"));
		// A reading of 0 0 0 sets where the view points before the turn.
		Use.Run("wait 1", "gyro 0 0 0", "wait 0.5");
		Transform view = Director.ARCamera.transform;
		Quaternion ahead = view.localRotation;
		CharacterGizmo pointer = Object.FindObjectOfType<ModelSetter>().gizmoCharacter;
		Assert.Equal(0f, pointer.gizmoImage.canvasRenderer.GetAlpha());

		Use.Run("gyro 0 40 0", "wait 0.5");
		// A 40-degree gyroscope turn turns the AR camera by the same angle and brings up the
		// pointer at full alpha.
		Assert.Equal(40f, Quaternion.Angle(ahead, view.localRotation), 1);
		Assert.True(Use.Shown("TrackedScene/CanvasGizmo/CharacterGizmo/Pointer"));
		Assert.True(pointer.gizmoImage.canvasRenderer.GetAlpha() > 0.9f);

		Use.Run("gyro 0 60 0", "wait 0.5");
		// At 60 degrees the pointer shows a countdown. One second later the view is back where it
		// was and the pointer has faded below 0.1 alpha.
		Assert.Equal("1", Use.Text("TrackedScene/CanvasGizmo/CharacterGizmo/Pointer/textCountdown"));
		Use.Run("wait 1");
		Assert.Equal(ahead, view.localRotation);
		Assert.True(pointer.gizmoImage.canvasRenderer.GetAlpha() < 0.1f);
	}

	[Fact]
	public void J20_APageLostDuringTheCountdownOrWithoutItsDownloadedCharacterLoadsNothing()
	{
		EnterPlay();
		string page = Page(DataDir);
		// The page is seen for only half a second, so the countdown does not finish and nothing
		// loads.
		Use.Run("camera " + page + " Zombies001", "wait 0.5", "camera none", "wait 3");
		Assert.Equal(0, ModelsHolder.ModelsCount);
		Assert.False(Use.Shown("Canvas/Play/Content/markerTracker/content"));

		// With the downloaded bundle for Zombies002 deleted, its page loads no character and is
		// not stored as scanned.
		File.Delete(Path.Combine(DataDir, "AssetBundles", "LoadedBundles", "Zombies002.unity3d"));
		Use.Run("camera " + page + " Zombies002", "wait 3", "camera none");
		Assert.Equal(0, ModelsHolder.ModelsCount);
		Assert.DoesNotContain("Zombies002", Director.UserSettingsManager.ScannedPages);
	}

	[Fact]
	public void J20_WithBothSlotsTakenAThirdPageIsNotScanned()
	{
		EnterPlay();
		string page = Page(DataDir);
		Scan(page, "Zombies001");
		Scan(page, "Zombies002");
		// With both slots filled, a third marker does not even bring up the tracker panel.
		Use.Run("camera " + page + " Zombies005");
		Assert.False(Use.Shown("Canvas/Play/Content/markerTracker/content"));
		Use.Run("wait 3");
		Assert.False(ModelsHolder.IsCharacterOnScreen("Zombies005"));
		Assert.DoesNotContain("Zombies005", Director.UserSettingsManager.ScannedPages);
	}

	[Fact]
	public void J22_ASavedCharacterPickedWhileAScannedOneLoadsGoesToItsSlotAndTheScannedOneToTheOther()
	{
		EnterPlay();
		string page = Page(DataDir);
		Scan(page, "Zombies002");
		// Slot 1 is emptied and the second panel's menu is left open while Zombies001 is scanned.
		Assert.True(Use.Tap(Menu + "firstCharacterPanelButton/Remove/RemoveButton"));
		Assert.True(Use.Tap(Menu + "secondCharacterPanelButton"));
		Use.Run("camera " + page + " Zombies001");
		// The main content must hide within one second as the scan starts, then come back within
		// three.
		Assert.True(Engine.RunUntil(() => !Use.Shown("Canvas/Play/Content/main"), 1f));
		Assert.True(Engine.RunUntil(() => Use.Shown("Canvas/Play/Content/main"), 3f));
		// Picking the saved Zombies002 for slot 2 while the scan lands leaves the scanned
		// character in slot 1.
		Assert.True(Use.Tap(Slots + "Zombies002"));
		Use.Run("wait 1");
		Assert.Equal("Zombies001", ModelsHolder.GetCharacter(1).name);
		AssertQuarters(ModelsHolder.GetCharacter(1).AppliedTexture);
		Assert.Equal("Zombies002", ModelsHolder.GetCharacter(2).name);
	}

	[Fact]
	public void J24_TheViewReturnsOnlyAfterTheLastCountdownAndFollowsTheGyroscopeAfterAPause()
	{
		EnterPlay();
		Use.Run("gyro 0 0 0");
		Scan(Page(DataDir), "Zombies001");
		Transform view = Director.ARCamera.transform;
		Quaternion ahead = view.localRotation;
		// The phone turns away, back for 0.3 s, then away again. 1.3 s after the first turn away
		// the view still points 60 degrees off, so the first countdown did not bring it back.
		Use.Run("gyro 0 60 0", "wait 0.5", "gyro 0 0 0", "wait 0.3", "gyro 0 60 0", "wait 0.5");
		Assert.Equal(60f, Quaternion.Angle(ahead, view.localRotation), 1);
		// A further 0.6 s, 1.1 s after the last turn away, brings the view back.
		Use.Run("wait 0.6");
		Assert.Equal(ahead, view.localRotation);

		// After the monitor is paused and resumed, a reading of 0 0 0 leaves the view 60 degrees
		// from where it started.
		Use.Run("call GyroscopeManager.PauseMonitor", "call GyroscopeManager.ResumeMonitor", "gyro 0 0 0", "wait 0.5");
		Assert.Equal(60f, Quaternion.Angle(ahead, view.localRotation), 1);
	}

	[Fact]
	public void J19_TurningThePhoneInThePlaySceneLaysOutItsPanelsAndTheTopBarStillHearsAchievements()
	{
		EnterPlay();
		// Opening achievements and leaving with Escape clears the badge, so a new badge after the
		// scan can be seen.
		Assert.True(Use.Tap("Canvas/TopBarPanel/content/achievementsButton"));
		Use.Run("key Escape", "wait 1");
		Assert.False(Use.Shown("Canvas/TopBarPanel/content/achievementsButton/newAchievementNotification"));
		try
		{
			// Landscape hides the top panel; going back to portrait brings it back.
			Input.deviceOrientation = DeviceOrientation.LandscapeLeft;
			Use.Run("wait 1");
			Assert.False(Use.Shown("Canvas/Play/Content/main/topPanel"));
			Input.deviceOrientation = DeviceOrientation.Portrait;
			Use.Run("wait 1");
			Assert.True(Use.Shown("Canvas/Play/Content/main/topPanel"));
			Scan(Page(DataDir), "Zombies001");
			// The badge shows again after the scan, so the top bar still hears achievements after
			// the turns.
			Assert.True(Use.Shown("Canvas/TopBarPanel/content/achievementsButton/newAchievementNotification"));
		}
		finally
		{
			// Orientation is set back to portrait whether or not an assertion failed.
			Input.deviceOrientation = DeviceOrientation.Portrait;
			Screen.orientation = ScreenOrientation.Portrait;
			Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		}
	}
}
