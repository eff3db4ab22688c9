/*
 * Base popup with a show and close cycle driven by coroutines. Show blocks input on the
 * CanvasGroup, activates the object and runs ShowAnimation, whose end calls OnShowFinished to mark
 * it visible, restore input and fire OnShown. Close likewise blocks input and runs CloseAnimation,
 * then OnCloseFinished fires OnClosed and asks PopupHolder to destroy its current popup.
 */
using System.Collections;

using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class PopupView : MonoBehaviour
{
	[SerializeField]
	protected CanvasGroup canvasGroup;

	public bool IsVisible
    {
        get; set;
    }
	public System.Action<PopupView> OnShown
    {
        get; set;
    }
	public System.Action<PopupView> OnClosed
    {
        get; set;
    }

    public virtual void Show()
    {
        // Keeps any OnShown set earlier; the overload below replaces it first.
        Show<PopupView>();
    }

    public virtual void Show(System.Action<PopupView> onShown)
    {
        OnShown = onShown;
        Show<PopupView>();
    }
	public virtual T Show<T>() where T : PopupView
	{
		this.canvasGroup.interactable = false;
		this.gameObject.SetActive(true);
        StartCoroutine(ShowAnimation());

        return this as T;
	}

    protected virtual IEnumerator ShowAnimation()
    {
        // The base animation only waits one frame.
        yield return null;
        OnShowFinished();
    }

    protected virtual void OnShowFinished()
    {
        IsVisible = true;
        canvasGroup.interactable = true;

        if (OnShown != null)
        {
            OnShown(this);
        }
    }

    public virtual void Close()
    {
        Close<View>();
    }

    public virtual void Close(System.Action<PopupView> onClosed)
    {
        OnClosed = onClosed;
        Close();
    }

    public virtual T Close<T>() where T : View
	{
		this.canvasGroup.interactable = false;
        StartCoroutine(CloseAnimation());

        return this as T;
    }

    protected virtual IEnumerator CloseAnimation()
    {
        yield return null;
        OnCloseFinished();
    }

    protected virtual void OnCloseFinished()
    {
        IsVisible = false;

        if (OnClosed != null)
        {
            OnClosed(this);
        }

        // This destroys whichever popup PopupHolder holds as current, so it assumes that popup is
        // this one.
        CanvasManager.PopupHolder.ClosePopup();
    }

    /// <summary>
    /// Checks if we are able to respond to the device back button.
    /// </summary>
    public virtual void OnDeviceBackButton()
    {
        // Can we react to the back button? 
        if (this.canvasGroup.interactable)
            Close();
    }
}
