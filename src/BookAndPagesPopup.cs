/*
 * Runs a three-step popup: the user chooses a colour book, then a page in it, then lines the
 * printed page up with the camera and captures it. currentStep drives LoadStep, which resets the
 * shared widgets and then either fills the reused PreviewButton grid (steps 0 and 1) or shows the
 * scan helper (step 2). Next, back and the device back button move the step, and stepping below 0
 * or past 2 closes the popup. Marker found and lost events, subscribed in Start and removed in
 * Close, enable the capture button only while the chosen page's marker is tracked. Capturing hands
 * the extracted texture and the page's bundle to the play screen, restores tracking and closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BookAndPagesPopup : PopupView
{
    [SerializeField]
    private GameObject bookAndPages;

    [SerializeField]
    private Image background;

    [SerializeField]
    private ScrollRect scrollView;

    [SerializeField]
    private Text title;

    [SerializeField]
    private Image titleBackground;

    [SerializeField]
    private GridLayoutGroup previewGrid;

    [SerializeField]
    private GameObject scanHelper;

    [SerializeField]
    private Image imagePreview;

    [SerializeField]
    private Image imageFrame;

    [SerializeField]
    private Vuetton captureButton;

    [SerializeField]
    private Vuetton nextButton;

    [SerializeField]
    private Vuetton backButton;

    [SerializeField]
    private Vuetton closeButton;

    [SerializeField]
    private Transform spinner;

    /// <summary>
    /// The next button yoyos between full scale and 0.9 on every axis, taking 0.5 seconds each way.
    /// </summary>
    private float scaleBounceFactor = 0.9f;

    /// <summary>
    /// Created once in Start with endless loops, and ToggleNextButton then only restarts or pauses
    /// it.
    /// </summary>
    private Tween nextButtonAnimation;

    /// <summary>
    /// Taken from the database's CurrentColorBook when Next is pressed, not from the tapped book,
    /// which goes to simpleSelectedBook.
    /// </summary>
    private ColorBookDefinition selectedBook;
    private SimpleColorBookDefinition simpleSelectedBook;
    private ColorPageDefinition selectedPage;

    /// <summary>
    /// Pool of grid buttons, seeded in Start from every child of previewGrid, including inactive
    /// ones. It grows by cloning buttons[0] and never shrinks, and surplus entries are hidden.
    /// </summary>
    private List<PreviewButton> buttons = new List<PreviewButton>();

    /// <summary>
    /// Indexed by currentStep, so it holds one title for each of steps 0 to 2.
    /// </summary>
    private string[] stepTitle;
    private int currentStep;

    /// <summary>
    /// Only markers with this name affect the capture button; PreviewPage sets it to the page's
    /// BundleFilename.
    /// </summary>
    private string targetPageName;

    /// <summary>
    /// Set only between a found event and a lost event for the target page. CaputreTexture reads
    /// it, and it can only be reached through the capture button while the field is set.
    /// </summary>
    private ARMarker currentTrackedMarker;

    private PlayScreen playScreen;

    public Texture2D extractedTexture;

    private void Start()
    {
        this.stepTitle = new string[]
        {
            Localization.GetText("Which Collection is your Page in?"),
            Localization.GetText("Which Page did you Color?"),
            Localization.GetText("Line up your page to the picture and press Capture"),
        };

        playScreen = (PlayScreen)CanvasManager.GetView(Views.Play);

        ToggleMarkerFoundEvents(true);

        scrollView.gameObject.SetActive(true);
        scanHelper.SetActive(false);
        captureButton.gameObject.SetActive(false);

        backButton.OnPointerClickAction = () => PreviousStep();
        closeButton.OnPointerClickAction = () => Close();
        nextButton.OnPointerClickAction = () => OnNextStepButton();

        // Must run before LoadStep, because the fill methods clone buttons[0] when more buttons
        // are needed, so the grid needs at least one PreviewButton child.
        buttons.AddRange(previewGrid.GetComponentsInChildren<PreviewButton>(true));

        nextButtonAnimation = nextButton.gameObject.transform.DOScale(new Vector3(scaleBounceFactor, scaleBounceFactor, scaleBounceFactor), 0.5f)
            .SetLoops(-1, LoopType.Yoyo);
           

        this.currentStep = 0;
        LoadStep();
    }

    void Update()
    {
        if (spinner != null && spinner.gameObject.activeInHierarchy)
        {

            // Turns the spinner 200 degrees per second, scaled by frame time so the speed does not
            // depend on the frame rate.
            spinner.Rotate(Vector3.back, Time.deltaTime * 200);
        }

    }

    public override void Close()
    {
        // Auto-rotation is turned on only when the AR background has no sprite.
        Director.ToggleAutoRotation(ARCanvas.Instance.Background.sprite == null);
        Screen.orientation = ScreenOrientation.AutoRotation;
        // Unsubscribing here stops a closed popup from reacting to markers.
        ToggleMarkerFoundEvents(false);
        base.Close();
    }
    public override void OnDeviceBackButton()
    {
        // At step 0 this takes currentStep to -1, which LoadStep treats as leaving the popup.
        this.PreviousStep();
    }


    public void ToggleMarkerFoundEvents(bool enabled)
    {
        if (enabled)
        {
            ARMarker.OnMarkerFound += HandleOnMarkerFound;
            ARMarker.OnMarkerLost += HandleOnMarkerLost;
        }
        else
        {
            ARMarker.OnMarkerFound -= HandleOnMarkerFound;
            ARMarker.OnMarkerLost -= HandleOnMarkerLost;
        }
    }

    void HandleOnMarkerFound(ARMarker marker)
    {
        if (targetPageName == marker.name)
        {
            currentTrackedMarker = marker;

            // Capture is bound only while the target is tracked; HandleOnMarkerLost unbinds it and
            // disables the button again.
            captureButton.OnPointerClickAction = () => CaputreTexture();
            captureButton.GetComponent<Button>().interactable = true;
        }
       
    }

    void HandleOnMarkerLost(ARMarker marker)
    {
        if (targetPageName == marker.name)
        {
            currentTrackedMarker = null;

            captureButton.OnPointerClickAction = null;
            captureButton.GetComponent<Button>().interactable = false;
        }      
    }

    private void OnNextStepButton()
    {
        // A book other than the current one ends the flow: the popup closes and the database
        // switches books instead of going on to pages. With no book tapped, or the current book
        // tapped, the current book is used for step 1.
        if(currentStep == 0 && simpleSelectedBook != null && simpleSelectedBook.BookId != Director.Instance.ColorBooksDatabase.CurrentColorBook.BookId)
        {
            // Tracking may still be off from an earlier visit to step 1 followed by a step back.
            ResetTrackingToNormal();
            Close();
            Director.Instance.ColorBooksDatabase.SelectColorBookFromPlayScreen(simpleSelectedBook.BookId);
        }
        else
        {
            this.selectedBook = Director.Instance.ColorBooksDatabase.CurrentColorBook;
            NextStep();
        }      
    }

    public void PreviousStep()
    {
        // There is no lower bound here; LoadStep closes the popup on any negative step.
        this.currentStep--;
        LoadStep();
    }

    public void NextStep()
    {
        this.currentStep++;

        LoadStep();
    }

    private void LoadStep()
    {
        // Widgets from the previous step are reset before each step sets up its own, so no button,
        // highlight or helper carries over.
        ToggleNextButton(false);
        captureButton.gameObject.SetActive(false);
        HighlightCurrentButton(null);

        scanHelper.SetActive(false);
        scrollView.gameObject.SetActive(true);

        if (currentStep == 0)
        {
            LoadBooks();
        }
        else if (currentStep == 1)
        {
            LoadBookPages(selectedBook);
        }
        else if (currentStep == 2)
        {
            PreviewPage(selectedPage);
        }
        else
        {
            // Any negative step means the user backed out of step 0 and closes quietly. A step
            // above 2 logs an error first. Both return before stepTitle is indexed, so that index
            // stays within 0 to 2.
            if (currentStep < 0)
            {
                this.Close();
                return;
            }

            Debug.LogErrorFormat("Step unknown in book and pages: {0}", this.currentStep);
            this.Close();
            return;
        }

        this.title.text = this.stepTitle[this.currentStep];
        // In step 2 the background turns clear so the camera shows through, and the title gets an
        // opaque white backdrop instead; steps 0 and 1 use the reverse.
        this.titleBackground.color = currentStep == 2 ? Color.white : Color.clear;
        
        this.background.color = currentStep == 2 ? Color.clear : Color.white;

        this.previewGrid.gameObject.SetActive(! (currentStep == 2));
    }

    private void ToggleNextButton(bool enabled)
    {       

        if (enabled == true)
        {
            nextButtonAnimation.Restart();
        }
        else
        {
            nextButtonAnimation.Pause();

        }

        nextButton.gameObject.SetActive(enabled);
    }

    public void LoadBooks()
    {
        // Passing false makes book buttons fire on pointer down; page buttons keep the default and
        // fire on click.
        FillScrollButtonsWithDataSimple(
        Director.Instance.SimpleColorBooksDatabase.ColorBooks,
        this.OnBookButton, false);

    }

    void OnBookButton(SimpleColorBookDefinition book, PreviewButton button)
    {
        Debug.Log(" Book selected");
        this.simpleSelectedBook = book;
        HighlightCurrentButton(button);
        ToggleNextButton(true);
    }

    public void LoadBookPages(ColorBookDefinition book)
    {
        // AR tracking stays off while pages are browsed; ResetTrackingToNormal turns it back on.
        ARManager.Instance.ToggleTracking(false);

        this.selectedBook = book;
        this.FillScrollButtonsWithData(book.ColorPages, this.OnPageButton);
    }

    void OnPageButton(ColorPageDefinition page, PreviewButton button)
    {
        this.selectedPage = page;
        HighlightCurrentButton(button);
        ToggleNextButton(true);
    }

    void HighlightCurrentButton(PreviewButton button)
    {
        // Passing null, as LoadStep does, resets every frame to white.
        for (int i = 0; i < buttons.Count; i++)
        {
            var currentButton = buttons[i];
            currentButton.Frame.color = currentButton == button ? Color.yellow : Color.white;
        }
    }


    public void PreviewPage(ColorPageDefinition page)
    {
        imagePreview.gameObject.SetActive(false);
        targetPageName = page.BundleFilename;
        // Only this page's marker is subscribed, and ResetTrackingToNormal later subscribes all
        // markers again.
        ARManager.Instance.ToggleMarkersSubscription(page.BundleFilename, true, true);

        this.scrollView.gameObject.SetActive(false);

        var imagePreviewRect = imagePreview.GetComponent<RectTransform>();
        // Insets the preview 100 units from each side; the frame gets the same insets and reaches
        // 20 units higher.
        imagePreviewRect.offsetMin = new Vector2(100, 0);
        imagePreviewRect.offsetMax = new Vector2(-100, 0);

        var rect = imageFrame.GetComponent<RectTransform>();
        rect.offsetMin = new Vector2(100, 0);
        rect.offsetMax = new Vector2(-100, 20);

        this.scanHelper.SetActive(true);

        captureButton.gameObject.SetActive(true);
        // Shown but disabled until HandleOnMarkerFound sees the target marker.
        captureButton.GetComponent<Button>().interactable = false;
        
        // The preview is downloaded only on a local-network connection; on mobile data or offline
        // the image stays hidden and capture still works.
        if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            spinner.gameObject.SetActive(true);

            string filename = page.name + ".jpeg";
            // For example, page "p1" of book "b2" is requested as "/Minimaps/b2/" + "p1.jpeg".
            string filepath = "/Minimaps/" + page.BookId + "/";
            StartCoroutine(Utils.DownloadImage(filepath, filename, 
                (string path) =>
                {
                    // A 1x1 placeholder; LoadImage resizes it to the decoded image.
                    Texture2D texture = new Texture2D(1, 1);
                    
                    byte[] fileData = System.IO.File.ReadAllBytes(path);
                    texture.LoadImage(fileData);
                    
                    var textureRect = new Rect(0, 0, texture.width, texture.height);
                    // Uses the whole image, a centre pivot and 100 pixels per unit.
                    Sprite sprite = Sprite.Create(texture, textureRect, new Vector2(0.5f, 0.5f), 100.0f);

                    imagePreview.gameObject.SetActive(true);
                    imagePreview.sprite = sprite;
                    texture = null;
                    spinner.gameObject.SetActive(false);
                },
                () =>
                { 
                    // On failure only the spinner is hidden, and the preview stays inactive.
                    spinner.gameObject.SetActive(false);
                }));
        } 
    }

    

    private IEnumerator DowloadPagePreview()
    {
        yield break;
    }

    /// <summary>
    /// Button i is reused and reactivated while i is within the pool; beyond that, buttons[0] is
    /// cloned under the grid. With 6 pooled buttons and 8 items, two clones are added. A later call
    /// with 4 items hides indices 7 down to 4.
    /// </summary>
    void FillScrollButtonsWithData<T>(List<T> collection, System.Action<T, PreviewButton> onSelected, bool callEventsOnclick = true)
    {
        this.previewGrid.gameObject.SetActive(true);

        for (int i = 0; i < collection.Count; i++)
        {
            PreviewButton newButton = null;

            if (i < buttons.Count)
            {
                newButton = buttons[i];
                newButton.gameObject.SetActive(true);
            }
            else if (i >= buttons.Count)
            {
                
                newButton = Instantiate(buttons[0]);
                newButton.transform.SetParent(previewGrid.transform, false);
                buttons.Add(newButton);
            }

            var data = collection[i];

            Image img = newButton.PreviewImage;

            if (data.GetType() == typeof(SimpleColorBookDataBase))
            {
                var cb = data as SimpleColorBookDefinition;
                img.sprite = cb.Cover;
                newButton.name = cb.BookName;
                if (!Director.AppConfig.GetBookAvailability(cb.BookId))
                {
                    newButton.gameObject.SetActive(false);
                }

            }
            else if (data.GetType() == typeof(ColorPageDefinition))
            {
                var cp = data as ColorPageDefinition;
                img.sprite = cp.Preview;
                newButton.name = cp.name;
            }

            // Each mode clears the other action, so a reused button cannot keep a handler from an
            // earlier step. data and newButton are declared inside the loop, so each lambda
            // captures its own values.
            if (callEventsOnclick)
            {
                newButton.Vuetton.OnPointerDownAction = null;
                newButton.Vuetton.OnPointerClickAction = () => onSelected(data, newButton);


            }
            else
            {
                newButton.Vuetton.OnPointerClickAction = null;
                newButton.Vuetton.OnPointerDownAction = () => onSelected(data, newButton);
            }
        }

        // With an empty collection every pooled button is hidden.
        for (int p = buttons.Count - 1; p > collection.Count - 1; p--)
        {
            buttons[p].gameObject.SetActive(false);
            buttons[p].name = "unused";
        }


        // The scroll position and the grid's anchored y (-1000) are reset on every fill.
        this.scrollView.verticalNormalizedPosition = 0;

        var rt = this.previewGrid.GetComponent<RectTransform>();
        var at = rt.anchoredPosition3D;
        at.y = -1000f;
        rt.anchoredPosition3D = at;
    }


    /// <summary>
    /// Uses the same pooling as FillScrollButtonsWithData, but for simple book definitions. A book
    /// that AppConfig marks unavailable still takes its index, and its button is hidden.
    /// </summary>
    void FillScrollButtonsWithDataSimple(List<SimpleColorBookDefinition> collection, 
        System.Action<SimpleColorBookDefinition, PreviewButton> onSelected, bool callEventsOnclick = true)
    {
        this.previewGrid.gameObject.SetActive(true);

        for (int i = 0; i < collection.Count; i++)
        {
            var data = collection[i];

            PreviewButton newButton = null;
           
            if (i < buttons.Count)
            {
                newButton = buttons[i];
                newButton.gameObject.SetActive(true);
            }
            else if (i >= buttons.Count)
            {
                
                newButton = Instantiate(buttons[0]);
                newButton.transform.SetParent(previewGrid.transform, false);
                buttons.Add(newButton);
            }

   
            Image img = newButton.PreviewImage;

      
            img.sprite = data.Cover;
            newButton.name = data.BookName;
            if (!Director.AppConfig.GetBookAvailability(data.BookId))
            {
                newButton.gameObject.SetActive(false);
            }

            if(callEventsOnclick)
            {
                newButton.Vuetton.OnPointerDownAction = null;
                newButton.Vuetton.OnPointerClickAction = () => onSelected(data, newButton);


            }
            else
            {
                newButton.Vuetton.OnPointerClickAction = null;
                newButton.Vuetton.OnPointerDownAction = () => onSelected(data, newButton);
            }
        }


        for(int p = buttons.Count - 1; p > collection.Count - 1; p--)
        {
              buttons[p].gameObject.SetActive(false);
              buttons[p].name = "unused";
        }


        this.scrollView.verticalNormalizedPosition = 0;

        var rt = this.previewGrid.GetComponent<RectTransform>();
        var at = rt.anchoredPosition3D;
        at.y = -1000f;
        rt.anchoredPosition3D = at;
    }

    public void CaputreTexture()
    {
        Director.ARCamera.UpdateTracking();
        ModelsHolder.ResetCameraPosition();

        // The tracked object's scale is forced to 1 before TargetExtractor reads the marker.
        currentTrackedMarker.TrackedObject.transform.localScale = Vector3.one;

        var tex = TargetExtractor.Instance.ExtractTarget(currentTrackedMarker);

        // The page is looked up by the marker's NFTDataName. If none matches, an error is logged
        // and no model loads, but tracking is still reset and the popup still closes.
        ColorPageDefinition cp = Director.Instance.ColorBooksDatabase.GetPageByName(currentTrackedMarker.NFTDataName);
        if (cp != null)
        {
            playScreen.LoadModel(cp.BundleFilename, tex);
        }
        else
        {
            Debug.LogErrorFormat("There is no page with NFTData name {0}, from marker {1}", currentTrackedMarker.NFTDataName, currentTrackedMarker.name);
        }

        ResetTrackingToNormal();
       
        Close();
    }

    IEnumerator GetTexture()
    {
        yield return new WaitForEndOfFrame();
        extractedTexture = new Texture2D((int)imagePreview.rectTransform.rect.width, (int)imagePreview.rectTransform.rect.height, TextureFormat.RGB24, false);
        extractedTexture.ReadPixels(imagePreview.rectTransform.rect, 0, 0);
        extractedTexture.Apply();
    }

    /// <summary>
    /// Turns the play UI back on and subscribes all markers again, undoing PreviewPage's
    /// single-page subscription. It also turns marker updates and tracking back on and starts the
    /// failsafe wait. Both exits to the play screen call it, but Close alone does not.
    /// </summary>
    void ResetTrackingToNormal()
    {
        playScreen.ToggleUI(true);
        ARManager.Instance.SubscribeMarkersToARUpdate();
        playScreen.ToggleMarkerTrackerUpdate(true);
        ARManager.Instance.ToggleTracking(true);
        FindObjectOfType<FailsafeController>().WaitToShowFailsafe();
    }
}
