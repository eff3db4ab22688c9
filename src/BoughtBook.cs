/*
 * Runs the store screen for one book, which is read from the static book and state fields. It
 * shows the cover, the logo and one cloned button per page, plus a download button that shows the
 * price while the book is locked. Show calls Init and subscribes to the purchase events, but only
 * once the IAP controller is initialized; Hide unsubscribes them. A buy passes through a timed
 * loading popup and then an age gate before the purchase request goes out. The success or failure
 * event then opens a result popup with a pulsing button, and on success the book is unlocked only
 * when that button is pressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Purchasing;

public class BoughtBook : View
{
	[SerializeField]
	Vuetton downloadBookButton;
	[SerializeField]
	Text downloadBookButtonText;

	[SerializeField]
	private Image cover;
	[SerializeField]
	private Image logo;
	[SerializeField]
	private Transform buttonsHolder;
	[SerializeField]
	private ScrollRect scrollRect;

	/// <summary>
	/// Both statics must be set before Show, because Init reads them to fill the view and choose
	/// the button mode.
	/// </summary>
	public static ColorBookDefinition book;
	public static StoreScreen.ItemState state;

	private List<DefaultPageButton> pages = new List<DefaultPageButton>();
	private List<ColorPageDefinition> bookPages;

	private string downloadBookButtonString;

	public GameObject purchaseResult;
	public Button purchaseResultBttn;
	public Text purchaseResultMsg;

	/// <summary>
	/// Set when the age gate passes so that its OnClosed handler leaves the click blocker on while
	/// the purchase runs; it is cleared after every close.
	/// </summary>
	private bool continuePurchase;

	private Tween activeTween;
	public void Init()
	{
		downloadBookButtonString = Localization.GetText("Download Book");

		// Only the unlocked and locked states change the download button; any other state leaves
		// it as the previous Init left it.
		if (state == StoreScreen.ItemState.unlocked)
		{
			downloadBookButtonText.text = downloadBookButtonString;
			downloadBookButton.OnPointerClickAction = null;
			downloadBookButton.gameObject.SetActive(false);
			EnablePages();
		}
		else if (state == StoreScreen.ItemState.locked)
		{
			downloadBookButton.gameObject.SetActive(true);
			downloadBookButton.OnPointerClickAction = () => 
			{
				ARManager.Instance.forceReload = true;
				CanvasManager.EnableClickBlocker();
				StartCoroutine(ProcessBuyBook());
			};
			// The label becomes the localized text plus the store price, joined by a space.
			downloadBookButtonText.text = downloadBookButtonString+" "+Director.IAPController.GetProductPrice(book.productID);

		}

		cover.sprite = book.BookCover;
		logo.sprite = book.BookLogo;
		bookPages = book.ColorPages;

		// Starts at 1 so that child 0 survives as the template to clone; on a later Init the first
		// clone from the previous call takes that role.
		for (int i = 1; i < buttonsHolder.childCount; i++)
		{
			Destroy(buttonsHolder.GetChild(i).gameObject);
		}
		pages.Clear();

		for (int i = 0; i < bookPages.Count; i++)
		{
			ColorPageDefinition page = bookPages[i];

			DefaultPageButton pageButton = Instantiate(buttonsHolder.GetComponentInChildren<DefaultPageButton>());
			pageButton.transform.SetParent(buttonsHolder, false);

			// The first page is always set up unlocked, whatever the book state; every other page
			// follows the book state.
			if (i == 0)
			{
				pageButton.Init(page, StoreScreen.ItemState.unlocked);
			}
			else
			{
				pageButton.Init(page, state);
			}
			pages.Add(pageButton);
		}
		// The template is removed only after all clones are made from it.
		Destroy(buttonsHolder.GetChild(0).gameObject);

		// A value of 1 scrolls the list to the top.
		scrollRect.verticalNormalizedPosition = 1;
	}


	private void OnPurchaseSuccess(string productID)
	{
		// The event fires for any product, so only this book's product ID opens the popup.
		if(productID == book.productID)
		{
			downloadBookButton.gameObject.SetActive(false);

			purchaseResultBttn.onClick.RemoveAllListeners();
			// The book is unlocked and its pages enabled only when the user dismisses the result
			// popup, not when the event arrives.
			purchaseResultBttn.onClick.AddListener(delegate
				{

					Director.UserSettingsManager.UnlockBook(book);

					EnablePages();
					CanvasManager.DisableClickBlocker();
					if (activeTween != null)
					{
						activeTween.Kill();
					}
					purchaseResult.SetActive(false);
				});
			
				purchaseResultMsg.text = string.Format(Localization.GetText("CongratulationUnlockedBook"),book.BookName);	
			
			purchaseResult.SetActive(true);

			DOTween.Init();
			purchaseResultBttn.transform.localScale = Vector3.one;
			// Pulses the button between scale 1 and 1.2 every 0.4 s, looping until a click kills
			// the tween.
			activeTween = purchaseResultBttn.transform.DOScale(purchaseResultBttn.transform.localScale * 1.2f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
		}
	}

	private void OnPurchaseFail(PurchaseFailureReason error)
	{
        // No product check is done here, so any purchase failure shows the error for the current
        // book.
        purchaseResultBttn.onClick.RemoveAllListeners();
        purchaseResultBttn.onClick.AddListener(delegate
        {
            CanvasManager.DisableClickBlocker();
            if (activeTween != null)
            {
                activeTween.Kill();
            }
            purchaseResult.SetActive(false);
        });
		
			purchaseResultMsg.text = string.Format(Localization.GetText("Error, you have not unlocked {0} book, please try again."),book.BookName);		
		
		purchaseResult.SetActive(true);

		DOTween.Init();
		purchaseResultBttn.transform.localScale = Vector3.one;
		activeTween = purchaseResultBttn.transform.DOScale(purchaseResultBttn.transform.localScale * 1.2f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    public override void Show()
    {
        base.Show();

        // While IAP is not initialized, the view shows without Init and without event handlers.
        if (Director.IAPController.IsInitialized())
        {
            Init();

            Director.IAPController.OnPurchaseSuccess += OnPurchaseSuccess;
            Director.IAPController.OnPurchaseFail += OnPurchaseFail;
        }

        // Starts transparent so that ShowAnimation fades it in from 0 to 1 over 0.5 s.
        canvasGroup.alpha = 0;
    }

    public override void Hide()
    {
        Director.IAPController.OnPurchaseSuccess -= OnPurchaseSuccess;
        Director.IAPController.OnPurchaseFail -= OnPurchaseFail;

        base.Hide();
    }

    protected override IEnumerator ShowAnimation()
    {
        yield return canvasGroup.DOFade(1, 0.5f).WaitForCompletion();

        OnShowFinished();
    }

    protected override IEnumerator HideAnimation()
    {
        yield return canvasGroup.DOFade(0, 0.5f).WaitForCompletion();

        OnHideFinished();
    }

    public void EnablePages()
	{
		foreach (DefaultPageButton page in pages)
		{
			page.Enable();
		}
	}

	/// <summary>
	/// Locks every page button again and shows the buy button, which here goes straight to the age
	/// gate without the loading popup.
	/// </summary>
	public void DisablePages()
	{
		foreach (DefaultPageButton page in pages)
		{
			page.Disable();
		}
		downloadBookButton.gameObject.SetActive(true);
		downloadBookButton.OnPointerClickAction = () => 
		{
			BuyBook();
		};
		downloadBookButtonText.text = downloadBookButtonString+" "+Director.IAPController.GetProductPrice(book.productID);

	}


	private IEnumerator ProcessBuyBook()
	{
		LoadingPopup loadingPopup = CanvasManager.PopupHolder.ShowPopup<LoadingPopup>();
		loadingPopup.LoadingText = Localization.GetText("Processing...");
		loadingPopup.LoadingProgressBar.FillBarProgress = 0.0f;
		// Fills the progress bar from 0 to 100 over 1.28 s; the 1.36 s wait lets the fill finish
		// before the age gate opens.
		Tween barFill = DOTween.To(() => loadingPopup.LoadingProgressBar.FillBarProgress, x => loadingPopup.LoadingProgressBar.FillBarProgress = x, 100, 1.28f);
		yield return new WaitForSeconds(1.36f);
		BuyBook();
	}

	private void BuyBook()
	{
		// On success, the flag is set before Close, so if Close triggers OnClosed the click
		// blocker stays on until the result popup is dismissed; a plain close with no success
		// releases it at once.
		AgeGatePopup insertCodePopup = CanvasManager.PopupHolder.ShowPopup<AgeGatePopup>();
		insertCodePopup.OnSuccess = (popup) =>
		{
			continuePurchase = true;
			Director.IAPController.OnPurchaseClicked(book.productID);
			insertCodePopup.Close();
		};
		insertCodePopup.OnClosed = (popup) =>
		{
			if(continuePurchase == false)
				CanvasManager.DisableClickBlocker();
			continuePurchase = false;
			
		};
	}
}
