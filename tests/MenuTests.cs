/*
 * Drives the menus as a user would. Each test starts a session with Use.Menu, or Use.Returning
 * plus Boot.Start. It then sends script commands through Use.Run (tap, wait, key, type, network
 * and call) and reads back scene objects, view ids, user settings and captured log lines. Targets
 * are scene hierarchy paths built from the prefixes below; "(Clone)" names an instantiated prefab.
 * The class sits in the ContentServer collection, so the local content server is listening before
 * any test here runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menus, pages and store (jobs J8 to J18), run as a user runs them from the main view.
/// </summary>
[Collection("ContentServer")]
public class MenuTests : Session
{
	/// <summary>
	/// Each prefix ends in a slash so a child name can be appended, except Gate, which is the
	/// instantiated age-gate popup itself.
	/// </summary>
	const string Main = "Canvas/Main/Content/";
	const string Store = "Canvas/Store/Content/";
	const string Shelf = Store + "booksHolderContent/Shelf/";
	const string Bought = "Canvas/BoughtBook/Content/";
	const string Gate = Use.Popups + "AgeGatePopup(Clone)";

	/// <summary>Answers the birth-year gate with the year of someone that old ("" types nothing).</summary>
	static bool Age(string yearsOld)
	{
		// The typed year is the current year minus the age: "13" gives the year 13 years back, and
		// "300" a year three centuries back. An empty string sends a type command with no text.
		Use.Run("type " + Gate + "/inputYearField " + (yearsOld == "" ? "" : (DateTime.Now.Year - int.Parse(yearsOld)).ToString()));
		// Returns Use.Tap's result for the confirm button; J11 expects false only when nothing was
		// typed.
		return Use.Tap(Gate + "/confirmButton");
	}

	static void OpenStore()
	{
		// After the wait the purchase controller must be initialized; failing here stops the test
		// before any shelf check.
		Use.Run("tap " + Main + "storeButton", "wait 4");
		Assert.True(Director.IAPController.IsInitialized());
	}

	static UserSettingsManager Settings => Director.UserSettingsManager;

	[Fact]
	public void J8_OnlyAvailableBooksAreListedAndTappingOneSelectsItAndPlaysItsMusic()
	{
		Use.Menu();
		Transform row = Commands.Find(Main + "bScroll/scrollRect/contentScroll").transform;
		// Exactly four books are listed, in this order, one child each in the scroll row.
		Assert.Equal(new[] { "zombies", "avengers", "skylanders", "dcsupergirls" }, Enumerable.Range(0, row.childCount).Select(i => row.GetChild(i).name));
		// Before any tap, the model of the first listed book is already shown.
		Assert.True(Use.Shown("CanvasBackground/modelsHolder/Zombies(Clone)"));

		Use.Run("tap " + Main + "bScroll/scrollRect/contentScroll/avengers", "wait 2");
		Assert.Equal("avengers", Director.Instance.ColorBooksDatabase.CurrentColorBook.BookId);
		// Reads the sound manager's field named music, because the test needs the AudioSource
		// itself to check the clip and playback.
		AudioSource music = Use.Field<AudioSource>(Director.SoundManager, "music");
		Assert.Equal("AvengersMusic", music.clip.name);
		Assert.True(music.isPlaying);
		Assert.True(Use.Shown("CanvasBackground/modelsHolder/Avengers(Clone)"));
		Assert.False(Use.Shown("CanvasBackground/modelsHolder/Zombies(Clone)"));
		Assert.Equal("AvengersCover", Commands.Find("CanvasBackground/bookCover/cover").GetComponent<Image>().sprite.texture.name);

		// Selects the third book, opens the pages view and backs out with Escape; the music must
		// still be the chosen book's after the round trip.
		Use.Run("tap " + Main + "bScroll/scrollRect/contentScroll/skylanders", "wait 2", "tap " + Main + "playButton", "wait 2", "key Escape", "wait 2");
		Assert.Equal("SkylandersMusic", music.clip.name);
		Use.Run("tap " + Main + "playButton", "wait 2");
		// Back on the pages view, the current view's bookCover field holds the chosen book's cover
		// sprite.
		Assert.Equal("SkylandersCover", Use.Field<Image>(CanvasManager.CurrentView, "bookCover").sprite.name);
	}

	[Fact]
	public void J9_PagesListSavedCharactersWithThumbnailsAndASavedOneOpensThePlaySceneWithIt()
	{
		Use.Menu();
		// Unlocking the first book makes the pages view list its saved characters.
		Settings.UnlockBook(Director.Instance.ColorBooksDatabase.GetColorBookById("zombies"));
		Use.Run("tap " + Main + "playButton", "wait 2");
		SavedCharacterButton[] pages = Commands.Find("Canvas/PageSelect/Content/savedCharactersScroll/buttonsHolder").GetComponentsInChildren<SavedCharacterButton>();
		// Three saved-character buttons: the first two locked, the third unlocked. Only the
		// unlocked one has a real thumbnail in full white tint; the first keeps the blank page
		// sprite.
		Assert.Equal(new[] { false, false, true }, pages.Select(p => p.IsUnlocked));
		Assert.Equal("PageBlank", pages[0].PreviewImage.sprite.name);
		Assert.Equal(Color.white, pages[2].PreviewImage.color);
		Assert.NotEqual("PageBlank", pages[2].PreviewImage.sprite.name);
		Assert.Equal("YOUR SAVED CHARACTERS", Use.Text("Canvas/PageSelect/Content/savedModelsTitle"));

		Assert.True(Use.Tap("Canvas/PageSelect/Content/savedCharactersScroll/buttonsHolder/SavedCharacter"));
		// Tapping a locked saved character only shows its scan-to-unlock message and opens
		// nothing.
		Assert.True(Use.Shown("Canvas/PageSelect/Content/savedCharactersScroll/buttonsHolder/SavedCharacter/scanPageToUnlockMessage"));
		// The saved texture is loaded first, so its pixels can later be compared with what the
		// opened character wears.
		Texture2D saved = Director.SavedModelsManager.LoadSavedColorModelData("Zombies005").ExtractedTexture;
		Assert.True(Use.Tap("Canvas/PageSelect/Content/savedCharactersScroll/buttonsHolder/SavedCharacter(Clone)[1]"));
		// Polls for up to 30 until the play scene is active and the saved character is on screen.
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "PlayScreen" && ModelsHolder.IsCharacterOnScreen("Zombies005"), 30f));
		ColorModel character = ModelsHolder.FirstModelPivot.GetComponentInChildren<ColorModel>();
		Assert.Equal("Zombies005", character.ColorModelId);
		// The applied texture must match the saved one pixel for pixel.
		Assert.Equal(saved.GetPixels32(), character.AppliedTexture.GetPixels32());
	}

	[Fact]
	public void J10_HelpPopupOpensAndCloses()
	{
		Use.Menu();
		Use.Run("tap " + Main + "helpButton", "wait 1");
		Assert.IsType<HelpPopup>(CanvasManager.PopupHolder.CurrentPopup);
		Assert.True(Use.Tap(Use.Popups + "HelpPopup(Clone)/closeButton"));
		Use.Run("wait 1");
		// Closing both clears the current popup and hides the popup instance.
		Assert.Null(CanvasManager.PopupHolder.CurrentPopup);
		Assert.False(Use.Shown(Use.Popups + "HelpPopup(Clone)"));
	}

	[Fact]
	public void J11_ParentsAreaOpensOnlyBehindTheBirthYearGate()
	{
		Use.Menu();
		// Refused answers, in order: nothing typed, age 12 and age 300. messages[i] is the prompt
		// text expected for each; the empty case expects no prompt and reads none.
		string[] refused = { "", "12", "300" };
		string[] messages = { null, "You need to be at least 13 to continue", "That is not a valid date of birth" };
		for (int i = 0; i < refused.Length; i++)
		{
			Use.Run("tap " + Main + "bottomRectTransform/forParentsButton", "wait 1");
			// Only the empty answer makes the confirm tap return false.
			Assert.Equal(i > 0, Age(refused[i]));
			Use.Run("wait 1");
			Assert.Equal(messages[i], i > 0 ? Use.Text(Use.Prompt() + "/text") : null);
			// Escape dismisses whatever is open; after every refusal the parents panel must stay
			// hidden.
			Use.Run("key Escape", "wait 1");
			Assert.False(Use.Shown(Main + "forParentsPanel"));
		}
		Use.Run("tap " + Main + "bottomRectTransform/forParentsButton", "wait 1");
		// 13 is the youngest accepted age, matching the refusal message for 12.
		Assert.True(Age("13"));
		Use.Run("wait 1");
		Assert.True(Use.Shown(Main + "forParentsPanel/privacyPolicyButton"));
		Assert.StartsWith("Print or colour", Use.Text(Main + "forParentsPanel/firstText"));
		// Use.Log collects the log lines written while the action runs; the privacy link is opened
		// through OpenURL.
		Assert.Contains("OpenURL: http://www.toymaker.example/privacy.aspx", Use.Log(() => Use.Run("tap " + Main + "forParentsPanel/privacyPolicyButton", "wait 1")));
	}

	[Fact]
	public void J12_StoreShelvesShowPriceOwnedAndComingSoonPageAndNeedAStore()
	{
		// The first boot gives the returning user a data directory. The config written next makes
		// five books available and points the CDN and splash URLs at the local content server. The
		// second boot then runs offline.
		Use.Returning();
		Boot.Start();
		File.WriteAllText(Path.Combine(DataDir, "AppConfig.json"), "{\"AppConfig\": {\"BookAvailability\":{\"zombies\":1,\"avengers\":1,\"skylanders\":1,\"dcsupergirls\":1,\"frozen\":1},\"CDNServerURL\":\"" + Scenes.ContentServer + "\",\"SplashScreenURL\":\"" + Scenes.ContentServer + "/SplashImage/SplashImage.png\"}}");
		Assert.True(Boot.Start(() => Application.internetReachability = NetworkReachability.NotReachable));
		// Dismisses the offline prompt shown at boot, then tries the store while still offline.
		Use.Run("wait 1", "tap " + Use.Prompt() + "/buttonsHolder/Button1", "wait 1", "tap " + Main + "storeButton", "wait 2");
		Assert.Equal("The store needs an internet connection. Please connect and try again.", Use.Text(Use.Prompt() + "/text"));
		// Accepting the store's offline prompt goes back to the main view.
		Use.Run("tap " + Use.Prompt() + "/buttonsHolder/Button1", "wait 2");
		Assert.Equal(Views.Main, CanvasManager.CurrentView.ViewId);

		Settings.UnlockBook(Director.Instance.ColorBooksDatabase.GetColorBookById("avengers"));
		// One owned book, then the network comes back.
		Use.Run("network wifi");
		OpenStore();
		// On the first visit after going online no cloned shelf is shown; the test leaves and
		// reopens the store before checking labels.
		Assert.False(Use.Shown(Store + "booksHolderContent/Shelf(Clone)"));
		Use.Run("tap Canvas/TopBarPanel/content/backButton", "wait 2");
		OpenStore();
		// On the first shelf, a locked book shows a price, the owned one a check label, and the
		// last book a coming-soon label.
		Assert.True(Use.Shown(Shelf + "zombies/priceLabel"));
		Assert.True(Use.Shown(Shelf + "avengers/checkLabel"));
		Assert.True(Use.Shown(Shelf + "dcsupergirls/comingSoonLabel"));

		// The fifth book sits on a second, cloned shelf; moving to it hides the first shelf, and
		// moving back shows the first again.
		Use.Run("tap " + Store + "nextShelfButton", "wait 1");
		Assert.False(Use.Shown(Store + "booksHolderContent/Shelf"));
		Assert.True(Use.Shown(Store + "booksHolderContent/Shelf(Clone)/frozen/priceLabel"));
		Use.Run("tap " + Store + "previousShelfButton", "wait 1");
		Assert.True(Use.Shown(Shelf + "zombies"));
		// Tapping a book opens the BoughtBook view and stores that book in BoughtBook.book.
		Use.Run("tap " + Store + "nextShelfButton", "wait 1", "tap " + Store + "booksHolderContent/Shelf(Clone)/frozen", "wait 2");
		Assert.Equal(Views.BoughtBook, CanvasManager.CurrentView.ViewId);
		Assert.Equal("frozen", BoughtBook.book.BookId);
	}

	[Fact]
	public void J13_BuyingALockedBookGoesThroughTheGateAndFailsUnpaid()
	{
		Use.Menu();
		OpenStore();
		Use.Run("tap " + Shelf + "zombies", "wait 2");
		Assert.Equal(Views.BoughtBook, CanvasManager.CurrentView.ViewId);
		// The expected label text ends with a space and must match exactly.
		Assert.Equal("Download Book ", Use.Text(Bought + "downloadBookButton/downloadBookButtonText"));
		Use.Run("tap " + Bought + "downloadBookButton", "wait 2");
		// Download asks for the age gate, and 40 passes it.
		Assert.True(Age("40"));
		Use.Run("wait 1");
		// No payment is ever given, so the result is the failure message and no book is unlocked.
		Assert.Equal("Error, you have not unlocked the Zombies book, please try again.", Use.Text(Bought + "purchaseResult/purchaseResultMsg"));
		Assert.Empty(Settings.UnlockedBooks);
		Use.Run("tap " + Bought + "purchaseResult/purchaseResultBttn", "wait 1");
		Assert.False(Use.Shown(Bought + "purchaseResult"));
	}

	[Fact]
	public void J13_APaidBookUnlocksWithItsFreeColouredCharacter()
	{
		Use.Menu();
		OpenStore();
		Use.Run("tap " + Shelf + "zombies", "wait 2");
		// The store's answer to a paid purchase of the book, which the billing stand-in never gives.
		Product product = Director.IAPController.GetProducts().WithID(BoughtBook.book.productID);
		// PurchaseEventArgs has a non-public constructor that takes the product, so reflection
		// builds one; ProcessPurchase is then called as the store would call it.
		Director.IAPController.ProcessPurchase((PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { product }, null));
		Use.Run("wait 1");
		Assert.Equal("Congratulations! You have unlocked the Zombies book.", Use.Text(Bought + "purchaseResult/purchaseResultMsg"));
		Use.Run("tap " + Bought + "purchaseResult/purchaseResultBttn", "wait 1");
		Assert.Equal(new[] { "zombies" }, Settings.UnlockedBooks);
		// Unlocking also stores the book's free colored character as a saved model.
		Assert.True(Director.SavedModelsManager.CheckIfColorModelExists("Zombies005"));
	}

	[Fact]
	public void J14_RestoreAsksTheStoreAndThePanelTellsTheResult()
	{
		Use.Menu();
		OpenStore();
		bool asked = false;
		// The subscription records that tapping restore reached the controller.
		Director.IAPController.OnRestorePurchasesInitiated += () => asked = true;
		Use.Run("tap " + Store + "restorePurchasesButton", "wait 1");
		Assert.True(asked);
		Assert.Equal("Your purchases have been restored.", Use.Text(Store + "restorePurchasesResultMsg/restorePurchasesResultMsgText"));
		// The result panel reports success even though nothing was restored and no book unlocked.
		Assert.Empty(Settings.UnlockedBooks);
		Use.Run("tap " + Store + "restorePurchasesResultMsg/restorePurchasesResultBttn", "wait 1");
		Assert.False(Use.Shown(Store + "restorePurchasesResultMsg"));
	}

	[Fact]
	public void J15_TheBundleSitsBehindTheNumberGateAndHearsItsPurchaseResult()
	{
		Use.Menu();
		OpenStore();
		Use.Run("tap " + Store + "Bundle", "wait 1");
		var gate = UnityEngine.Object.FindObjectOfType<CodePopup>();
		// Reads the popup's codeGenerated field to know the right answer.
		int code = Use.Field<int>(gate, "codeGenerated");
		// The code plus one, wrapped to three digits: 999 gives "000" and 41 gives "042". It
		// always differs from a code in 0 to 999.
		string wrong = ((code + 1) % 1000).ToString("000");
		foreach (char digit in wrong)
		{
			// Each digit goes through CodePopup.InsertNumber, as a keypad press would.
			Use.Run("call CodePopup.InsertNumber " + digit);
		}
		Use.Run("call CodePopup.CheckCode", "wait 1");
		Assert.Equal("WRONG CODE", Use.Field<Text>(gate, "wrongCodeText").text);
		// A wrong code keeps the same popup open.
		Assert.Same(gate, CanvasManager.PopupHolder.CurrentPopup);

		// A new code is generated, so codeGenerated is read again before entering it.
		Use.Run("call CodePopup.GenerateCode");
		foreach (char digit in Use.Field<int>(gate, "codeGenerated").ToString("000"))
		{
			Use.Run("call CodePopup.InsertNumber " + digit);
		}
		Use.Run("call CodePopup.CheckCode", "wait 1");
		// The right code leads on to the purchase, which fails because nothing was paid.
		Assert.Equal("Error, you have not unlocked the Three Books Bundle, please try again.", UnityEngine.Object.FindObjectOfType<UnlockBookPopup>().Message.text);
		Assert.Empty(Settings.UnlockedBooks);
	}

	[Fact]
	public void J16_ThePrintedBookLinkOpensBehindTheGate()
	{
		Use.Menu();
		OpenStore();
		// Tapping the printed-book button alone opens no link; the link opens only once the gate
		// accepts age 50.
		Assert.DoesNotContain("OpenURL", Use.Log(() => Use.Run("tap " + Store + "buyPhysicalBook", "wait 1")));
		Assert.Contains("OpenURL: http://shop.example/coloring-books", Use.Log(() => Assert.True(Age("50"))));
	}

	[Fact]
	public void J17_AnOwnedPageDownloadsShowsAndGoesToPrintAndEmail()
	{
		Use.Menu();
		Settings.UnlockBook(Director.Instance.ColorBooksDatabase.GetColorBookById("zombies"));
		OpenStore();
		Use.Run("tap " + Shelf + "zombies", "wait 2");
		// An owned book has no download button.
		Assert.False(Use.Shown(Bought + "downloadBookButton"));
		// The high-quality page file the download is expected to write under persistent data.
		string file = Path.Combine(Application.persistentDataPath, "Pages", "HQ", "zombies", "Zombies001.jpeg");
		Use.Run("tap " + Bought + "scrollRect/buttonsHolder/Page(Clone)", "wait 2");
		Assert.True(File.Exists(file));
		// Once the page has loaded, its image is tinted full white and the spinner is hidden.
		Assert.Equal(Color.white, Use.Field<Image>(CanvasManager.PopupHolder.CurrentPopup, "boughtPageImage").color);
		Assert.False(Use.Shown(Use.Popups + "BoughtPagePopup(Clone)/spinner"));
		// Printing shows up as a log line naming the downloaded file.
		Assert.Contains("Android: print " + file, Use.Log(() => Use.Run("tap " + Use.Popups + "BoughtPagePopup(Clone)/printButton", "wait 1")));

		Use.Run("tap " + Bought + "scrollRect/buttonsHolder/Page(Clone)", "wait 2", "tap " + Use.Popups + "BoughtPagePopup(Clone)/sendButton", "wait 1");
		// Sending by email passes the age gate first; the mail log line must attach the same file.
		Assert.Contains("attachment=\"" + file + "\"", Use.Log(() => Assert.True(Age("35"))));
	}

	[Fact]
	public void J12_TheStoreOpensOnceOnlineAfterAnOfflineVisitInTheMenuLeftForPlay()
	{
		Use.Returning();
		Boot.Start();
		Assert.True(Boot.Start(() => Application.internetReachability = NetworkReachability.NotReachable));
		// An offline boot, then a store attempt refused offline, leaving the main view.
		Use.Run("wait 1", "tap " + Use.Prompt() + "/buttonsHolder/Button1", "wait 1", "tap " + Main + "storeButton", "wait 2", "tap " + Use.Prompt() + "/buttonsHolder/Button1", "wait 2");
		Use.Run("tap " + Main + "playButton", "wait 2", "tap Canvas/PageSelect/Content/scanNewPageButton");
		// Polls for up to 30 until the play screen view is visible.
		Assert.True(Engine.RunUntil(() => CanvasManager.CurrentView is PlayScreen p && p.IsVisible, 30f));
		Use.Run("tap Canvas/TopBarPanel/content/backButton");
		// Instance is checked before CurrentView, so the poll doesn't read a view while no
		// CanvasManager is present.
		Assert.True(Engine.RunUntil(() => CanvasManager.Instance != null && CanvasManager.CurrentView is PageSelectScreen p && p.IsVisible, 10f));
		// Escape returns to the main view; after its prompt is dismissed the network comes back.
		Use.Run("key Escape", "wait 2", "tap " + Use.Prompt() + "/buttonsHolder/Button1", "wait 1", "network wifi");
		OpenStore();
		Assert.True(Use.Shown(Shelf + "zombies/priceLabel"));
		// The store opens with its shelves and no popup left from the offline visits.
		Assert.Null(CanvasManager.PopupHolder.CurrentPopup);
	}

	[Fact]
	public void J8_TheChosenBooksCopyrightShowsAgainWhenTheMainViewComesBack()
	{
		Use.Menu();
		Director.Instance.ColorBooksDatabase.GetColorBookById("avengers").BookCopyright = "Avengers copyright";
		Use.Run("tap " + Main + "bScroll/scrollRect/contentScroll/avengers", "wait 2", "tap " + Main + "playButton", "wait 2", "key Escape", "wait 2");
		Assert.Equal(Views.Main, CanvasManager.CurrentView.ViewId);
		Assert.Equal("Avengers copyright", Use.Text(Main + "bScroll/copyright"));
	}
}
