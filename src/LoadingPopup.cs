/*
 * Loading popup that decides on Show whether to show a reminder to point the camera at the book.
 * The decision depends on the scene, screen orientation, tracker state, current view and which
 * camera is in use. In portrait with the rear camera it also scales in two messages one after the
 * other and then starts timing how long they have been visible. CloseOnARStart polls the AR
 * controller once a second until it is usable. If the message tweens were created, it hands off to
 * DelayedClose, which keeps the messages up for at least five seconds before sliding them out.
 * Both paths call onUpdate, wait 0.25 seconds and then call onReady.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LoadingPopup : PopupView
{
    [SerializeField]
    private LoadingProgressBar loadingProgressBar;
    [SerializeField]
    private Text loadingText;

    // extra information
    [SerializeField]
    private GameObject reminder;
    [SerializeField]
    private RectTransform warningMSG;

    [SerializeField]
    private Transform msg1;
    [SerializeField]
    private Transform msg2;

    private Tweener msg1ScaleTween;
    private Tweener msg2ScaleTween;

    /// <summary>
    /// Turned on when the second message tween completes and off in DelayedClose; loadTime grows
    /// only while it is on.
    /// </summary>
    private bool startTimer;
    private float loadTime;

    public string LoadingText
    {
        get { return loadingText.text; }
        set { loadingText.text = value; }
    }

    public LoadingProgressBar LoadingProgressBar { get { return loadingProgressBar; } }

    private void Update()
    {
        if (startTimer) loadTime += Time.deltaTime;
    }

    public override void Show(System.Action<PopupView> onShown)
    {
        base.Show(onShown);
        reminder.SetActive(false);

        // In the PageSelect scene the popup shows with the reminder hidden and no further checks.
        if (SceneController.Instance.SceneName == "PageSelect") return;

        // we need to check if we are in portrait
        if (Director.LastScreenOrientation == ScreenOrientation.Portrait || Director.LastScreenOrientation == ScreenOrientation.PortraitUpsideDown)
        {
            // if the camera is no tracking a book and we are displaying the AR we need the reminder
            if (!ARController.Instance.TrackerActive && CanvasManager.CurrentView.ViewId == Views.Play && !SetCameraParams.Instance().isFront)
            {
                reminder.SetActive(true);
                warningMSG.gameObject.SetActive(true);

                DOTween.Init();
                // msg2 starts scaling only after msg1 finishes, so both messages take 1.6 seconds
                // in all before the timer starts.
                msg1ScaleTween = msg1.DOScale(1f, 0.8f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    msg2ScaleTween = msg2.DOScale(1f, 0.8f).SetEase(Ease.Linear).OnComplete(() => startTimer = true);
                });
            }
            else if (!ARController.Instance.TrackerActive && CanvasManager.CurrentView.ViewId == Views.Play && SetCameraParams.Instance().isFront)
            {
                reminder.SetActive(true);
            }
        }
        else if (Director.LastScreenOrientation == ScreenOrientation.LandscapeRight || Director.LastScreenOrientation == ScreenOrientation.LandscapeLeft)
        {
            if (!ARController.Instance.TrackerActive && CanvasManager.CurrentView.ViewId == Views.Play)
            {
                reminder.SetActive(true);
                warningMSG.gameObject.SetActive(true);
            }
        }
    }

    public System.Collections.IEnumerator CloseOnARStart(System.Action onReady = null, System.Action onUpdate = null)
    {
        // With the front camera the wait is for Running plus a fixed five seconds; with the rear
        // camera it is only until Ready.
        if (SetCameraParams.Instance().isFront)
        {
            while (!ARController.Instance.Running)
            {
                yield return new WaitForSeconds(1);
            }
            yield return new WaitForSeconds(5);
        }
        else
        {
            while (!ARController.Instance.Ready)
            {
                yield return new WaitForSeconds(1);
            }
        }

        // The tweens are assigned only in the portrait rear-camera branch of Show, so this chooses
        // the animated close for popups that showed the messages.
        if (msg1ScaleTween != null || msg2ScaleTween != null)
        {
            if (msg1ScaleTween != null && msg1ScaleTween.IsPlaying()) DOTween.Kill(msg1ScaleTween, true);
            if (msg2ScaleTween != null && msg2ScaleTween.IsPlaying()) DOTween.Kill(msg2ScaleTween, true);

            StartCoroutine(DelayedClose(onReady, onUpdate));
        }
        else
        {
            reminder.SetActive(false);
            warningMSG.gameObject.SetActive(false);

            if (onUpdate != null) onUpdate();

            yield return new WaitForSeconds(0.25f);

            if (onReady != null) onReady();
        }
    }

    private System.Collections.IEnumerator DelayedClose(System.Action onReady = null, System.Action onUpdate = null)
    {
        startTimer = false;
        // Keeps the messages up for five seconds from when the timer started: loadTime 2 gives a 3
        // second wait, loadTime 6 gives none. loadTime 0, when the timer never started, gives the
        // full 5 seconds.
        yield return new WaitForSeconds(loadTime < 5 ? 5f - loadTime : 0f);

        msg1.DOLocalMoveY(1000, 1.5f, true);
        warningMSG.gameObject.SetActive(false);

        // msg1 and msg2 move out together, but only msg2's tween is awaited; both last 1.5
        // seconds.
        yield return msg2.DOLocalMoveY(-1000, 1.5f, true).SetEase(Ease.Linear).WaitForCompletion();

        if (onUpdate != null) onUpdate();

        yield return new WaitForSeconds(0.25f);

        if (onReady != null) onReady();
    }

    /// <summary>
    /// Empty override, so the device back button does nothing while this popup is shown.
    /// </summary>
    public override void OnDeviceBackButton()
    {

    }
}
