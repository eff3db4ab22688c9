/*
 * Base for screens switched by CanvasManager, each with a Views id and a content object that is
 * shown and hidden. Awake finds or builds that content and gets a CanvasGroup, whose interactable
 * flag blocks input while a show or hide is underway. Show and Hide start coroutines that wait one
 * frame and then finish, setting IsVisible and running the stored callbacks. Subclasses can
 * override the animation coroutines to run longer transitions.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public abstract class View : MonoBehaviour
{
    [SerializeField]
    protected Views viewId;    
    public Views ViewId
    {
        get
        {
            return viewId;
        }
    }

    [SerializeField]
    protected string viewName;    
    public bool IsVisible { get; protected set; }

    public string ViewName
    {
        get
        {
            // Falls back to the enum name, so a Store view with an empty viewName reports "Store".
            return string.IsNullOrEmpty(viewName) ? viewId.ToString() : viewName;
        }
    }
    [SerializeField]
    protected GameObject content;
    [SerializeField]
    protected CanvasGroup canvasGroup;

    protected virtual void Start() { }

    protected virtual void Awake()
    {
        // The animations will be performed on the content GameObject
        if (content == null)
        {
            var maybeContent = transform.Find("Content");
            if (maybeContent != null)
            {
                content = maybeContent.gameObject;
            }
        }
        if (content == null)
        {
            // Builds a Content object when none exists and moves every other child under it,
            // keeping their world positions.
            content = new GameObject("Content");
            content.transform.SetParent(transform, false);
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (child.name == "Content")
                {
                    continue;
                }
                child.SetParent(content.transform, true);
                // The next child has moved into this index.
                i--;
            }
        }

        this.canvasGroup = canvasGroup ?? this.GetOrAddComponent<CanvasGroup>();
    }

    private System.Action<View> OnShown;

    public virtual void Show()
    {
        content.SetActive(true);
        this.canvasGroup.interactable = false;
        this.Show<View>();
    }
    public virtual void Show(System.Action<View> onShown)
    {
    	// The callback stays stored and also runs on later plain Show calls.
    	this.OnShown = onShown;
        this.Show();
    }
    public virtual T Show<T>() where T : View
    {
        StartCoroutine(ShowAnimation());
        return this as T;
    }
    protected virtual IEnumerator ShowAnimation()
    {                
        yield return null;
        OnShowFinished();
    }
    protected virtual void OnShowFinished()
    {
        this.IsVisible = true;        
        Debug.LogFormat("<color=green>{0} Show</color>", viewName);
        if(this.OnShown != null)
        	this.OnShown(this);
        this.canvasGroup.interactable = true;
    }
    
    private System.Action<View> OnHidden;

    public virtual void Hide()
    {
        this.Hide<View>();
    }
    public virtual void Hide(System.Action<View> onHidden)
    {
    	this.OnHidden = onHidden;
        this.Hide();
    }
    public virtual T Hide<T>() where T : View
    {
        // Input is blocked when the hide starts and is not restored when it ends. The next show's
        // finish turns it back on.
        this.canvasGroup.interactable = false;
        StartCoroutine(HideAnimation());
        return this as T;
    }
    protected virtual IEnumerator HideAnimation()
    {               
        yield return null;
        OnHideFinished();
    }
    protected virtual void OnHideFinished()
    {
        content.SetActive(false);
        this.IsVisible = false;
        Debug.LogFormat("<color=green>{0} Hide</color>", viewName);
        if(this.OnHidden != null)
        	this.OnHidden(this);
    }


    public virtual void OnDeviceBackButton()
    {
        // The back button is ignored while a show or hide is running, because interactable is
        // false then.
        if (this.canvasGroup.interactable)
        {
            CanvasManager.LoadPreviousView();
        }
    }
}

public enum Views
{
    SplashScreen,
    Loading,
    Main,
    PageSelect,
    Play,
    Store,
    BoughtBook,
    FTUE
}
