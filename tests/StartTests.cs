/*
 * Gives the tests a user's hands and eyes, then checks how the app starts: launching, the served
 * config and its offline cache, bundle downloads, saved progress, achievements, languages and
 * navigation. Use wraps the text command runner. Returning writes saved settings before a start,
 * Menu boots and closes the first prompt, and Tap, Text and Shown find objects by hierarchy path,
 * with null meaning the object is not there. BadgeWatch samples the download badge on every frame
 * of a start. Each StartTests test then boots through Boot.Start or Use.Menu and reads the
 * Director, the views and the files in its DataDir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What a user of the player does: starts it, runs commands, looks at the screen.
/// </summary>
public static class Use
{
	/// <summary>A user who has done the tutorial before (and, when asked, downloaded the content).</summary>
	public static void Returning(bool downloaded = true)
	{
		// Settings go in as JSON under the UserSettings key with FirstTimeUserExperience set, and
		// downloaded sets InitialDownloadComplete.
		PlayerPrefs.SetString("UserSettings", JsonUtility.ToJson(new UserSettings { FirstTimeUserExperience = true, InitialDownloadComplete = downloaded }));
		PlayerPrefs.Save();
	}

	/// <summary>A returning user's start, the safe-area prompt of the main view closed.</summary>
	public static void Menu()
	{
		Returning();
		// The settings must already be saved when the boot reads them.
		Boot.Start();
		Run("wait 1");
		// After a second, the main view's first prompt is closed with its first button; the
		// assertion fails the caller if no prompt is there.
		Assert.True(Tap(Prompt() + "/buttonsHolder/Button1"));
		Run("wait 1");
	}

	public static void Run(params string[] lines)
	{
		// Lines run in order, each through Commands.Run, so a wait delays every line after it.
		foreach (string line in lines)
		{
			Commands.Run(line);
		}
	}

	public static bool Tap(string path)
	{
		GameObject go = Commands.Find(path);
		// False when the path finds nothing or the tap is not taken. One frame runs either way, so
		// the tap's effects are in place before the caller checks them.
		bool tapped = go != null && UITap.Tap(go);
		Engine.Frame();
		return tapped;
	}

	public const string Popups = "Canvas/PopupHolder/content/currentPopupHolder/";

	public static string Prompt()
	{
		return Popups + "PromptPopup(Clone)";
	}

	public static string Text(string path)
	{
		// Null when the path finds nothing or the object has no Text component.
		return Commands.Find(path)?.GetComponent<Text>()?.text;
	}

	public static bool Shown(string path)
	{
		return Commands.Find(path) != null;
	}

	/// <summary>What the player prints while run() runs.</summary>
	public static string Log(Action run)
	{
		var log = new StringWriter();
		TextWriter console = Console.Out;
		// Console output goes to the buffer, and the finally puts the old writer back even if run
		// throws, so later output is not lost.
		Console.SetOut(log);
		try
		{
			run();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	public static T Field<T>(object target, string name)
	{
		// Reads an instance field, public or not. GetField returns null for an unknown name, so
		// the call then fails with a NullReferenceException instead of returning a default.
		return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
	}
}

/// <summary>A user watching the download badge: what it shows at each frame.</summary>
public class BadgeWatch : MonoBehaviour
{
	public readonly HashSet<string> Seen = new HashSet<string>();

	void Awake()
	{
		// Keeps the watcher alive across the scene loads of a start.
		DontDestroyOnLoad(gameObject);
	}

	void LateUpdate()
	{
		// Read after each frame's updates. The set keeps each distinct text once, so tests can ask
		// whether a count such as 1/11 was ever shown.
		string text = Use.Text("Canvas/DownloadInfo/content/downloadStatus");
		if (text != null)
		{
			Seen.Add(text);
		}
	}
}

[Collection("ContentServer")]
public class StartTests : Session
{
	[Fact]
	public void J1_StartShowsSplashAndFillingLoadBarThenTutorialOnFirstRunElseMainView()
	{
		var seen = new List<Views>();
		// Boot.Start runs this action, which hooks view changes so that seen records each view in
		// the order it is shown.
		Action record = () => CanvasManager.OnViewChanged += v => seen.Add(v.ViewId);
		Assert.True(Boot.Start(record));
		// A first run lands in the FTUE scene after the splash and loading views.
		Assert.Equal("FTUE", SceneManager.GetActiveScene().name);
		Assert.Equal(new[] { Views.SplashScreen, Views.Loading }, seen.Take(2));
		Assert.Equal(5, Director.Instance.ColorBooksDatabase.ColorBooks.Count);

		// Setting the flag and emitting SaveUserData stores it, so the second start treats the
		// user as returning and ends on the main view.
		Director.UserSettingsManager.FirstTimeUserExperience = true;
		GameEventManager.Emit(GameEventType.SaveUserData);
		seen.Clear();
		Assert.True(Boot.Start(record));
		Assert.Equal(new[] { Views.SplashScreen, Views.Loading, Views.Main }, seen);
		Assert.Equal(1f, ((LoadingScreen)CanvasManager.GetView(Views.Loading)).LoadingProgressBar.FillBarProgress);
		Assert.True(Director.UserSettingsManager.InitialDownloadComplete);
	}

	[Fact]
	public void J2_ServedAppConfigIsAppliedAndCachedAndTheCacheServesOffline()
	{
		Use.Returning();
		Boot.Start();
		string cache = Path.Combine(DataDir, "AppConfig.json");
		// The served config was cached with frozen at 0, so frozen is unavailable and avengers is
		// available.
		Assert.Contains("\"frozen\":0", File.ReadAllText(cache));
		Assert.True(Director.AppConfig.GetBookAvailability("avengers"));
		Assert.False(Director.AppConfig.GetBookAvailability("frozen"));
		Assert.Equal(Scenes.ContentServer, PlayerPrefs.GetString("DynamicCDNServerURL"));
		Assert.Equal(Scenes.ContentServer + "/SplashImage/SplashImage.png", Director.AppConfig.remoteSplashScreenURL);
		Assert.True(File.Exists(Path.Combine(DataDir, "SplashScreen", "SplashScreen.png")));

		// The cache is edited to mark avengers unavailable, then the app starts with no network.
		// The edited value taking effect shows that the cache was read, and the main view lists no
		// avengers button.
		File.WriteAllText(cache, File.ReadAllText(cache).Replace("\"avengers\":1", "\"avengers\":0"));
		Assert.True(Boot.Start(() => Application.internetReachability = NetworkReachability.NotReachable));
		Assert.False(Director.AppConfig.GetBookAvailability("avengers"));
		Assert.True(Director.AppConfig.GetBookAvailability("skylanders"));
		Assert.Null(Commands.Find("Canvas/Main/Content/bScroll/scrollRect/contentScroll/avengers"));
	}

	[Fact]
	public void J3_FirstRunDownloadsEveryServedBundleCountingThemOnTheBadge()
	{
		BadgeWatch watch = null;
		Assert.True(Boot.Start(() => watch = new GameObject("BadgeWatch").AddComponent<BadgeWatch>()));
		HashSet<string> badge = watch.Seen;
		// Served bundles are counted as the manifest lines that hold a Name key, 11 in all, and
		// the same number of bundle files must be on disk.
		string[] served = File.ReadAllLines(Path.Combine(DataDir, "AssetBundles", "ABManifest.json")).Where(l => l.Contains("\"Name\"")).ToArray();
		string[] bundles = Directory.GetFiles(Path.Combine(DataDir, "AssetBundles", "LoadedBundles"), "*.unity3d");
		Assert.Equal(11, served.Length);
		Assert.Equal(served.Length, bundles.Length);
		// The badge counted up, showing both 1/11 and 10/11 among its texts.
		Assert.Contains("1/11", badge);
		Assert.Contains("10/11", badge);
		Assert.Contains("\"Downloaded\": true", File.ReadAllText(Path.Combine(DataDir, "AssetBundles", "DownloadedABManifest.json")));
	}

	[Fact]
	public void J3_OnMobileDataTheFirstRunAsksForWifiBeforeDownloading()
	{
		string script = Path.Combine(DataDir, "script.txt");
		// The script switches to mobile data, prints the screen, switches to wifi, taps the
		// prompt's first button, waits 30 seconds and quits.
		File.WriteAllLines(script, new[] { "network mobile", "screen", "network wifi", "tap " + Use.Prompt() + "/buttonsHolder/Button1", "wait 30", "quit" });
		string shown = Use.Log(() => Program.Main(new[] { script }));
		Assert.Contains("\"A Wi-Fi Internet connection is required", shown);
		// The tap is logged after the Wi-Fi message, so the prompt came first; all 11 bundles are
		// then on disk.
		Assert.True(shown.IndexOf("tapped") > shown.IndexOf("A Wi-Fi Internet connection is required"));
		Assert.Equal(11, Directory.GetFiles(Path.Combine(DataDir, "AssetBundles", "LoadedBundles")).Length);
	}

	[Fact]
	public void J4_UnlockedBooksTutorialsScansAndAchievementsSurviveARestart()
	{
		PlayTests.EnterPlay();
		PlayTests.Scan(PlayTests.Page(DataDir), "Zombies001");
		// One restart after the scan and another after the changes check that the scan, the
		// tutorial flag and the unlocked book all survive a start.
		Boot.Start();
		Director.UserSettingsManager.CompletedTutorials[2] = true;
		Director.UserSettingsManager.UnlockBook(Director.Instance.ColorBooksDatabase.GetColorBookById("avengers"));

		Boot.Start();
		UserSettingsManager settings = Director.UserSettingsManager;
		Assert.Equal(new[] { "avengers" }, settings.UnlockedBooks);
		Assert.True(settings.CompletedTutorials[2]);
		Assert.Equal(new[] { "Zombies001" }, settings.ScannedPages);
		Assert.Contains("scan1Pages", settings.UnlockedAchievements);
		Assert.NotEmpty(settings.UnlockedBackgrounds);
	}

	[Fact]
	public void J5_AchievementsUnlockShowTheNotificationAndBadgeAndListByGroup()
	{
		PlayTests.EnterPlay();
		PlayTests.Scan(PlayTests.Page(DataDir), "Zombies001");
		Assert.Contains("scan1Pages", Director.UserSettingsManager.UnlockedAchievements);
		Assert.Contains("scanFirstPage_zombies", Director.UserSettingsManager.UnlockedAchievements);
		Assert.DoesNotContain("scan8Pages", Director.UserSettingsManager.UnlockedAchievements);
		// The notification shows the description of the first achievement in the unlocked list.
		Assert.Equal(Director.AchievementsDatabase.Achievements.Find(a => a.AchievementId == Director.UserSettingsManager.UnlockedAchievements[0]).Description, Use.Text("Canvas/AchievementNotification/panel/achievementTitle"));

		Assert.True(Use.Tap("Canvas/TopBarPanel/content/backButton"));
		Assert.True(Engine.RunUntil(() => CanvasManager.Instance != null && CanvasManager.CurrentView is PageSelectScreen p && p.IsVisible, 10f));
		// Back in page select, the top bar badge tells of the new achievement until the list is
		// opened.
		Assert.True(Use.Shown("Canvas/TopBarPanel/content/achievementsButton/newAchievementNotification"));
		Assert.True(Use.Tap("Canvas/TopBarPanel/content/achievementsButton"));
		Use.Run("wait 1");
		Assert.False(Use.Shown("Canvas/TopBarPanel/content/achievementsButton/newAchievementNotification"));
		var popup = UnityEngine.Object.FindObjectOfType<AchievementsPopup>();
		AchievementElement[] listed = popup.GetComponentsInChildren<AchievementElement>();
		Assert.Equal("General", Use.Field<Text>(popup, "currentAchievementsGroupTitle").text);
		// The popup opens on the first group, titled General, and lists one element for each
		// achievement in that group.
		Assert.Equal(Director.AchievementsDatabase.AchievementsGroups[0].Achievements.Count, listed.Length);
		Assert.True(listed.Single(a => a.name == "scan1Pages").Unlocked);
		AchievementElement locked = listed.Single(a => a.name == "scan8Pages");
		Assert.False(locked.Unlocked);
		// The locked scan8Pages entry's icon still has a material set.
		Assert.NotNull(Use.Field<Image>(locked, "icon").material);
	}

	[Fact]
	public void J6_TextsComeFromTheTermsAndTheLanguageChanges()
	{
		Use.Menu();
		Assert.Equal("Download Book", Localization.GetText("Download Book"));
		// A term with no translation comes back as the text that was asked for.
		Assert.Equal("No such term", Localization.GetText("No such term"));
		Assert.Equal("PLAY", Use.Text("Canvas/Main/Content/playButton/Label"));

		// After the switch to es the play label is translated, while the For Parents label keeps
		// its English text.
		Use.Run("call ChangeLanguage.Change es");
		Assert.Equal("es", I2.Loc.LocalizationManager.CurrentLanguageCode);
		Assert.Equal("JUGAR", Use.Text("Canvas/Main/Content/playButton/Label"));
		Assert.Equal("Sí", Localization.GetText("Yes"));
		Assert.Equal("For Parents", Use.Text("Canvas/Main/Content/bottomRectTransform/forParentsButton/Label"));
	}

	[Fact]
	public void J7_ViewsTopBarPopupsAndTheBackKeyNavigate()
	{
		Use.Menu();
		Assert.False(Use.Shown("Canvas/TopBarPanel/content"));
		Use.Run("tap Canvas/Main/Content/playButton");
		// The button sound is already playing right after play is tapped.
		Assert.True(Use.Field<AudioSource>(Director.SoundManager, "button").isPlaying);
		Use.Run("wait 2");
		Assert.Equal(Views.PageSelect, CanvasManager.CurrentView.ViewId);
		Assert.False(Use.Shown("Canvas/Main"));
		Assert.True(Use.Shown("Canvas/TopBarPanel/content/backButton"));
		Assert.True(Use.Shown("Canvas/TopCorner/Corner"));

		Use.Run("key Escape", "wait 2");
		Assert.Equal(Views.Main, CanvasManager.CurrentView.ViewId);
		Assert.False(Use.Shown("Canvas/TopBarPanel/content"));

		// Tapping for parents replaces the help popup with the age gate.
		Use.Run("tap Canvas/Main/Content/helpButton", "wait 1", "tap Canvas/Main/Content/bottomRectTransform/forParentsButton", "wait 1");
		Assert.False(Use.Shown(Use.Popups + "HelpPopup(Clone)"));
		Assert.True(Use.Shown(Use.Popups + "AgeGatePopup(Clone)"));
		Use.Run("key Escape", "wait 1");
		Assert.Null(CanvasManager.PopupHolder.CurrentPopup);

		// Escape on the main view with no popup up shows a prompt without quitting; only its
		// Button1 sets quitRequested.
		Use.Run("key Escape", "wait 1");
		Assert.True(Use.Shown(Use.Prompt() + "/buttonsHolder/Button2"));
		Assert.False(Application.quitRequested);
		Assert.True(Use.Tap(Use.Prompt() + "/buttonsHolder/Button1"));
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void J6_TheLanguageToggleSwitchesToTheNextLanguage()
	{
		Use.Menu();
		new GameObject("toggle").AddComponent<I2.Loc.ToggleLanguage>();
		// After 3.5 seconds the toggle has moved to the second language in the list, and the play
		// label has changed.
		Use.Run("wait 3.5");
		Assert.Equal(I2.Loc.LocalizationManager.GetAllLanguages()[1], I2.Loc.LocalizationManager.CurrentLanguage);
		Assert.NotEqual("PLAY", Use.Text("Canvas/Main/Content/playButton/Label"));
	}

	[Fact]
	public void J5_ANotificationTappedAwayLeavesTheNextOneItsFullTime()
	{
		PlayTests.EnterPlay();
		const string panel = "Canvas/AchievementNotification/panel";
		Use.Run("camera " + PlayTests.Page(DataDir) + " Zombies001");
		Assert.True(Engine.RunUntil(() => Use.Shown(panel), 10f));
		string first = Use.Text(panel + "/achievementTitle");
		// Tapping the first notification away must bring the next one within 5 seconds, and that
		// one must still show 3 seconds later.
		Use.Run("call AchievementUnlockedNotification.OnMouseDown");
		Assert.True(Engine.RunUntil(() => Use.Shown(panel) && Use.Text(panel + "/achievementTitle") != first, 5f));
		Use.Run("wait 3");
		Assert.True(Use.Shown(panel));
	}

	[Fact]
	public void J7_ThePopupHolderEnabledAgainClosesItsPopup()
	{
		Use.Menu();
		Use.Run("tap Canvas/Main/Content/helpButton", "wait 1");
		GameObject holder = CanvasManager.PopupHolder.gameObject;
		// Disabling and re-enabling the holder while the help popup is open closes that popup.
		holder.SetActive(false);
		holder.SetActive(true);
		Use.Run("wait 1");
		Assert.Null(CanvasManager.PopupHolder.CurrentPopup);
		Assert.False(Use.Shown(Use.Popups + "HelpPopup(Clone)"));
	}

	[Fact]
	public void J7_GoingToTheViewAlreadyShownLeavesNoClickBlockerUp()
	{
		Use.Menu();
		// Going to the main view while it is already shown must leave no click blocker up.
		Use.Run("call NativePermissionChecker.GoToMainScreen", "wait 1");
		Assert.Equal(Views.Main, CanvasManager.CurrentView.ViewId);
		Assert.False(Use.Shown("Canvas/ClickBlocker"));
	}
}
