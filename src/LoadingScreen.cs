/*
 * Loading view that fades in its text on Show and, once ShowLoadingProgress is called, shows the
 * progress bar and swaps between localized messages every 3.5 seconds while the view is visible.
 * The swap loop is started and stopped by name, so HideAnimation and a repeated
 * ShowLoadingProgress can end it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

public class LoadingScreen : View
{
    [SerializeField]
    private RectTransform logo;
    [SerializeField]
    private LoadingProgressBar loadingProgressBar;
    [SerializeField]
    private Text loadingText;

    List<string> messages;

    public RectTransform Logo { get { return logo; } }
    public LoadingProgressBar LoadingProgressBar { get { return loadingProgressBar; } }

    public string Message
    {
        get { return loadingText.text; }
        set { loadingText.text = value; }
    }

    protected override void Start()
    {
        base.Start();
        // These strings are already localized here; ShowRamdonMessage passes the picked entry
        // through Localization.GetText again.
        messages = new List<string>()
        {
            Localization.GetText("Creating Amazing Colors!"),
            Localization.GetText("Adding Magic to Pages!"),
            Localization.GetText("Building Awesome Effects!"),
            Localization.GetText("Calling All Characters!")
        };
        viewId = Views.Loading;
        viewName = "Loading";

        // Uses the serialized reference if it is set, otherwise the first LoadingProgressBar found
        // among the children.
        loadingProgressBar = loadingProgressBar != null ? loadingProgressBar : GetComponentInChildren<LoadingProgressBar>();
        Message = Localization.GetText("Loading...");
    }

    public override void Show()
    {
        base.Show();
        // FillBarProgress takes a percentage, so 1f stores 0.01, one percent of the bar.
        loadingProgressBar.FillBarProgress = 1f;
        loadingProgressBar.gameObject.SetActive(false);
        loadingText.gameObject.SetActive(false);
        StartCoroutine(ShowAnimation());
    }

    protected override IEnumerator ShowAnimation()
    {
        yield return loadingText.DOFade(1f, .5f).WaitForCompletion();
        OnShowFinished();
    }

    public override void Hide()
    {
        StartCoroutine(HideAnimation());
    }
    protected override IEnumerator HideAnimation()
    {
        // Stopping by name only reaches coroutines started by name, which is how
        // ShowLoadingProgress starts this one.
        StopCoroutine("ShowRamdonMessage");
        OnHideFinished();
        yield return null;
    }

    public void ShowLoadingProgress()
    {
        loadingText.gameObject.SetActive(true);
        loadingProgressBar.gameObject.SetActive(true);
        // Stopping before starting keeps a single message loop running, even when this is called
        // more than once.
        StopCoroutine("ShowRamdonMessage");
        StartCoroutine("ShowRamdonMessage");
    }

    private IEnumerator ShowRamdonMessage()
    {
        string newMessage = Localization.GetText(messages.Random());

        yield return new WaitForSeconds(3.5f);
        // While the text is inactive the loop only yields each frame, so messages resume on the
        // first visible frame.
        while (IsVisible)
        {
            if (loadingText.gameObject.activeInHierarchy)
            {
                // Keeps drawing until the pick differs from the text on screen, so no message
                // appears twice in a row.
                while (string.Equals(Message, newMessage))
                {
                    newMessage = Localization.GetText(messages.Random());
                }

                Message = newMessage;

                yield return new WaitForSeconds(3.5f);
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Empty override, so the device back button does nothing on the loading screen.
    /// </summary>
    public override void OnDeviceBackButton()
    {
        
    }
}
