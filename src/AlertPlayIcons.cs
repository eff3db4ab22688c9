/*
 * Runs a first-time tutorial for one of four play buttons. While that button's entry in
 * CompletedTutorials is false, an alert image shows, and DeactivateAlert fades in an explanation
 * panel with a message chosen by button type. Its Next button starts NextStep, which swaps the
 * message, raises the first element of the matching content list and the hand above the overlay
 * with sorting canvases, and waits for that element to be clicked. OnElementSelected then marks
 * the tutorial complete and undoes the sorting, while SkipTutorial marks it complete without that
 * step. The static flags are shared by all instances, so only the first alert advanced gets the
 * guided step.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class AlertPlayIcons : MonoBehaviour
{
    public enum PlayButtons
    {
        FirstCharacter,
        SecondCharacter,
        Backgrounds,
        Effects
    }

    /// <summary>
    /// Hashtable key for the follow-up message. It is a boxed int, so it stays distinct from the
    /// four enum keys.
    /// </summary>
    const int firstTouchOnButton = 4;

    [SerializeField]
    private GameObject alertImage;
    [SerializeField]
    PlayButtons buttonType;

    [SerializeField]
    GameObject bottomPanelExplanationFTUE;

    [SerializeField]
    GameObject messageHolder;

    [SerializeField]
    Text label;

    [SerializeField]
    GameObject bottomPanel;

    [SerializeField]
    Button nextButton;

    [SerializeField]
    Button skipButton;

    [SerializeField]
    GameObject hand;

    [Space(20F)]

    [SerializeField]
    GameObject AddCharacterContent;

    [SerializeField]
    GameObject AddBackgroundContent;

    [SerializeField]
    GameObject AddEffectsContent;

    Hashtable messageString = new Hashtable();
    private static bool alertHasBeenUsedOnce = false; //Used to check if it's the first time
    /// <summary>
    /// Set in NextStep and cleared by OnElementSelected, so the element click completes the
    /// tutorial only once.
    /// </summary>
    private static bool onFirstAlertSelected = false;
    /// <summary>
    /// Flips on the first character alert opened. Later character alerts then show the
    /// second-character message, whichever of the two button types they are.
    /// </summary>
    static bool modelAddedManually = false;
    GameObject firstChild;
    Canvas firstChildCanvas;

    void Awake()
    {
        if (this.messageString.Count == 0)
        {
            this.messageString.Add(PlayButtons.FirstCharacter, "Cool!  Time to add a new character to your screen!");
            this.messageString.Add(PlayButtons.SecondCharacter, "You can add a second character from the same book next to your first character!");
            this.messageString.Add(PlayButtons.Backgrounds, "Here we go! Time to add in a new background!");
            this.messageString.Add(PlayButtons.Effects, "Awesome! Time to add an effect into your screen!");
            this.messageString.Add(firstTouchOnButton, "Select the first character to add it to the scene");
        }
    }

    void OnEnable()
    {
        // CompletedTutorials is indexed by the enum's int value (0 to 3). The alert therefore
        // shows on every enable until that tutorial is done.
        alertImage.SetActive(!Director.UserSettingsManager.CompletedTutorials[(int)this.buttonType]);
    }

    public void DeactivateAlert()
    {
        if (!Director.UserSettingsManager.CompletedTutorials[(int)this.buttonType])
        {
            alertImage.SetActive(false);

            var img = bottomPanelExplanationFTUE.GetComponent<Image>();

            // Zero-duration tweens snap the backdrop to transparent and the message to zero scale.
            // The fade to half opacity and the grow to full size below then start from nothing.
            img.DOFade(0, 0f);
            messageHolder.transform.DOScale(Vector3.zero, 0);
            bottomPanelExplanationFTUE.SetActive(true);
            bottomPanel.SetActive(true);

            switch (this.buttonType)
            {

                case PlayButtons.FirstCharacter:
                case PlayButtons.SecondCharacter:
                    if (!modelAddedManually)
                    {
                        modelAddedManually = true;
                        label.text = messageString[PlayButtons.FirstCharacter].ToString();
                    }
                    else
                    {
                        label.text = messageString[PlayButtons.SecondCharacter].ToString();
                    }

                    break;
                case PlayButtons.Backgrounds:
                case PlayButtons.Effects:
                    label.text = this.messageString[this.buttonType].ToString();
                    break;
            }

            img.DOFade(0.5f, 0.4f).SetEase(Ease.OutQuint);
            messageHolder.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutQuint);

            this.skipButton.onClick.AddListener(this.SkipTutorial);
            // Next runs NextStep as a coroutine on this component, so it stops if this GameObject
            // is deactivated.
            this.nextButton.onClick.AddListener(() => StartCoroutine(NextStep()));
        }
    }

    IEnumerator NextStep()
    {
        bottomPanel.SetActive(false);
        // Any alert advanced after the first falls to the else branch and just closes the panel.
        if (!alertHasBeenUsedOnce)
        {
            alertHasBeenUsedOnce = true;
            onFirstAlertSelected = true;
            // Fades the label out for 0.3 s and waits for the fade to end. It then swaps in the
            // select-first text and fades it back in.
            label.DOFade(0f, 0.3f);

            yield return new WaitForSeconds(0.3f);
            label.text = messageString[firstTouchOnButton].ToString();
            label.DOFade(1f, 0.3f);

            switch (this.buttonType)
            {
                case PlayButtons.FirstCharacter:
                case PlayButtons.SecondCharacter:
                    if (AddCharacterContent.transform.childCount != 0)
                    {
                        firstChild = AddCharacterContent.transform.GetChild(0).gameObject;
                    }
                    break;
                case PlayButtons.Backgrounds:
                    // The background list's target is its second child (index 1), so it needs at
                    // least two children. The character and effects lists use index 0.
                    if (AddBackgroundContent.transform.childCount > 1)
                    {
                        firstChild = AddBackgroundContent.transform.GetChild(1).gameObject;
                    }
                    break;
                case PlayButtons.Effects:
                    if (AddEffectsContent.transform.childCount != 0)
                    {
                        firstChild = AddEffectsContent.transform.GetChild(0).gameObject;
                    }
                    break;
            }

            // With no element to point at, the panel closes as it does for later tutorials.
            if (firstChild == null)
            {
                bottomPanelExplanationFTUE.SetActive(false);
                yield break;
            }

            firstChild.GetComponent<Button>().onClick.AddListener(() => OnElementSelected());

            // A Canvas with overrideSorting draws the element at order 3 above the overlay, and
            // the hand at order 4 above that. Each needs its own GraphicRaycaster so clicks on it
            // are hit-tested.
            firstChildCanvas = firstChild.GetOrAddComponent<Canvas>();
            firstChild.GetOrAddComponent<GraphicRaycaster>();

            firstChildCanvas.overrideSorting = true;
            firstChildCanvas.sortingOrder = 3;

            Canvas handCanvas = hand.GetOrAddComponent<Canvas>();
            hand.GetOrAddComponent<GraphicRaycaster>();

            handCanvas.overrideSorting = true;
            handCanvas.sortingOrder = 4;
        }
        else
        {
            bottomPanelExplanationFTUE.SetActive(false);

        }
        yield return null;
    }

    private void OnElementSelected()
    {
        // Repeat clicks do nothing, because the flag is false after the first.
        if (onFirstAlertSelected)
        {
            onFirstAlertSelected = false;

            hand.SetActive(false);
            Director.UserSettingsManager.CompletedTutorials[(int)this.buttonType] = true;
            this.bottomPanelExplanationFTUE.SetActive(false);

            // Turns off override sorting and destroys the raycaster and canvas set up in NextStep,
            // so the element returns to its normal draw order. Destroy takes effect at the end of
            // the frame.
            if (firstChildCanvas != null)
            {
                firstChildCanvas.overrideSorting = false;
            }

            if (firstChild != null)
            {
                Destroy(firstChild.GetComponent<GraphicRaycaster>());
            }

            if (firstChildCanvas != null)
            {
                Destroy(firstChildCanvas);
            }
        }
    }

    private void SkipTutorial()
    {
        Director.UserSettingsManager.CompletedTutorials[(int)this.buttonType] = true;
        // The event carries the enum name, for example "Effects", from the "G" format.
        GameEventManager.Emit(GameEventType.TutorialSkipped, this.buttonType.ToString("G"));
        this.bottomPanelExplanationFTUE.SetActive(false);
        this.skipButton.onClick.RemoveListener(this.SkipTutorial);
    }
}
