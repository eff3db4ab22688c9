/*
 * Popup that previews a screenshot, lets the user pick a photo filter from a scroll of thumbnails,
 * and saves the result. A separate instance of screenshotWithEffectPrefab holds an Image and a
 * Camera. ApplyFilter copies the on-screen preview's sprite and material onto that Image, and
 * saving captures from that Camera. Saving waits for the camera-roll permission check, then shows
 * a message and closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PhotoResultsPopup : PopupView {

    [SerializeField] Vuetton saveButton;
    [SerializeField] Vuetton closeButton;

    [SerializeField] Image screenshotPreview;

    [SerializeField] GameObject addFilterPanel;

    [Header("Filters scroll")]
    [SerializeField] protected Transform filterButtonsScrollContent;
    [SerializeField] protected GameObject filterButton;
    [SerializeField] protected AddElementScroll addFilterScroll;

    [SerializeField] GameObject screenshotWithEffectPrefab;
    GameObject screenshotWithEffectInstance;
    Image screenshotWithEffectPreview;
    Camera screenshotWithEffectCamera;

    [SerializeField] Material defaultMaterial;
    public Material LastMaterial { get; set; }

    public Image ScreenshotPreview { get { return screenshotPreview; } }

    Component currentFilter = null;

	void Start () {
        saveButton.OnPointerClickAction = () => OnSaveButton();
        
        closeButton.OnPointerClickAction = () => Close();

        // Created here and destroyed in OnDestroy. ApplyFilter writes to
        // screenshotWithEffectPreview, so Start must run before the first ApplyFilter call.
        screenshotWithEffectInstance = Instantiate(screenshotWithEffectPrefab);
        screenshotWithEffectPreview = screenshotWithEffectInstance.GetComponentInChildren<Image>();
        screenshotWithEffectCamera = screenshotWithEffectInstance.GetComponentInChildren<Camera>();

	}

    void OnDestroy()
    {
        DestroyImmediate(screenshotWithEffectInstance);
        ScreenshotController.Instance.Clean();
    }

    protected override void OnShowFinished()
    {
        LoadFilterButtons();

        // Every showing starts unfiltered, with the effect image matching the plain preview.
        ApplyFilter(null);

        saveButton.GetComponent<Button>().interactable = true;

        base.OnShowFinished();
    }

    void OnSaveButton()
    {

        // SavePhoto runs as the callback and checks the permission flag itself, re-enabling the
        // button if permission was refused.
        NativePermissionChecker.instance.CameraRollCheck(SavePhoto);
    }



    void SavePhoto()
    {
        // Disabled so repeated taps can't start a second capture while this one is running.
        saveButton.GetComponent<Button>().interactable = false;
        if (NativePermissionChecker.instance.hasCameraRollPermission)
        {
            if (currentFilter == null)
            {

                ApplyFilter(null);

            }



            // The callback ignores the texture and only starts the message-and-close coroutine.
            ScreenshotController.Instance.TakeScreenshotFromCamera(screenshotWithEffectCamera, (Texture2D t) => StartCoroutine(NotifyAndClose()), true);

        }
        else
        {
            saveButton.GetComponent<Button>().interactable = true;
        }
    }

    public IEnumerator NotifyAndClose()
    {
        CanvasManager.PopupHolder.ShowMessage(Localization.GetText("IMAGE SAVED"), false);

        yield return new WaitForSeconds(1.5f);

        CanvasManager.PopupHolder.CloseMessage();


        Close();
    }

    public void ToggleFilterPanel(bool enabled)
    {
        addFilterPanel.SetActive(enabled);
    }

    private void LoadFilterButtons()
    {
        // Buttons are built only if the filter panel is already active when showing finishes.
        if (addFilterPanel.activeSelf)
        {


            AddElementScroll.ButtonData noFilterButton = new AddElementScroll.ButtonData(screenshotPreview.sprite, b => ApplyFilter(null), true, "noFilterButton");
            addFilterScroll.AddButton(noFilterButton);

            List<PhotoFilterDefinition> photoFiltersList = Director.FiltersDatabase.PhotoFilters;

            for (int i = 0; i < photoFiltersList.Count; i++)
            {
                PhotoFilterDefinition filter = photoFiltersList [i];
                var unlocked = true;
                var photoFilterButton = new AddElementScroll.ButtonData(screenshotPreview.sprite, b => ApplyFilter(filter.FilterObject), unlocked, filter.FilterId);
                // filter is declared inside the loop, so each button applies its own definition.
                // Each thumbnail then gets its own component of the effect's type, filled through
                // GetCopyOf, so it previews that filter.
                AddElementScrollButton button = addFilterScroll.AddButton(photoFilterButton);


                //Add filter effect to preview
                button.Preview.gameObject.AddComponent(filter.FilterObject.FilterEffect.GetType()).GetCopyOf(filter.FilterObject.FilterEffect);

            }

            addFilterScroll.ShowButtons();
        }
    }

    public void ApplyFilter(Filter filter)
    {
        if (filter == null)
        {
            if (currentFilter != null)
            {
                (currentFilter as Behaviour).enabled = false;
            }

            // Clearing disables the current effect component, restores the default material and
            // copies the plain look to the effect image.
            screenshotPreview.material = defaultMaterial;

            screenshotWithEffectPreview.sprite = screenshotPreview.sprite;
            screenshotWithEffectPreview.material = screenshotPreview.material;
            return;
        }


        // The current effect component is disabled first. If the new effect has the same type, the
        // lookup below finds that component and enables it again.
        if(currentFilter != null && currentFilter != filter.FilterEffect)
        {
            (currentFilter as Behaviour).enabled = false;
        }
        else if(currentFilter == filter)
        {
            return;
        }

        // Each effect type gets at most one component on the preview: an existing one is reused,
        // otherwise a new one is added. Its settings are then copied from the filter's effect.
        currentFilter = screenshotPreview.GetComponent(filter.FilterEffect.GetType()) ?? screenshotPreview.gameObject.AddComponent(filter.FilterEffect.GetType());
        (currentFilter as Behaviour).enabled = true;


        currentFilter.GetCopyOf(filter.FilterEffect);


        // Records the preview's material after the effect has been enabled and configured.
        LastMaterial = screenshotPreview.material;

        // Copied last so the saved capture matches what the preview shows now.
        screenshotWithEffectPreview.sprite = screenshotPreview.sprite;
        screenshotWithEffectPreview.material = screenshotPreview.material;
    }

    public void ToggleAddFilterPanel(bool enable)
    {
        addFilterPanel.SetActive(enable);
    }
}
