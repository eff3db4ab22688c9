/*
 * Slides a top bar with back and achievements buttons in and out, showing it only on the
 * page-select, play, store and bought-book views. On every view change from CanvasManager it
 * re-checks the current view. It tweens the content between a shown y of 0 and a hidden y of 200,
 * and isVisible follows tween completion. Achievement-unlocked game events light a badge that the
 * achievements button clears. The back button either leaves the play scene through a fade or
 * returns to the previous view.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TopBarPanel : MonoBehaviour
{
    [SerializeField] private RectTransform content = null;
    [SerializeField] private EvmevanButton backButton = null;
    [SerializeField] private EvmevanButton achievementsButton = null;
    [SerializeField] private Image newAchievementNotification = null;

    private float shownPositionY;
    private float hiddenPositionY;

    // the top bar is visible in these cases only
    private List<Views> allowedViews;
    private List<DeviceOrientation> allowedOrientations;

    private bool isVisible;
    public bool IsVisible
    {
        get
        {
            return isVisible;
        }
        set
        {
            isVisible = value;
        }
    }

    public TopBarPanel()
    {
        // The hidden position is 200 units up. shownPositionY is never assigned, so it stays at
        // its default of 0.
        hiddenPositionY = 200f;

        allowedViews = new List<Views>();
        allowedViews.Add(Views.PageSelect);
        allowedViews.Add(Views.Play);
        allowedViews.Add(Views.Store);
        allowedViews.Add(Views.BoughtBook);
        allowedOrientations = new List<DeviceOrientation>();

        allowedOrientations.Add(DeviceOrientation.Portrait);            
        allowedOrientations.Add(DeviceOrientation.PortraitUpsideDown);
    }

    protected void Awake()
    {
        // At game start the bar is hidden with zero duration and the badge is cleared.
        if (SceneController.Instance.isGameStart)
        {
            Hide(true);
            RemoveNewAchievementNotification();
        }
    }
    protected void OnEnable()
    {
        CanvasManager.OnViewChanged += this.HandleOnViewChanged;
        GameEventManager.OnGameEvent += HandleOnGameEvent;

        // Button actions are reassigned on every enable, replacing earlier ones.
        backButton.OnPointerClickAction = () => { this.OnBackButton(); };
        achievementsButton.OnPointerClickAction = () => { this.OnAchievementsButton(); };
    }

    void OnDisable()
    {
        CanvasManager.OnViewChanged -= this.HandleOnViewChanged;
        GameEventManager.OnGameEvent -= HandleOnGameEvent;
    }

    void HandleOnGameEvent(GameEvent gameEvent)
    {
        if (gameEvent.Type == GameEventType.AchievementUnlocked)
        {
            Debug.Log("Achievement Unlocked");
            ShowNewAchievementNotification();
        }
    }

    private void HandleOnOrientationChange(DeviceOrientation orientation)
    {
        CheckVisibility();
    }

    void HandleOnViewChanged(View currentView)
    {
        CheckVisibility();
    }

    //Managing visibility of TopBarPanel
    public void Show(bool immediate = false)
    {
        Debug.Log(" ++++ Show top bar panel + is visible?" + isVisible);
        // The flag turns true only when the tween finishes, so calls made during the 0.5 second
        // slide-in start the tween again. A hide still sliding out is stopped and the bar slides
        // back in.
        if(isVisible && !DOTween.IsTweening(content))
        {
            return;
        }

        if(content == null)
        {
            content = GameObject.FindGameObjectWithTag("TopBarPanelContent").GetComponent<RectTransform>();
        }

        DOTween.Kill(content);

        content.gameObject.SetActive(true);
        // The bar is reset to the hidden y before sliding, so every show slides down from the top,
        // even if the bar was partly visible.
        content.localPosition = new Vector3(0f,hiddenPositionY);

        // Passing immediate gives a zero-length tween. isVisible turns true in the completion
        // callback.
        content.DOAnchorPosY(shownPositionY, immediate ? 0f : 0.5f)
            .SetEase(Ease.OutBack).OnComplete(() => {
                isVisible = true;
            });

    }

    // Forces the top bar to show on the screen
    public void ForceShow()
    {
        Debug.Log(" ++++ Force Show top bar panel");
        content.gameObject.SetActive(true);
        isVisible = true;
    }

    public void Hide(bool immediate = false)
    {
        Debug.Log(" ++++ Hide top bar panel");
        // The bar is deactivated and flagged hidden only when the slide-out ends, so isVisible
        // keeps its old value during the 0.5 seconds.
        content.DOAnchorPosY(hiddenPositionY, immediate ? 0f : 0.5f)
            .SetEase(Ease.InBack).OnComplete(() => {
                isVisible = false;
                content.gameObject.SetActive(false);
            });
    }

    /// <summary>
    /// Checks which views to display the top bar panel
    /// </summary>
    void CheckVisibility()
    {
        View currentView = CanvasManager.CurrentView;

        if(allowedViews.Contains(currentView.ViewId))
        {
            Show();
            // In the play view the buttons keep their current state. Every other allowed view
            // switches them on.
            if(currentView.ViewId == Views.Play)
            {

            }
            else
            {
                ToggleButtons(true);
            }
        }
        else
        {
            Hide();
        }
    }

    public void ToggleButtons(bool enable)
    {
        if(backButton != null)
        {
            backButton.gameObject.SetActive(enable);
        }

        if (achievementsButton != null)
        {
            achievementsButton.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Shows the new achievement notification on top of the achievements button
    /// </summary>
    void ShowNewAchievementNotification()
    {
        if (newAchievementNotification != null)
        {
            newAchievementNotification.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Removes the new achievement notification on top of the achievements button
    /// </summary>
    void RemoveNewAchievementNotification()
    {
        newAchievementNotification.gameObject.SetActive(false);
    }

    void OnBackButton()
    {
        // Inside the play scene, the fade's first callback stops AR marker tracking and general
        // tracking, and OnFade is passed as a later callback. Elsewhere the view stack goes back
        // one step.
        if (SceneManager.GetActiveScene().name == "PlayScreen")
        {
            CanvasManager.FadeInSceneTransition(1f, 0.5f, () => {
                ARController.Instance.StopTrackingMarkers();
                ARController.Instance.StopTracking();
            },
            null, OnFade, true);
        }
        else
        {
            CanvasManager.LoadPreviousView();
        }
    }

    void OnFade()
    {
        // Cleans the play screen and stops the gyroscope monitor before the page-select scene
        // loads.
        PlayScreen playScreen = CanvasManager.GetView(Views.Play) as PlayScreen;

        playScreen.Clean();

        Director.GyroscopeManager.StopMonitor();

        SceneController.Instance.LoadPageSelect();
    }

    void OnAchievementsButton()
    {
        // The badge is cleared before the achievements popup opens.
        RemoveNewAchievementNotification();

        CanvasManager.PopupHolder.ShowPopup<AchievementsPopup>();
    }
}
