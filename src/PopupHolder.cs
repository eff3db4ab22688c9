/*
 * Keeps at most one popup on screen, plus a text message banner. Popups are built from prefabs
 * loaded from a Resources folder chosen by the current scene name. ShowPopup instantiates the
 * prefab whose exact type matches the request, parents it under currentPopupHolder and shows it.
 * ClosePopup destroys that instance and hides the banner and content root. ShowPrompt and
 * ShowAgeGate build on ShowPopup and then configure the popup.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class PopupHolder : MonoBehaviour
{
	[SerializeField] private GameObject content;
	[SerializeField] private Transform popupsHolder;
    [SerializeField] private Transform currentPopupHolder;
    [SerializeField] private Image background;
    [SerializeField] private GameObject messageBanner;
    [SerializeField] private GameObject messageTapToCloseArea;
    [SerializeField] private Text messageText;

    /// <summary>
    /// Prefabs searched by ShowPopup; LoadPopups replaces the array only when the scene name
    /// matches one of its three cases.
    /// </summary>
    [SerializeField]
    private PopupView[] popups;

    private PopupView currentPopup;
    
    public PopupView CurrentPopup
    {
        get
        {
            return currentPopup;
        }
    }

    void Start()
    {
      
    }

    /// <summary>
    /// Destroys popupsHolder on the first enable; later enables find it gone and only reload the
    /// popups and close the current one.
    /// </summary>
    void OnEnable()
    {
        if (popupsHolder != null)
        {
            Destroy(popupsHolder.gameObject);
        }
        LoadPopups();

        ClosePopup();
    }

	public void ShowMessage(string text, bool showTapToCloseArea = true)
	{
		this.content.SetActive(true);
        this.messageTapToCloseArea.SetActive(showTapToCloseArea);
        this.messageBanner.gameObject.SetActive(true);
		this.messageText.text = text.ToUpper();
	}

	/// <summary>
	/// Hides only the banner; unlike ClosePopup, the content root stays active.
	/// </summary>
	public void CloseMessage()
	{
		this.messageBanner.gameObject.SetActive(false);
	}

	public void ClosePopup()
    {
        if(currentPopup != null)
        {
            currentPopup.IsVisible = false;
            // The popup is marked invisible before Unity's deferred destroy, and the reference is
            // cleared so the next ShowPopup creates a new instance.
            Destroy(currentPopup.gameObject);
            currentPopup = null;
        }
        
        this.messageBanner.gameObject.SetActive(false);
        this.content.SetActive(false);
    }

    public T ShowPopup<T>(Action<PopupView> onShown = null) where T : PopupView
    {
        if(popups.Length == 0)
        {
            LoadPopups();
        }

        if(currentPopup != null)
        {
            // Types are compared exactly, so a subclass of T counts as a different popup and
            // replaces the current one.
            if(currentPopup.GetType() != typeof(T))
            {
                ClosePopup();
            }
            else
            {
                // An open popup of the same type is returned as it is; it is not shown again and
                // onShown is not called.
                return currentPopup as T;
            }
        }

        for (int i = 0; i < popups.Length; i++)
        {
            PopupView popup = popups[i];
            
            if(popup.GetType() == typeof(T))
            {
                content.SetActive(true);
                currentPopup = Instantiate(popup);
                currentPopup.gameObject.SetActive(true);
                currentPopup.transform.SetParent(currentPopupHolder, false);
                currentPopup.Show(onShown);
                return currentPopup as T;
            }
        }

        // Null when no loaded prefab has exactly type T.
        return null;
    }
    
    public PromptPopup ShowPrompt(string message, Action onYes, Action onNo)
    {
        PromptPopup popup = ShowPopup<PromptPopup>();

        popup.Initialize(message, new PromptPopup.PromptButton[]{
            new PromptPopup.PromptButton(Localization.GetText("Yes"), onYes),
            new PromptPopup.PromptButton(Localization.GetText("No"), onNo)
        });

        return popup;
    }

    public PromptPopup ShowPrompt(string message, Action onOK = null)
    {
        PromptPopup popup = ShowPopup<PromptPopup>();

        popup.Initialize(message, new PromptPopup.PromptButton[] {
            new PromptPopup.PromptButton(Localization.GetText("OK"), onOK)
        });

        return popup;
    }

    public void ShowAgeGate(Action<AgeGatePopup> onSuccess, Action<AgeGatePopup, string> onFailure = null)
    {
        AgeGatePopup popup = ShowPopup<AgeGatePopup>();
        // If an age gate was already open, ShowPopup returns it and these assignments replace its
        // earlier callbacks.
        popup.OnSuccess = onSuccess;
        popup.OnFailure = onFailure;
    }

    void LoadPopups()
    {
        if (SceneController.Instance.SceneName == "PlayScreen")
        {
            // A scene name matching none of the three cases leaves popups unchanged.
            popups = Resources.LoadAll<PopupView>("Prefabs/Popups/PlayScreenPopup");
        }
        if (SceneController.Instance.SceneName == "PageSelect")
        {
            popups = Resources.LoadAll<PopupView>("Prefabs/Popups/PageSelectPopup");
        }
        if (SceneController.Instance.SceneName == "FTUE")
        {
            popups = Resources.LoadAll<PopupView>("Prefabs/Popups/FTUEPopup");
        }

    }
}
