/*
 * Builds the store from the color books that are marked available, places them four to a shelf,
 * and slides between shelves. Awake fills the shelves and listens for view changes. Show wires the
 * buttons, then either shows the current shelf at once or first starts the in-app purchase
 * controller behind a loading popup. It falls back to the main view when offline or when
 * initialization fails. The purchasabaleBooks map, keyed by product id, is what RefreshStore walks
 * after restores and purchases so each listed book redraws its state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Purchasing;

public class StoreScreen : View
{
    public enum EventCases
    {
        OnPurchaseSuccess = 0,
        OnPurchaseFail = 1,
        OnRestorePurchasesSuccess = 2,
    }
    //-----------------------------------------------------
    public enum ItemState
    {
        locked = 0,
        unlocked = 1,
        comingsoon=2
    }
    [SerializeField]
    private Vuetton buyPhysicalBook;
    /// <summary>
    /// Keys run 0..n-1 in creation order. Key 0 is the shelf already in the scene and higher keys
    /// are spawned from the Shelf prefab, so the navigation code treats keys as plain indices.
    /// </summary>
    Dictionary<int, BookShelf> bookShelves = new Dictionary<int, BookShelf>();
    /// <summary>
    /// When two layouts report the same ProductID, only the first is kept, and the others are not
    /// redrawn by RefreshStore.
    /// </summary>
    Dictionary<string, StoreBook> purchasabaleBooks = new Dictionary<string, StoreBook>();
    [SerializeField]
    Transform booksHolderContent;

    public Vuetton nextShelfButton;
    public Vuetton previousShelfButton;
    public Vuetton restorePurchasesButton;
    public GameObject restorePurchasesResultMsg;
    public Button restorePurchasesResultBttn;
    public Text restorePurchasesResultMsgText;

    /// <summary>
    /// Key in bookShelves of the shelf on screen. FillAvailableBooks sets it to 0, and so does a
    /// switch to the main view.
    /// </summary>
    private int currentShelfDisplayed = 0;
    /// <summary>
    /// Set while a slide runs, so further next or previous presses are ignored until the incoming
    /// shelf arrives.
    /// </summary>
    private bool inTransition = false;
    private Tween activeTween;
    /// <summary>
    /// Kept in fields so that OnDestroy and the next Show can remove exactly these delegates from
    /// the controller's events.
    /// </summary>
    private Action onInitializeSuccess;
    private Action<InitializationFailureReason> onInitializeFail;
    //-----------------------------------------------


    [Header("Popups")]
    [SerializeField] private PopupView sendPopup;

    protected override void Awake()
    {
        base.Awake();
        CanvasManager.OnViewChanged += HandleOnViewChanged;
        FillAvailableBooks();

        // The external shop page opens only after the age gate passes, and forceReload is set on
        // the AR manager first. On error, the gate popup closes and its error text is shown in a
        // prompt.
        buyPhysicalBook.OnPointerClickAction = () =>
        {
            CanvasManager.PopupHolder.ShowAgeGate((p) => {
                p.Close();
                ARManager.Instance.forceReload = true;
                Application.OpenURL("http://shop.example/coloring-books");

            },
            (p, error) =>
            {
                p.Close();
                CanvasManager.PopupHolder.ShowPrompt(error, null);
            });
            
        };

    }
    void OnDisable()
    {
        CanvasManager.OnViewChanged -= HandleOnViewChanged;
    }
    void OnDestroy()
    {
        // Removing a null delegate from a C# event does nothing, so this also works when Show
        // never reached the loading branch.
        Director.IAPController.OnInitializeSuccess -= onInitializeSuccess;
        Director.IAPController.OnInitializeFail -= onInitializeFail;
    }
    void HandleOnViewChanged(View currentView)
    {
        // Leaving for the main view resets the store to its first shelf. Every shelf except key 0
        // is deactivated, and Show later reactivates shelf 0.
        if (currentView.ViewId == Views.Main)
        {
            currentShelfDisplayed = 0;
            for (int i = bookShelves.Count - 1; i >= 1; i--)
            {
                bookShelves[i].gameObject.SetActive(false);
            }
        }
    }
    public override void Show()
    {
        base.Show();       
        // Reassigning on each Show replaces the earlier actions instead of stacking them.
        nextShelfButton.OnPointerClickAction = () => { GoToNextShelf(); };
        previousShelfButton.OnPointerClickAction = () => { GoToPreviousShelf(); };
        restorePurchasesButton.OnPointerClickAction = () => { RestorePurchases(); };
		
		if(Director.IAPController.IsInitialized())
        {
            bookShelves[currentShelfDisplayed].gameObject.SetActive(true);
            // Only this branch refreshes item states. After a fresh initialization the shelf is
            // shown without a refresh.
            RefreshStore();                                   
        }
        else
        {
            // display a popup telling the user that there is no internet connection
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Closing the no-connection prompt sends the user back to the main view.
                var popup = CanvasManager.PopupHolder.ShowPrompt(Localization.GetText("InternetConnectionStore"), null);

                popup.OnClosed = (PopupView p) => {
                    CanvasManager.LoadView(Views.Main);
                };
            }
            else
            {
                Director.IAPController.InitializePurchasingSystem();

                // in development builds the shelves are displayed right away
                if (Debug.isDebugBuild)
                {
                    bookShelves[currentShelfDisplayed].gameObject.SetActive(true);
                }
                else
                {
                    LoadingPopup loadingPopup = CanvasManager.PopupHolder.ShowPopup<LoadingPopup>();
                    loadingPopup.LoadingText = Localization.GetText("Connecting to Store...");
                    loadingPopup.LoadingProgressBar.FillBarProgress = 0f;
                    // The bar fills from 0 to 100 over 2.8 seconds whatever the real progress is.
                    // Either result jumps it to the end with Complete before the popup closes.
                    var barFill = DOTween.To(() => loadingPopup.LoadingProgressBar.FillBarProgress,
                                                      x => loadingPopup.LoadingProgressBar.FillBarProgress = x, 100, 2.8f);
                    // The handlers of an earlier Show are replaced, so an init result runs only
                    // this Show's pair.
                    Director.IAPController.OnInitializeSuccess -= onInitializeSuccess;
                    Director.IAPController.OnInitializeFail -= onInitializeFail;
                    Director.IAPController.OnInitializeSuccess += onInitializeSuccess = () => {
                        if (barFill != null && barFill.IsPlaying())
                        {
                            barFill.Complete();
                        }
                        loadingPopup.Close();
                        bookShelves[currentShelfDisplayed].gameObject.SetActive(true);
                    };

                    Director.IAPController.OnInitializeFail += onInitializeFail = (failureReason) => {
                        if (barFill != null && barFill.IsPlaying())
                        {
                            barFill.Complete();
                        }
                        loadingPopup.Close();
                        // The failure reason's enum name is used as a localization key, and its
                        // text fills the placeholder of the UnableToConnectToStore message.
                        string error = Localization.GetText(failureReason.ToString());
                        var popup = CanvasManager.PopupHolder.ShowPrompt(string.Format(Localization.GetText("UnableToConnectToStore"), error), null);

                        popup.OnClosed = (PopupView p) =>
                        {
                            CanvasManager.LoadView(Views.Main);
                        };
                    };
                }
            }
        }
    }
    public override void Hide()
    {
        base.Hide();
    }
    /// <summary>
    /// Drops the element to local y -2000 and activates it. After the delay it tweens back to its
    /// previous local y with the given ease.
    /// </summary>
    void AppearElement(Transform trans, float duration, float delay, Ease ease)
    {
        float originalY = trans.localPosition.y;
        trans.localPosition = new Vector3(trans.localPosition.x, -2000, trans.localPosition.z);
        trans.gameObject.SetActive(true);
        trans.DOLocalMoveY(originalY, duration).SetEase(ease).SetDelay(delay);
    }

    void FillAvailableBooks()
    {

        bookShelves = new Dictionary<int, BookShelf>();
        BookShelf[] loadedShelves = booksHolderContent.GetComponentsInChildren<BookShelf>();
        // GetComponentsInChildren skips inactive objects by default, so the scene shelf must be
        // active when Awake runs. It is hidden right after and shown by Show.
        BookShelf firstShelf = loadedShelves[0];
        firstShelf.gameObject.SetActive(false);

        firstShelf.SetGridLayout();
        bookShelves.Add(0, firstShelf);


        List<ColorBookDefinition> colorBookDefinitions = new List<ColorBookDefinition>();

        // Get only the books that are available and add them to the color book definitions list.
        foreach(ColorBookDefinition colorBookDefinition in Director.Instance.ColorBooksDatabase.ColorBooks)
        {
            // Books the app config reports as unavailable are left out of the store entirely.
            bool isBookAvailable = Director.AppConfig.GetBookAvailability(colorBookDefinition.BookId);

            if (isBookAvailable)
            {
                colorBookDefinitions.Add(colorBookDefinition);
            }
        }

        int bookCount = colorBookDefinitions.Count;

        //we setting the six book to the 4th position without changing the desing
        if (bookCount > 3)
        {

            // When a book with this id is present and there are at least four books, the third and
            // fourth list entries trade places, whichever books those are.
            var avengersBook = colorBookDefinitions.Find(x => x.BookId == "avengers");
            if (avengersBook)
            {
                var thirdBook = colorBookDefinitions[2];
                var fourthBook = colorBookDefinitions[3];
                colorBookDefinitions[2] = fourthBook;
                colorBookDefinitions[3] = thirdBook; 
            }
           
        }

        // Adds prefab shelves until four slots per shelf cover the book count. With 9 books, 4 and
        // 8 are too few, so it stops at 3 shelves (12). With zero books only the scene shelf
        // remains.
        while (bookCount > bookShelves.Count * 4)
        {
            
            GameObject bookShelf = Instantiate(Resources.Load("Prefabs/Store/Shelf")) as GameObject;
            bookShelf.transform.SetParent(booksHolderContent, false);
            bookShelf.transform.localScale = Vector3.one;
            bookShelf.GetComponent<BookShelf>().SetGridLayout();
            bookShelves.Add(bookShelves.Count, bookShelf.GetComponent<BookShelf>());
          
        }

        //Set appropriate navigation buttons
        if (bookShelves.Count > 1)
        {
            // With a single shelf the navigation buttons are left in their scene state.
            nextShelfButton.gameObject.SetActive(true);
            previousShelfButton.gameObject.SetActive(true);
        }

        int colorBookPerShelf = 4;

        //---
        int colorBookIndex = 0;
        //---
        int shelfCount = 0;
        // The shared colorBookIndex carries on from shelf to shelf, and the inner loop breaks
        // after every fourth book so the next shelf takes over. With 9 books, shelf 0 gets indices
        // 0-3, shelf 1 gets 4-7 in slots 0-3, and shelf 2 gets index 8 in slot 0.
        foreach (KeyValuePair<int,BookShelf> shelf in bookShelves)
        {
            List<StoreBook> bookLayouts = shelf.Value.books;
            while (colorBookIndex < bookCount)
            {
                ColorBookDefinition colorBook = colorBookDefinitions[colorBookIndex];

                // The slot is the global index minus four for each shelf already filled, so book 6
                // on shelf 1 lands in slot 2.
                StoreBook bookLayout = bookLayouts[colorBookIndex - colorBookPerShelf * shelfCount];
                bookLayout.Init(colorBook);               

                if (!purchasabaleBooks.ContainsKey(bookLayout.ProductID))
                {
                    purchasabaleBooks.Add(bookLayout.ProductID, bookLayout);
                }

                bookLayout.gameObject.SetActive(true);
                ++colorBookIndex;

                // expand bookshelf objects when we reach max colorbooks per shelf
                if (colorBookIndex % colorBookPerShelf == 0)
                {                   
                    ++shelfCount;
                    break;
                }
            }
        }
        currentShelfDisplayed = 0;
    }

    /// <summary>
    /// Slides the current shelf out to the left and the next one in from the right, wrapping from
    /// the last shelf back to the first.
    /// </summary>
    public void GoToNextShelf()
    {
        if (!inTransition)
        {
            inTransition = true;
            DOTween.Init();

            // Shelf that's going to leave the screen
            Transform prev = bookShelves[currentShelfDisplayed].transform;
            Vector3 previousLocalPosition = prev.localPosition;
            // Once off screen, the old shelf is hidden and put back at its starting position so a
            // later slide starts from a known spot.
            prev.DOLocalMoveX(-1000, 0.5f, true).OnComplete(() =>
            {
                prev.gameObject.SetActive(false);
                prev.localPosition = previousLocalPosition;
            });

            currentShelfDisplayed += 1;
            if (currentShelfDisplayed > bookShelves.Count - 1)
            {
                currentShelfDisplayed = 0;
            }

            //Shelf that's getting into the screen
            Transform next = bookShelves[currentShelfDisplayed].transform;
            Vector3 nextLocalPosition = bookShelves[currentShelfDisplayed].gameObject.transform.localPosition;

            // The incoming shelf starts at x 1000, on the outgoing shelf's y and z, and always
            // stops at x -5 instead of its own stored position.
            next.localPosition = new Vector3(1000, previousLocalPosition.y, previousLocalPosition.z);

            next.gameObject.SetActive(true);
            // inTransition clears only when the incoming tween finishes.
            next.transform.DOLocalMoveX(-5, 0.5f, true).OnComplete(() => { inTransition = false; });

        }
    }

    /// <summary>
    /// Mirror of GoToNextShelf: the current shelf leaves to the right and the previous one enters
    /// from the left, wrapping from shelf 0 to the last.
    /// </summary>
    public void GoToPreviousShelf()
    {
        if (!inTransition)
        {
            inTransition = true;
            DOTween.Init();

            // Shelf that's going to leave the screen
            Transform prev = bookShelves[currentShelfDisplayed].transform;
            Vector3 previousLocalPosition = prev.localPosition;
            prev.DOLocalMoveX(1000, 0.5f, true).OnComplete(() =>
            {
                prev.gameObject.SetActive(false);
                prev.localPosition = previousLocalPosition;
            });

            currentShelfDisplayed -= 1;
            if (currentShelfDisplayed < 0)
            {
                currentShelfDisplayed = bookShelves.Count - 1;
            }

            //Shelf that's getting into the screen
            Transform next = bookShelves[currentShelfDisplayed].transform;
            Vector3 nextLocalPosition = bookShelves[currentShelfDisplayed].gameObject.transform.localPosition;

            next.localPosition = new Vector3(-1000, previousLocalPosition.y, previousLocalPosition.z);

            next.gameObject.SetActive(true);
            next.transform.DOLocalMoveX(-5, 0.5f, true).OnComplete(() => { inTransition = false; });

        }
    }
    
    public void RestorePurchases()
    {
        // The result handlers are subscribed before the restore starts, so the controller can
        // report through OnRestoreTransactionSuccess or OnRestoreTransactionFail.
        Director.IAPController.OnRestoreTransactionSuccess += OnRestoreTransactionSuccess;
        Director.IAPController.OnRestoreTransactionFail += OnRestoreTransactionFail;
        Director.IAPController.RestorePurchases();
    }

    private void OnRestoreTransactionSuccess()
    {
        ShowRestoreResult(Localization.GetText("Your purchases have been restored."));
    }

    private void OnRestoreTransactionFail()
    {
        ShowRestoreResult(Localization.GetText("Unable to restore your purchases, please try again."));
    }

    /// <summary>
    /// Books that came back are already unlocked by their store entries; the panel stays until its
    /// button is pressed.
    /// </summary>
    private void ShowRestoreResult(string message)
    {
        restorePurchasesResultMsgText.text = message;
        // Clearing the listeners first stops repeated results from stacking close actions on the
        // button.
        restorePurchasesResultBttn.onClick.RemoveAllListeners();
        restorePurchasesResultBttn.onClick.AddListener(() => restorePurchasesResultMsg.SetActive(false));
        restorePurchasesResultMsg.SetActive(true);
        RefreshStore();
    }

    private void RefreshStore()
    {
        foreach(KeyValuePair<string, StoreBook> purchasabaleBook in purchasabaleBooks)
        {
            purchasabaleBook.Value.RefresItem();
        }
    }

    private void OnPurchaseSuccess(string productID)
    {
        // The dictionary indexer throws if productID has no entry. The book definition is then
        // looked up by the store book's GameObject name, not by its product id.
        StoreBook purchasedStoreBook = purchasabaleBooks[productID];
        ColorBookDefinition cBookDef = Director.Instance.ColorBooksDatabase.GetColorBookById(purchasedStoreBook.name);
        var unlockBookPopup = CanvasManager.PopupHolder.ShowPopup<UnlockBookPopup>();
        //show the thank you message
        unlockBookPopup.Message.text = string.Format(Localization.GetText("Congratulations, you have unlocked the {0} Book"), cBookDef.BookName);
        
        // The book is unlocked in user settings only when the thank-you popup closes, and a
        // refresh follows so the shelf items redraw.
        unlockBookPopup.OnClosed = (PopupView popup) => 
        {
            Director.UserSettingsManager.UnlockBook(cBookDef);
            
            RefreshStore();            
        };
    }
    private void OnPurchaseFail(PurchaseFailureReason error)
    {        
        // A failed purchase only redraws the items.
        RefreshStore();
    }
}
