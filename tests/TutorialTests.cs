/*
 * Drives the first-run tutorial and the play scene's add-menu tutorials through scripted touches,
 * taps and keys. It asserts on scene names, shown UI paths, label text and the settings saved to
 * PlayerPrefs. Practice boots fresh and holds the camera on a page until the character appears,
 * and ToEndMessage continues from there through the gestures and the photo; two tests build on it.
 * The other tests enter play, open a panel button, and check the CompletedTutorials index that
 * tutorial sets. Fixed waits between steps give animations time before each check.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The first-run tutorial (J33) and the add-element tutorials of the play scene (J32), run as a user
/// runs them: a fresh start, taps, touches on the tutorial's character, the back key.
/// </summary>
[Collection("ContentServer")]
public class TutorialTests : Session
{
	/// <summary>
	/// Prefix for hierarchy paths under the tutorial canvas; each use appends the rest of the path.
	/// </summary>
	const string Ftue = "Canvas/FTUE/Content/";
	const string Overlay = PlayTests.Menu + "tutorials/bottomPanelExplanationFTUE/";

	static bool InMain()
	{
		// True only once the scene is PageSelect and Scenes.Settled also holds, so a RunUntil on
		// it does not stop at the bare scene switch.
		return SceneManager.GetActiveScene().name == "PageSelect" && Scenes.Settled();
	}

	static UserSettings Saved()
	{
		// Reads the persisted JSON rather than the live manager, so assertions check what was
		// actually written.
		return JsonUtility.FromJson<UserSettings>(PlayerPrefs.GetString("UserSettings"));
	}

	/// <summary>A first start: the tutorial scene, its welcome, then the practice page found and held
	/// until the tutorial's character appears.</summary>
	static void Practice(string dir)
	{
		Boot.Start();
		Assert.Equal("FTUE", SceneManager.GetActiveScene().name);
		Use.Run("camera " + PlayTests.Page(dir) + " Zombies005", "wait 1");
		Assert.StartsWith("Welcome", Use.Text(Ftue + "trackPageMessagePanel/trackPageMessageLabel"));
		// Allows up to 40 seconds; the label only turns to WOW!! after the character's Body is
		// shown.
		Assert.True(Engine.RunUntil(() => Use.Shown(Ftue + "gestures"), 40f));
		Assert.True(Use.Shown(Ftue + "modelHolder/Zombies005(Clone)/Body"));
		Assert.Equal("WOW!!", Use.Text(Ftue + "trackPageMessagePanel/trackPageMessageLabel"));
	}

	/// <summary>The practice page, the four gestures and the selfie, up to the end message.</summary>
	static void ToEndMessage(string dir)
	{
		Practice(dir);
		// Tap, drag, swipe beside the character, pinch: Next shows only once all four are done.
		Use.Run("touch 540 1150 began", "touch 540 1150 ended", "wait 1", "touch 540 1150 began", "touch 640 1250 moved", "wait 1", "touch 640 1250 ended");
		// A horizontal drag from x 100 to 300 at y 300, well away from the character touched at
		// 540,1150.
		Use.Run("touch 100 300 began", "touch 200 300 moved", "touch 300 300 moved", "touch 300 300 ended", "wait 1");
		// Three gestures are done but not the pinch, so Next must still be hidden.
		Assert.False(Use.Shown(Ftue + "gestures/gesturesNextPanel"));
		// Two fingers start at 500,1100 and 700,1300 and move apart to 450,1050 and 750,1350, a
		// spreading pinch.
		Use.Run("touch 500 1100 began 700 1300 began", "touch 450 1050 moved 750 1350 moved", "touch 750 1350 ended", "wait 1");
		Assert.True(Use.Tap(Ftue + "gestures/gesturesNextPanel/gesturesNextButton"));
		Assert.True(Use.Tap(Ftue + "rightPanel/takePhotoButton"));
		Use.Run("wait 3");
		Assert.True(Use.Tap(Use.Popups + "PhotoResultsPopup(Clone)/closeButton"));
		Use.Run("wait 5");
		Assert.True(Use.Shown(Ftue + "End/messageEnd"));
	}

	[Fact]
	public void J33_FirstRunTutorialWelcomesScansTeachesGesturesTakesASelfieThenTheMainFlowFollowsForGood()
	{
		ToEndMessage(DataDir);
		// achievementTitle is read as a field through Use.Field.
		Assert.Equal("First Selfie", Use.Field<UnityEngine.UI.Text>(Object.FindObjectOfType<AchievementUnlockedNotification>(), "achievementTitle").text);
		Assert.True(Use.Tap(Ftue + "End/end"));
		Assert.True(Engine.RunUntil(InMain, 10f));
		UserSettings saved = Saved();
		Assert.True(saved.FirstTimeUserExperience);
		// Assert.Equal compares the sequences in order, so the unlock order is checked too.
		Assert.Equal(new[] { "scanFirstPage", "interactFirstChar", "characterControlTutorial", "firstSelfie", "completedTutorial" }, saved.UnlockedAchievements);
		Assert.NotNull(Director.SavedModelsManager.LoadSavedColorModelData("Zombies005"));

		// A second start with the saved settings kept must land straight in PageSelect.
		Boot.Start();
		Assert.True(InMain());
	}

	[Fact]
	public void J18_LeftAloneTheEndMessageGivesWayToTheSamplePagesWhichDownloadAndPrint()
	{
		ToEndMessage(DataDir);
		// Six untouched seconds let the end message give way to the end panel.
		Use.Run("wait 6");
		Assert.True(Use.Tap(Ftue + "endPanel/whereBuyButton"));
		Assert.True(Use.Tap(Ftue + "whereCanIGetPanel/whereCanIGetSampleButton"));
		Use.Run("wait 3");
		string file = Path.Combine(DataDir, "Pages", "HQ", "Zombies002.jpeg");
		Assert.True(File.Exists(file));
		Assert.True(Use.Shown(Ftue + "printPages/catPage/Zombies002"));
		// Use.Log captures output during the tap; the print line must carry the downloaded file's
		// full path.
		Assert.Contains("Android: print " + file, Use.Log(() => Use.Run("tap " + Ftue + "printPages/catButton")));
	}

	[Fact]
	public void J32_FirstOpeningOfAnAddMenuWalksThroughItsStepsOnceAndTheTargetButtonAdvances()
	{
		PlayTests.EnterPlay();
		Assert.True(Use.Tap(PlayTests.Menu + "firstCharacterPanelButton"));
		Use.Run("wait 1");
		Assert.Equal("This menu adds a character in slot 1.", Use.Text(Overlay + "messageHolder/label"));
		Assert.True(Use.Tap(Overlay + "messageHolder/nextButton"));
		Use.Run("wait 1");
		Assert.Equal("Tap a character to add it.", Use.Text(Overlay + "messageHolder/label"));
		// This step has no Next; only tapping a character moves on.
		Assert.False(Use.Shown(Overlay + "messageHolder/nextButton"));
		Assert.True(Use.Tap(PlayTests.Slots + "Zombies001"));
		Use.Run("wait 3");
		Assert.False(Use.Shown(Overlay));
		// Index 0 goes with the first slot's tutorial, 1 with the second slot's, 2 with the
		// background's.
		Assert.True(Director.UserSettingsManager.CompletedTutorials[0]);
		Assert.True(ModelsHolder.IsCharacterOnScreen("Zombies001"));

		// The overlay must stay hidden after both taps, so a finished tutorial is not offered
		// again.
		Use.Run("tap " + PlayTests.Menu + "firstCharacterPanelButton", "wait 1", "tap " + PlayTests.Menu + "firstCharacterPanelButton", "wait 1");
		Assert.False(Use.Shown(Overlay));
	}

	[Fact]
	public void SkippingTheFirstRunTutorialSavesItsPageAndFinishedStateWithoutTheCompletionAchievement()
	{
		Boot.Start();
		Use.Run("wait 8");
		Assert.True(Use.Tap(Ftue + "skipButton"));
		Assert.True(Engine.RunUntil(InMain, 10f));
		Assert.NotNull(Object.FindObjectOfType<BookSelectionScroll>().LastBookSelected);
		Assert.True(Saved().FirstTimeUserExperience);
		// Unlike J33, which unlocks five achievements, skipping unlocks none.
		Assert.Empty(Saved().UnlockedAchievements);
		// The texture is saved even though the tutorial was skipped.
		Assert.True(File.Exists(Path.Combine(DataDir, "SavedModels", "Zombies005", SavedModelsManager.TEXTURE_FILENAME)));
	}

	[Fact]
	public void TheBackKeySkipsAnAddMenuTutorialWhichIsThenMarkedDoneAndNotOfferedAgain()
	{
		PlayTests.EnterPlay();
		Use.Run("tap " + PlayTests.Menu + "backgroundPanelButton", "wait 1");
		Assert.Equal("This menu puts a background behind your characters.", Use.Text(Overlay + "messageHolder/label"));
		// Escape skips the tutorial just as the skip button does.
		Use.Run("key Escape", "wait 1");
		Assert.False(Use.Shown(Overlay));
		Assert.True(Director.UserSettingsManager.CompletedTutorials[2]);
		// Checks both the live manager and the persisted settings.
		Assert.True(Saved().CompletedTutorials[2]);

		Use.Run("tap " + PlayTests.Menu + "backgroundPanelButton", "wait 1", "tap " + PlayTests.Menu + "backgroundPanelButton", "wait 1");
		Assert.False(Use.Shown(Overlay));
	}

	[Fact]
	public void J32_TheSecondSlotsTutorialRunsWithItsCharacterOnScreenAndASkipRightAfterAStepIsClean()
	{
		PlayTests.EnterPlay();
		// Scanning first puts a character on screen for the second slot's tutorial.
		PlayTests.Scan(PlayTests.Page(DataDir), "Zombies002");
		Assert.True(Use.Tap(PlayTests.Menu + "secondCharacterPanelButton"));
		Use.Run("wait 1");
		Assert.Equal("This menu adds a character in slot 2.", Use.Text(Overlay + "messageHolder/label"));
		Assert.True(Use.Tap(Overlay + "messageHolder/nextButton"));
		// Skip comes straight after Next with no wait; the log must then contain no exception.
		Assert.DoesNotContain("Exception", Use.Log(() => Use.Run("tap " + Overlay + "messageHolder/skipButton", "wait 1")));
		Assert.False(Use.Shown(Overlay));
		Assert.True(Director.UserSettingsManager.CompletedTutorials[1]);
	}
}
