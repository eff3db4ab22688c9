using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store entry for one colour book; it sets its locked or unlocked state once IAP has initialised.
/// </summary>
public class StoreBook : StoreItem
{
    [SerializeField] Image cover;
    ColorBookDefinition book;
    System.Action onInitializeSuccess;

    public ColorBookDefinition BookDefinition
    {
        get { return book; }
    }

    public void Init(ColorBookDefinition bookDef)
    {
        book = bookDef;
        name = book.BookId;
        productID = book.productID;
        cover.sprite = book.BookCover;

        Director.IAPController.OnPurchaseSuccess += AutoRestorePurchase;

        // The locked or unlocked state is decided here in Init, from the unlocked list at that
        // moment. A book destroyed before the store answers may never have woken, so it gets no
        // OnDisable or OnDestroy; its handler detaches itself instead.
        if (!Director.UserSettingsManager.UnlockedBooks.Contains(book.BookId))
            Director.IAPController.OnInitializeSuccess += onInitializeSuccess = () =>
            {
                if (this == null)
                    Director.IAPController.OnInitializeSuccess -= onInitializeSuccess;
                else
                    SetState(StoreScreen.ItemState.locked);
            };

        else
            Director.IAPController.OnInitializeSuccess += onInitializeSuccess = () =>
            {
                if (this == null)
                    Director.IAPController.OnInitializeSuccess -= onInitializeSuccess;
                else
                    SetState(StoreScreen.ItemState.unlocked);
            };
    }

    void OnDisable()
    {
        Director.IAPController.OnPurchaseSuccess -= AutoRestorePurchase;

        // These lambdas are new delegate instances, so removing them does not detach the handlers
        // added in Init; those stay while the book is disabled.
        if (!Director.UserSettingsManager.UnlockedBooks.Contains(book.BookId))
            Director.IAPController.OnInitializeSuccess -= () =>
            {
                SetState(StoreScreen.ItemState.locked);
            };

        else
            Director.IAPController.OnInitializeSuccess -= () =>
            {
                SetState(StoreScreen.ItemState.unlocked);
            };
    }

    /// <summary>
    /// Unlocks this book when a purchase succeeds for its productID; other products are ignored.
    /// </summary>
    public void AutoRestorePurchase(string id)
    {
        if (id == productID)
        {
            State = StoreScreen.ItemState.unlocked;
            Director.UserSettingsManager.UnlockBook(book);
            RefresItem();
        }
    }

    public void OnClick()
    {
        if (comingSoonLabel.activeInHierarchy) return;

        // Only locked or unlocked books open the BoughtBook view; the purchase handler is removed
        // first so a later purchase does not reach this entry.
        if (currentState == StoreScreen.ItemState.locked || currentState == StoreScreen.ItemState.unlocked)
        {
            Director.IAPController.OnPurchaseSuccess -= AutoRestorePurchase;

            BoughtBook.book = book;
            BoughtBook.state = currentState;
            Director.SoundManager.PlayIPMusic(book.IPMusic);
            CanvasManager.LoadView<BoughtBook>(null);
        }
    }

    public override void RefresItem()
    {
        if (book.isAvailable)
            Enable(Director.UserSettingsManager.UnlockedBooks.Contains(book.BookId));
        else
            Disable();
    }
}
