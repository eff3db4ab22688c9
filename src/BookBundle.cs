/*
 * Shows a store entry that unlocks a fixed list of colour books through one in-app purchase.
 * RefresItem works out its state from those books: if every book is available the item is enabled,
 * and it counts as unlocked when every book ID is already in the user's unlocked set. If any book
 * is unavailable, the item is disabled. While enabled it listens to the IAP controller. Clicking a
 * locked bundle opens a code popup whose success starts the purchase, and a successful purchase
 * unlocks each book and shows a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.Purchasing;

public class BookBundle : StoreItem
{
    [SerializeField]
    string bundleName;

    [SerializeField]
    List<ColorBookDefinition> booksToUnlock;

    bool isAvailable;

    public bool IsAvailable
    {
        get { return this.isAvailable; }
        set 
        { 
            isAvailable = value;
            // RefresItem recomputes availability from the books, so the stored value is replaced
            // straight away.
            RefresItem();
        }
    }

    bool isUnlocked = false;

    public bool IsUnlocked
    {
        get { return isUnlocked; }
        set 
        { 
            RefresItem();

        }
    }

    void OnEnable()
    {
        // These subscriptions are paired with OnDisable. Refreshing on every enable lets the item
        // reflect unlocks made while it was hidden.
        Director.IAPController.OnPurchaseSuccess += OnPurchaseSuccess;
        Director.IAPController.OnPurchaseFail += OnPurchaseFail;
        RefresItem();
    }

    void OnDisable()
    {
        Director.IAPController.OnPurchaseSuccess -= OnPurchaseSuccess;
        Director.IAPController.OnPurchaseFail -= OnPurchaseFail;
    }

    /// <summary>
    /// Only this bundle's product counts; a failure has no product, and while the store view shows
    /// the bundle's is the only purchase that can be under way.
    /// </summary>
    void OnPurchaseSuccess(string id)
    {
        if (id == productID)
        {
            HandleEvent(StoreScreen.EventCases.OnPurchaseSuccess);
        }
    }

    void OnPurchaseFail(PurchaseFailureReason reason)
    {
        HandleEvent(StoreScreen.EventCases.OnPurchaseFail);
    }

    public void OnClick()
    {

        // Clicks on unlocked or disabled items do nothing.
        if(currentState == StoreScreen.ItemState.locked)
        {
            CodePopup ip = CanvasManager.PopupHolder.ShowPopup<CodePopup>();

            ip.OnSuccess = () =>
            {
                Director.IAPController.OnPurchaseClicked(productID);
                ip.Close();
            };

            ip.WrongCodeMessage = "WRONG CODE";

        }
    }

    /// <summary>
    /// An empty list counts as all unlocked, and AllBundleBooksAvailable likewise counts it as all
    /// available.
    /// </summary>
    bool AllBundleBooksUnlocked()
    {
        for (int i = 0; i < booksToUnlock.Count; i++)
        {          
            if (!Director.UserSettingsManager.UnlockedBooks.Contains(booksToUnlock[i].BookId))
            {
                return false;
            }
           
        }

        return true;
    }

    bool AllBundleBooksAvailable()
    {
        for (int i = 0; i < booksToUnlock.Count; i++)
        {
            if (booksToUnlock[i].isAvailable == false)
            {
                return false;
            }
        }

        return true;
    }

    public void HandleEvent(StoreScreen.EventCases e)
    {
        switch (e)
        {
            case StoreScreen.EventCases.OnPurchaseSuccess:

                for (int i = 0; i < booksToUnlock.Count; i++)
                {
                    var book = booksToUnlock[i];
                    Director.UserSettingsManager.UnlockBook(book);
                }
                // The setter triggers RefresItem, which re-reads the unlocked books just recorded.
                IsUnlocked = true;
                var successPopup = CanvasManager.PopupHolder.ShowPopup<UnlockBookPopup>();
                successPopup.Message.text = string.Format("Congratulations, you have unlocked the {0} Bundle", bundleName);

                break;
            case StoreScreen.EventCases.OnPurchaseFail:
                var failPopup = CanvasManager.PopupHolder.ShowPopup<UnlockBookPopup>();
                failPopup.Message.text = string.Format("Error, you have not unlocked the {0} Bundle, please try again.", bundleName);
                break;
            // Restoring purchases needs no handling here.
            case StoreScreen.EventCases.OnRestorePurchasesSuccess:
                break;
        }
    }

    public override void RefresItem()
    {
        isAvailable = AllBundleBooksAvailable();
        
        if (isAvailable == true)
        {
            this.isUnlocked = AllBundleBooksUnlocked();

            Enable(isUnlocked);
        }
        else
        {
            Disable();
        }
    }
}
