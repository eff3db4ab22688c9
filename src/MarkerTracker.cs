/*
 * Shows a hold-still counter when an AR marker is found and loads that marker's character once the
 * counter finishes. Found and lost handlers are attached while the component is enabled. A found
 * marker is ignored if the model limit is reached, the character or its unique model is already on
 * screen, or no bundle exists for its page. Otherwise the play UI is hidden and StartCounter fills
 * the counter over waitTime, extracts the marker texture and asks the play screen to load the
 * model. A lost marker stops the counter, and ResetCounter always restores the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class MarkerTracker : MonoBehaviour {
    [SerializeField]
    private PlayScreen playScreen;
    [SerializeField]
    GameObject content;
    [SerializeField]
    private Image background;
    [SerializeField]
    private Image corners;
    [SerializeField]
    private Image fill;
    [SerializeField]
    private Image border;

    bool countDown;
    [SerializeField]
    float animationTime = 0.5f;
    [SerializeField]
    float waitTime = 1.5f;

    private void Start()
    {
        // Falls back to a scene search when no PlayScreen is assigned in the inspector.
        playScreen = playScreen ?? FindObjectOfType<PlayScreen>();
    }

    private void OnEnable()
    {
        ToggleMarkerFoundEvents(true);
    }

    private void OnDisable()
    {
        ToggleMarkerFoundEvents(false);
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

    private void Update()
    {
        if (countDown)
        {
            // Adds 1/waitTime per second: with waitTime 1.5 the fill grows by about 0.67 a second
            // and reaches 1 after 1.5 seconds. Image clamps fillAmount at 1, so the equality check
            // below is reached.
            fill.fillAmount += (1 / waitTime) * Time.deltaTime;

            if (fill.fillAmount == 1)
            {
                ResetCounter();
            }
        }
    }
    #region Events handling

    private void HandleOnMarkerFound(ARMarker marker)
    {
        // An equality check, so this only blocks at exactly the limit.
        if (ModelsHolder.ModelsCount == ModelsHolder.MaxModels)
        {
            Debug.LogFormat("Max models reached. {0}/{1}", ModelsHolder.ModelsCount, ModelsHolder.MaxModels);
            return;
        }

        if (ModelsHolder.IsCharacterOnScreen(marker))
        {
            Debug.LogFormat("Character {0} already on screen.", marker.NFTDataName);
            return;
        }

        ColorPageDefinition colorPage = Director.Instance.ColorBooksDatabase.GetPageByName(marker.NFTDataName);
        if (colorPage == null || !ColorModelManager.Instance.DoesModelBundleExists(colorPage.BundleFilename))
        {
            Debug.LogFormat("Character bundle doesn't exists");
            return;
        }

        // An empty unique id means the page has no uniqueness rule.
        if (colorPage.UniqueModelId != string.Empty && ModelsHolder.IsCharacterWithUniqueIdOnScreen(colorPage.UniqueModelId))
        {
            Debug.LogFormat("There is already a model with unique id {0} on screen", colorPage.UniqueModelId);
            return;
        }

        // The UI stays hidden until ResetCounter, which every path through StartCounter and the
        // lost handler reaches.
        playScreen.ToggleUI(false);
        StartCoroutine(StartCounter(marker));
    }

    private void HandleOnMarkerLost(ARMarker marker)
    {
        // Cancels a pending StartCounter, so losing the marker before waitTime ends loads nothing.
        StopAllCoroutines();
        ResetCounter();
    }

    public void ResetCounter()
    {
        // Stops the looping bounce by its id, then snaps the corners back to scale 1 with a
        // zero-length tween.
        DOTween.Kill("HoldOnTrackEffectBounce");
        countDown = false;
        corners.gameObject.transform.DOScale(1f, 0);
        content.SetActive(false);
        playScreen.ToggleUI(true);
    }

    private IEnumerator StartCounter(ARMarker currentTrackedMarker)
    {
        if (currentTrackedMarker.TrackedObject.Tracked)
        {
            fill.fillAmount = 0;
            content.SetActive(true);

            // Casting a value in [0, 2.99) to int gives 0, 1 or 2, picking red, green or blue as
            // the strong channel.
            int colorChannel = (int)Random.Range(0f, 2.99f);
            float strong = 1f;
            float medium = 0.5f;
            float weak = 0.25f;
            float azarR = Random.Range(0.0f, 1.0f);
            float azarG = Random.Range(0.0f, 0.5f);
            Color c1, c2, c3;
            switch (colorChannel)
            {
                case 0:
                    // The other channels are random, and the border and background use half and a
                    // quarter of each value. For example, green with azarR 0.4 and azarG 0.2 gives
                    // (0.4,1,0.2), (0.2,0.5,0.1) and (0.1,0.25,0.05).
                    c1 = new Color(strong, azarR, azarG);
                    c2 = new Color(medium, azarR * medium, azarG * medium);
                    c3 = new Color(weak, azarR * weak, azarG * weak);
                    break;
                case 1:
                    c1 = new Color(azarR, strong, azarG);
                    c2 = new Color(azarR * medium, medium, azarG * medium);
                    c3 = new Color(azarR * weak, weak, azarG * weak);
                    break;
                default:
                    c1 = new Color(azarR, azarG, strong);
                    c2 = new Color(azarR * medium, azarG * medium, medium);
                    c3 = new Color(azarR * weak, azarG * weak, weak);
                    break;
            }
            fill.color = c1;
            border.color = c2;
            background.color = c3;

            // Loops forever between scale 1 and 0.9; the id lets ResetCounter kill it.
            corners.gameObject.transform.DOScale(0.9f, animationTime).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad).SetId("HoldOnTrackEffectBounce");
            countDown = true;
        }
        else
        {
            // If the tracked object is not marked as tracked, the counter is never shown and the
            // UI comes back at once.
            ResetCounter();
            yield break;
        }

        yield return new WaitForSeconds(waitTime);

        Director.ARCamera.UpdateTracking();
        // The camera is updated and reset before the extraction, so the texture is taken after the
        // tracking update.
        ModelsHolder.ResetCameraPosition(true);
        currentTrackedMarker.TrackedObject.transform.localScale = Vector3.one;

        Texture2D texture = TargetExtractor.Instance.ExtractTarget(currentTrackedMarker);
        
		// Load the character!
        ColorPageDefinition page = Director.Instance.ColorBooksDatabase.GetPageByName(currentTrackedMarker.NFTDataName);
        if (page != null)
        {
            playScreen.LoadModel(page.BundleFilename, texture, true);
        }
        else
        {
            Debug.LogErrorFormat("There is no page with NFTData name {0}, from marker {1}", currentTrackedMarker.NFTDataName, currentTrackedMarker.name);
        }

        ResetCounter();
    }
    #endregion
}
