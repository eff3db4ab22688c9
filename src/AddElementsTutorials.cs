/*
 * Runs short guided tutorials the first time each of four add-element menus opens: two character
 * menus, the background menu and the effect menu. TriggerTutorial checks a completion flag per
 * menu, dims the screen with an overlay, then calls NextStep. Each NextStep call shows one message
 * and may highlight one button in a scroll list, which the user must tap to go on.
 * OnTutorialFinished runs when the steps run out, on skip or on error. It undoes the highlight,
 * sets the completion flag and emits a completed or skipped game event. currentTutorial,
 * currentStep, stepIndex and the highlighted button's Canvas and tween are shared state across
 * these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AddElementsTutorials : MonoBehaviour
{
    /// <summary>
    /// One tutorial page: a message and, optionally, a button to highlight, chosen by index among
    /// the Button components under targetScrollContent.
    /// </summary>
    [Serializable]
    public class TutorialStep
    {
        public string message = null;
        public Transform targetScrollContent = null;
        public int targetButtonIndex;

        public TutorialStep(string message, Transform targetScrollContent = null, int targetButtonIndex = -1)
        {
            this.message = message;
            this.targetScrollContent = targetScrollContent;
            // -1 marks a message-only step, where the next button is shown instead of a
            // highlighted button.
            this.targetButtonIndex = targetButtonIndex;
        }
    } // TutorialStep

    /// <summary>
    /// The ordered steps shown when targetMenu is opened.
    /// </summary>
    [Serializable]
    public class MenuTutorial
    {
        public AddElementsMenu.AddMenu targetMenu;
        public List<TutorialStep> steps = new List<TutorialStep>();
    } // MenuTutorial

    [SerializeField]
    private Transform addElementScrollContent = null;
    [SerializeField]
    private Transform addElementDoubleScrollFirstContent = null;
    [SerializeField]
    private Transform addElementDoubleScrollSecondContent = null;
    [SerializeField]
    private List<MenuTutorial> menuTutorials = new List<MenuTutorial>();
    [SerializeField]
    private GameObject bottomPanelExplanationFTUE = null;
    public GameObject BottomPanelExplanationFTUE { get { return bottomPanelExplanationFTUE; } }
    [SerializeField]
    private GameObject messageHolder = null;
    [SerializeField]
    private Text label = null;
    [SerializeField]
    private GameObject bottomPanel = null;
    [SerializeField]
    private Vuetton nextButton = null;
    [SerializeField]
    private Vuetton skipButton = null;
    [SerializeField]
    private GameObject hand = null;
    private Canvas handCanvas = null;
    private MenuTutorial currentTutorial = null;
    private TutorialStep currentStep = null;
    private int stepIndex = 0;
    private GraphicRaycaster targetButtonRaycaster = null;
    private Canvas targetButtonCanvas = null;
    private Tween nextButtonTween = null;
    private Tween targetButtonTween = null;

    /// <summary>
    /// True from a successful TriggerTutorial until OnTutorialFinished clears currentTutorial.
    /// </summary>
    public bool IsTutorialActive { get { return currentTutorial != null; } }

    /// <summary>
    /// The built-in tutorials are appended after any entries set in the inspector. List.Find
    /// returns the first match, so an inspector entry for the same menu takes precedence.
    /// </summary>
    void Start()
    {
        MenuTutorial firstModelTutorial = new MenuTutorial();
        firstModelTutorial.targetMenu = AddElementsMenu.AddMenu.FirstModel;
        firstModelTutorial.steps.Add(new TutorialStep(Localization.GetText("Add character 1 tutorial. Step 1.")));
        firstModelTutorial.steps.Add(new TutorialStep(Localization.GetText("Add character tutorial step 2."), addElementScrollContent, 0));
        menuTutorials.Add(firstModelTutorial);

        MenuTutorial secondModelTutorial = new MenuTutorial();
        secondModelTutorial.targetMenu = AddElementsMenu.AddMenu.SecondModel;
        secondModelTutorial.steps.Add(new TutorialStep(Localization.GetText("Add character 2 tutorial. Step 2.")));
        secondModelTutorial.steps.Add(new TutorialStep(Localization.GetText("Add character tutorial step 2."), addElementScrollContent, 0));
        menuTutorials.Add(secondModelTutorial);

        MenuTutorial backgroundTutorial = new MenuTutorial();
        backgroundTutorial.targetMenu = AddElementsMenu.AddMenu.Background;
        backgroundTutorial.steps.Add(new TutorialStep(Localization.GetText("Add Background tutorial step 1")));
        backgroundTutorial.steps.Add(new TutorialStep(Localization.GetText("Add Background tutorial step 2"), addElementScrollContent, 1));
        menuTutorials.Add(backgroundTutorial);

        MenuTutorial effectTutorial = new MenuTutorial();
        effectTutorial.targetMenu = AddElementsMenu.AddMenu.EffectParticles;
        effectTutorial.steps.Add(new TutorialStep(Localization.GetText("Add effect tutorial step 1")));
        effectTutorial.steps.Add(new TutorialStep(Localization.GetText("Add effect tutorial step 2"), addElementDoubleScrollFirstContent, 2));
        effectTutorial.steps.Add(new TutorialStep(Localization.GetText("Add effect tutorial step 3"), addElementDoubleScrollSecondContent, 0));
        menuTutorials.Add(effectTutorial);

        // The next button is hidden on steps that target a button, so there the user can only
        // advance by tapping the highlighted button.
        nextButton.OnPointerClickAction = () =>
        {
            NextStep();
        };

        skipButton.OnPointerClickAction = () =>
        {
            SkipTutorial();
        };
    } // Start

    private void OnDisable()
    {

    } // OnDisable

    /// <summary>
    /// Flag indexes map as FirstModel 0, SecondModel 1, Background 2, EffectParticles 3, the same
    /// mapping OnTutorialFinished writes. Any other menu returns with no tutorial.
    /// </summary>
    public void TriggerTutorial(AddElementsMenu.AddMenu targetMenu)
    {
        if (targetMenu == AddElementsMenu.AddMenu.FirstModel)
        {
            if (Director.UserSettingsManager.CompletedTutorials[0])
            {
                return;
            }
        }
        else if (targetMenu == AddElementsMenu.AddMenu.SecondModel)
        {
            if (Director.UserSettingsManager.CompletedTutorials[1])
            {
                return;
            }
        }
        else if (targetMenu == AddElementsMenu.AddMenu.Background)
        {
            if (Director.UserSettingsManager.CompletedTutorials[2])
            {
                return;
            }
        }
        else if (targetMenu == AddElementsMenu.AddMenu.EffectParticles)
        {
            if (Director.UserSettingsManager.CompletedTutorials[3])
            {
                return;
            }
        }
        else
        {
            return;
        }

        CanvasManager.DisableTopBar();

        currentTutorial = menuTutorials.Find((MenuTutorial t) => { return t.targetMenu == targetMenu; });
        if (currentTutorial == null)
        {
            return;
        }

        // The overlay alpha and message scale are tweened to zero with no duration, so each
        // showing starts from a faded, collapsed state.
        Image background = bottomPanelExplanationFTUE.GetComponent<Image>();

        background.DOFade(0f, 0f);
        messageHolder.transform.DOScale(Vector3.zero, 0f);

        bottomPanelExplanationFTUE.SetActive(true);
        bottomPanel.SetActive(true);

        background.DOFade(0.5f, 0.4f).SetEase(Ease.OutQuint);
        messageHolder.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutQuint);

        // The pulsing next-button tween loops forever and is created only once. Later tutorials
        // reuse it rather than stacking a second scale tween.
        if (nextButtonTween == null)
        {
            nextButtonTween = nextButton.transform.DOScale(nextButton.transform.localScale * 1.2f, 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }

        Director.ToggleAutoRotation(false, 0);

        // Resets the cursor so NextStep shows step 0 first.
        stepIndex = 0;
        NextStep();
    } // TriggerTutorial

    public void SkipTutorial()
    {
        OnTutorialFinished(true);
    } // SkipTutorial

    /// <summary>
    /// Takes the step at stepIndex and post-increments it. With no steps left, or no tutorial, it
    /// finishes. For the effect tutorial, the first call shows a message only, the second
    /// highlights button 2 of the first list, the third highlights button 0 of the second list, and
    /// a fourth call finishes.
    /// </summary>
    private void NextStep()
    {
        if (currentTutorial != null && stepIndex < currentTutorial.steps.Count)
        {
            currentStep = currentTutorial.steps[stepIndex];
            stepIndex++;
        }
        else
        {
            currentStep = null;
        }

        if (currentStep == null)
        {
            OnTutorialFinished();
            return;
        }

        // The text swap waits for the fade-out, so the message changes while invisible; the
        // message is taken now, as the step may be over when the fade ends.
        string message = currentStep.message;
        label.DOFade(0f, 0.3f).OnComplete(() =>
        {
            label.text = message;
            label.DOFade(1f, 0.3f);
        });

        // Undoes the previous step's highlight: it drops the click listener and returns the button
        // to normal sorting. The Canvas component is left on the button here.
        if (targetButtonCanvas != null)
        {
            targetButtonCanvas.GetComponent<Button>().onClick.RemoveListener(NextStep);
            targetButtonCanvas.overrideSorting = false;
            targetButtonCanvas.sortingOrder = 0;
            targetButtonCanvas = null;
        }
        if (targetButtonTween != null)
        {
            // Rewinding before killing returns the button to its scale before the pulse started.
            targetButtonTween.Rewind(true);
            targetButtonTween.Kill(true);
            targetButtonTween = null;
        }


        if (currentStep.targetButtonIndex != -1)
        {
            Button targetButton = null;
            try
            {
                // A null scroll content or an index past the number of buttons throws. The catch
                // then logs it and ends the tutorial.
                targetButton = currentStep.targetScrollContent.GetComponentsInChildren<Button>()[currentStep.targetButtonIndex];
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Error getting the target button: {0}", ex.Message);

                OnTutorialFinished();
                return;
            }

            // Removing first keeps the listener from being added twice when the same button is
            // targeted again; clicking it advances the tutorial, until the step ends.
            targetButton.onClick.RemoveListener(NextStep);
            targetButton.onClick.AddListener(NextStep);
            targetButtonTween = targetButton.transform.DOScale(targetButton.transform.localScale * 1.2f, 0.5f).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo);

            // The button gets its own Canvas with override sorting at order 3 so it draws above
            // the dimming overlay. A nested Canvas needs its own GraphicRaycaster to receive
            // clicks.
            targetButtonCanvas = targetButton.GetOrAddComponent<Canvas>();
            targetButtonRaycaster = targetButton.GetOrAddComponent<GraphicRaycaster>();

            targetButtonCanvas.overrideSorting = true;
            targetButtonCanvas.sortingOrder = 3;

            nextButton.gameObject.SetActive(false);
        }
        else
        {
            nextButton.gameObject.SetActive(true);

        }
    } // NextStep

    /// <summary>
    /// A skip and a normal end both set the completion flag, so the tutorial is not offered again
    /// either way. The skipped argument only picks which event is emitted.
    /// </summary>
    private void OnTutorialFinished(bool skipped = false)
    {
        bottomPanelExplanationFTUE.SetActive(false);

        if (targetButtonCanvas != null)
        {
            targetButtonCanvas.GetComponent<Button>().onClick.RemoveListener(NextStep);
            targetButtonCanvas.overrideSorting = false;
        }
        if (targetButtonRaycaster != null)
        {
            Destroy(targetButtonRaycaster.GetComponent<GraphicRaycaster>());
        }
        if (targetButtonCanvas != null)
        {
            Destroy(targetButtonCanvas);
        }
        if (targetButtonTween != null)
        {
            targetButtonTween.Rewind(true);
            targetButtonTween.Kill(false);
            targetButtonTween = null;
        }

        bottomPanelExplanationFTUE.SetActive(false);

        CanvasManager.EnableTopBar();

        Director.ToggleAutoRotation(true, 0);

        if (currentTutorial != null)
        {
            if (currentTutorial.targetMenu == AddElementsMenu.AddMenu.FirstModel)
            {
                Director.UserSettingsManager.CompletedTutorials[0] = true;
            }
            if (currentTutorial.targetMenu == AddElementsMenu.AddMenu.SecondModel)
            {
                Director.UserSettingsManager.CompletedTutorials[1] = true;
            }
            if (currentTutorial.targetMenu == AddElementsMenu.AddMenu.Background)
            {
                Director.UserSettingsManager.CompletedTutorials[2] = true;
            }
            if (currentTutorial.targetMenu == AddElementsMenu.AddMenu.EffectParticles)
            {
                Director.UserSettingsManager.CompletedTutorials[3] = true;
            }

            if (skipped)
            {
                // The "G" format gives the enum member name, the string context
                // AnalyticsController reads for tutorial events.
                GameEventManager.Emit(GameEventType.TutorialSkipped, currentTutorial.targetMenu.ToString("G"));
            }
            else
            {
                GameEventManager.Emit(GameEventType.TutorialCompleted, currentTutorial.targetMenu.ToString("G"));
            }
        }
        // Clearing these makes IsTutorialActive false.
        currentTutorial = null;
        currentStep = null;
    } // OnTutorialFinished
}
