/*
 * Main menu view. Start wires up the buttons, and the show and hide coroutines animate the logo,
 * the canvas group and the backdrop's book cover. The for-parents panel opens only after the age
 * gate succeeds, and the device back button closes it before offering to quit.
 * PunchScalePlayButton starts an endless pulse on the play button, which OnPlayButton stops before
 * loading PageSelect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;

public class MainScreen : View  {
    [SerializeField]
    private Button characterButton;

	[SerializeField]
	private RectTransform logo;
	/// <summary>
	/// The logo slides between these anchored positions, entering from the upper left.
	/// </summary>
	private Vector2 logoStartPosition = new Vector2 (0f, 0f);
	private Vector2 logoHiddenPosition = new Vector2 (-400f, 400f);

	[SerializeField]
	private EvmevanButton playButton;
	[SerializeField]
	private Vuetton helpButton;
	[SerializeField]
	private Vuetton storeButton;

	[SerializeField]
	private RectTransform bottomRectTransform;

	private Vector2 bottomStartPosition;
    [SerializeField]
    private Vuetton forParentsButton;
    [SerializeField]
    private CanvasGroup forParentsPanel;
    [SerializeField]
    private Vuetton closeForParentsButton;
    [SerializeField]
    private Vuetton privacyPolicyButton;

	/// <summary>
	/// The play-button pulse. It is null when no pulse is running.
	/// </summary>
	private Tween activeTween;

	[SerializeField]
	private BookSelectionScroll bScroll;

	protected override void Start () {
		// Clears any inspector-assigned handlers. No new handler is added here.
		characterButton.onClick.RemoveAllListeners();

		playButton.OnPointerClickAction = delegate {
			OnPlayButton();
		};

		helpButton.OnPointerClickAction = delegate {
			CanvasManager.PopupHolder.ShowPopup<HelpPopup>();
		};

		storeButton.OnPointerClickAction = delegate {
            CanvasManager.LoadView(Views.Store);
		};
        bottomStartPosition = bottomRectTransform.anchoredPosition;

        forParentsButton.OnPointerClickAction = delegate {
            ShowForParentsPanel();
        };

        closeForParentsButton.OnPointerClickAction = delegate {
            HideForParentsPanel();
        };

        privacyPolicyButton.OnPointerClickAction = delegate {
            OnPrivacyPolicyButton();
        };

		// In debug builds, tapping the logo wipes user settings and saved models.
		if (Debug.isDebugBuild) {
			var button = logo.GetOrAddComponent<Button>();
			button.onClick.AddListener(() =>{
				Director.UserSettingsManager.ClearAllData();
				Director.SavedModelsManager.RemoveAllData();
			});
		}

		// Shows the safe-area prompt each time this view starts. Its callback does nothing.
		CanvasManager.PopupHolder.ShowPrompt(Localization.GetText("Safe_Area_Warning"), () => {
		});
	}

    private void ShowForParentsPanel () {
        CanvasManager.PopupHolder.ShowAgeGate(
			(popup) => {
				forParentsPanel.gameObject.SetActive(true);
				// Interaction is enabled only after the 0.3 s fade-in finishes.
				forParentsPanel.DOFade(1f, 0.3f).OnComplete(() => {
					forParentsPanel.interactable = true;
				});
				popup.Close();
			},
			(popup, error) => {
				popup.Close();
				CanvasManager.PopupHolder.ShowPrompt(error);
			}
		);
    }

    /// <summary>
    /// Interaction is disabled at once, and the panel is deactivated after the fade completes.
    /// </summary>
    private void HideForParentsPanel () {
        forParentsPanel.interactable = false;
        forParentsPanel.DOFade(0f, 0.3f).OnComplete(() => {
            forParentsPanel.gameObject.SetActive(false);
        });
    }

    public override void Show(){
        base.Show();
        CanvasManager.ShowTopCorner();
        // Music plays only when a current book exists.
        if (Director.Instance.ColorBooksDatabase.CurrentColorBook!=null)
        {
            Director.SoundManager.PlayCurrentIPMusic();
        }
    }

    /// <summary>
    /// Reselects the last chosen book so the backdrop shows it again.
    /// </summary>
    protected override void OnShowFinished(){
        base.OnShowFinished();
        if (bScroll.LastBookSelected != null) {
            bScroll.SelectBook(bScroll.LastBookSelected);
        }
		
    }
    
    /// <summary>
    /// Resets the panel to hidden before the view appears.
    /// </summary>
    protected override IEnumerator ShowAnimation(){
        forParentsPanel.gameObject.SetActive(false);
        forParentsPanel.alpha = 0;
        forParentsPanel.interactable = false;

		logo.anchoredPosition = logoHiddenPosition;
		// This tween is not awaited. With its 0.3 s delay the logo finishes around 1.05 s, after
		// the 0.8 s fade that the coroutine waits on.
		logo.DOAnchorPos(logoStartPosition, 0.75f).SetEase(Ease.OutBack).SetDelay(0.3f).WaitForCompletion();

		CanvasManager.CanvasBackground.bookCover.gameObject.GetComponent<CanvasGroup>().DOFade(1, 1f);
		// The character button becomes usable, and OnShowFinished runs, only after this fade
		// finishes.
		yield return canvasGroup.DOFade(1, 0.8f).WaitForCompletion();
		characterButton.interactable = true;


        OnShowFinished();
    }
    
    protected override IEnumerator HideAnimation(){
		characterButton.interactable = false;

        logo.DOAnchorPos(logoHiddenPosition, 0.75f).SetEase(Ease.InBack);
        CanvasManager.CanvasBackground.bookCover.gameObject.GetComponent<CanvasGroup>().DOFade(0, 1f);
        // Fades the backdrop model and cover over 0.75 s. ToggleModels(true) later restores their
        // opacity.
        CanvasManager.CanvasBackground.FadeOutElements(0.75f);
		yield return canvasGroup.DOFade(0, 0.8f).WaitForCompletion();

        OnHideFinished();
    }

	/// <summary>
	/// Kills the pulse and resets the scale so the button is not left at a mid-pulse size.
	/// </summary>
	private void OnPlayButton () {
		if (activeTween != null) {
			activeTween.Kill();
			activeTween = null;
		}
		playButton.transform.localScale = Vector3.one;
		CanvasManager.LoadView(Views.PageSelect);
	}

	/// <summary>
	/// Starts only when no pulse is running. The scale swings from 1 to 1.2 and back every 0.5 s,
	/// linearly and indefinitely.
	/// </summary>
	public void PunchScalePlayButton () {
		if (activeTween == null) {
			DOTween.Init();
			playButton.transform.localScale = Vector3.one;
			activeTween = playButton.transform.DOScale(playButton.transform.localScale * 1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
		}
	}

    private void OnPrivacyPolicyButton () {
		ARManager.Instance.forceReload = true;
        Application.OpenURL ("http://www.toymaker.example/privacy.aspx");
    }

	public override void OnDeviceBackButton () {
		// Ignored while the view's canvas group is not interactable.
		if (canvasGroup.interactable == false) return;
        if (forParentsPanel.gameObject.activeInHierarchy){
            HideForParentsPanel();
        } else {
            CanvasManager.PopupHolder.ShowPrompt(Localization.GetText("Do you want to exit Color Alive 2.0?"), ()=>{
                Application.Quit();
            },()=>{});
        }
	}
}
