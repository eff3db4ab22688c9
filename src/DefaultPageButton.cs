/*
 * Shows one colour page's preview sprite as a button. Init sets the sprite, keeps the page and
 * marks it available only when its state is unlocked. Available pages draw in full white and the
 * rest at half alpha. Clicking an available page opens a BoughtPagePopup, which loads the page
 * image from remote only on a local-network connection.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultPageButton : MonoBehaviour
{
    [SerializeField]
    private Image preview;

    private bool isAvailable;
    public bool IsAvailable
    {
        get
        {
            return this.isAvailable;
        }
        set
        {
            this.isAvailable = value;
            if (this.isAvailable)
            {
                if (this.preview != null)
                {
                    this.preview.color = Color.white;
                }
            }
            else if (this.preview != null)
            {
                // Locked pages keep their colours but at 50% alpha.
                this.preview.color = new Color(1f, 1f, 1f, 0.5f);
            }
        }
    }


    private ColorPageDefinition page;

    public void Init(ColorPageDefinition pageDefinition, StoreScreen.ItemState available)
    {
        this.preview.sprite = pageDefinition.Preview;
        this.IsAvailable = available == StoreScreen.ItemState.unlocked ? true : false;
        this.page = pageDefinition;
    }

    public void OnClick()
    {
        if (this.isAvailable)
        {
            var popup = CanvasManager.PopupHolder.ShowPopup<BoughtPagePopup>(null);

            // Only ReachableViaLocalAreaNetwork counts, so a cellular connection gets the Wi-Fi
            // prompt even though the popup is already open.
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                // The file requested is the page asset's name plus ".jpeg".
                popup.LoadImageFromRemote(this.page.name + ".jpeg", this.page.Preview, null);
            }
            else
            {
                CanvasManager.PopupHolder.ShowPrompt("A Wi-Fi Internet connection is required to download content.\nConnect via Wi-Fi to continue.", null);
            }
        }
    }

    public void Enable()
    {
        this.IsAvailable = true;
    }

    public void Disable()
    {
        this.IsAvailable = false;
    }
}
