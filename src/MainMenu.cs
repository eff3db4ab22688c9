/*
 * Runs a six-page horizontal carousel of backgrounds. The left and right buttons step
 * currentPosition by one, and goToIP slides the background strip and cross-fades each button's
 * per-page image. The play button waits 0.2 s and then loads the SelectIpAndDraw scene.
 * TestBundles swaps the background and button canvases for the bundle canvas.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    [SerializeField]
    private RectTransform backgroundsPortrait;
    [SerializeField]
    private RectTransform backgroundsLandscape;
    [SerializeField]
    private GameObject CanvasBackgrounds;
    [SerializeField]
    private GameObject CanvasButtons;
    [SerializeField]
    private GameObject CanvasBundle;
    [SerializeField]    private Button leftButton;
    [SerializeField]    private Button rightButton;
    [SerializeField]    private Button playButton;

    [SerializeField]    private Image[] leftButtonImages;
    [SerializeField]    private Image[] playButtonImages;
    [SerializeField]    private Image[] rightButtonImages;

    private float movementSpeed = 0.3f;
    private float fadeOutInSpeed = 0.3f;
    private float initialX;
    /// <summary>
    /// Page index in the range 0 to 5. Each image array is indexed by it.
    /// </summary>
    [SerializeField]    private int currentPosition;
    /// <summary>
    /// Has six members, matching the 0 to 5 range that goToIP accepts.
    /// </summary>
    enum IPs
    {
        Zombies,
        MythCreatures,
        DC,
        Marvel,
        Skylanders,
        Frozen
    }

    private AspectRatio aspectRatio;
    [SerializeField]    private BundleManager BC;


    // Use this for initialization
    void Start()
    {
        // Integer division gives at least 1 only when height is at least width, so a square screen
        // counts as Portrait.
        aspectRatio = ((Screen.height / Screen.width) >= 1 ? AspectRatio.Portrait : AspectRatio.Landscape);
        // Page offsets are measured from this starting x.
        initialX = (aspectRatio == AspectRatio.Portrait ? backgroundsPortrait.position.x : backgroundsLandscape.position.x);
        leftButton.onClick.AddListener(() => goToIP(currentPosition - 1));
        rightButton.onClick.AddListener(() => goToIP(currentPosition + 1));
        
        playButton.onClick.AddListener(() => StartCoroutine(GoToScene()));

        // Has no effect if the serialized currentPosition is already 0, because goToIP ignores the
        // current index.
        goToIP(0);
    }

    /// <summary>
    /// Waits 0.2 s before loading the scene.
    /// </summary>
    System.Collections.IEnumerator GoToScene() {
        yield return new WaitForSeconds(0.2f);

        UnityEngine.SceneManagement.SceneManager.LoadScene("SelectIpAndDraw");
    }

    private void goToIP(int index)
    {
        // Out-of-range indices and the current page are ignored, so pressing left on page 0 or
        // right on page 5 does nothing.
        if (index != currentPosition && index >=0 && index < 6) {          
            
            // The outgoing page's images are set to opaque white before they fade to 0, so each
            // fade starts from full alpha.
            var leftButtonImage = leftButtonImages[currentPosition];
             var color = new Color(1, 1, 1, 1);
             rightButtonImages[currentPosition].color = color;
                leftButtonImage.color = color;

            playButtonImages[currentPosition].DOFade (0, fadeOutInSpeed);
            playButtonImages[index].DOFade (1, fadeOutInSpeed);
            
            leftButtonImages[currentPosition].DOFade (0, fadeOutInSpeed);

            // On the first page the left image settles at 0.4 alpha, dimmed because there is no
            // page to the left.
            if(index==0){
                leftButtonImages[index].DOFade (0.4f, fadeOutInSpeed);
            }else{
                leftButtonImages[index].DOFade (1, fadeOutInSpeed);
            }
            rightButtonImages[currentPosition].DOFade (0, fadeOutInSpeed);

            // On the last page the right image settles at 0.4 alpha, for the same reason.
            if(index==5){
                rightButtonImages[index].DOFade (0.4f, fadeOutInSpeed);
            }else{
                rightButtonImages[index].DOFade (1, fadeOutInSpeed);
            }

            // The portrait strip moves by one screen height per page, so page 2 lands at initialX
            // - 2 * Screen.height. The landscape strip moves by a sixth of its width per page:
            // with a width of 6000, page 2 lands at initialX - 2000.
            if (backgroundsPortrait.gameObject.activeSelf) {
                backgroundsPortrait.DOMoveX(-index * Screen.height + initialX, movementSpeed);
            } else {
                // Set to Landscape.
                backgroundsLandscape.DOMoveX(-index * backgroundsLandscape.sizeDelta.x / 6 + initialX, movementSpeed);
            }
            currentPosition = index;
        }
    }

    // To Test Partycles
    public void __TestParticles() {
        // Enables AR before loading the particle test scene.
        Director.ToggleAR(true);
        SceneManager.LoadScene("NorthernLightsTest");
    }

    /// <summary>
    /// Passing true shows only the bundle canvas. Passing false restores the background and button
    /// canvases.
    /// </summary>
    public void TestBundles(bool activate){
        CanvasBackgrounds.SetActive(!activate);
        CanvasButtons.SetActive(!activate);
        CanvasBundle.SetActive(activate);
    }
}

/// <summary>
/// Used by MainMenu to choose which background strip supplies initialX.
/// </summary>
public enum AspectRatio { Portrait, Landscape }
