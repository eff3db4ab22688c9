/*
 * Animates a progress bar by pulling the right edge of a mask in from the container's width
 * according to progress, while sliding a fill element leftwards every frame for a moving look.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingProgressBar : MonoBehaviour
{
    [SerializeField]
    private RectTransform fillMaskRT;
    [SerializeField]
    private Image fillElementImage;
    [SerializeField]
    private RectTransform fillElementRT;

    [SerializeField, Range(0f, 1f)]
    private float fillBarProgress;

    private RectTransform rt;
    private float containerWidth;
    private float movementSpeed = 100f;

    public float FillBarProgress
    {
        get { return fillBarProgress; }
        // Takes a percentage and stores a clamped fraction: 50 becomes 0.5, and 150 becomes 1.
        set { fillBarProgress = Mathf.Max(0f, Mathf.Min(1f, value / 100f)); }
    }

    private void Start()
    {
        rt = GetComponent<RectTransform>();
        containerWidth = rt.rect.width;
        // Starts just above zero, so the mask initially covers almost the whole width.
        fillBarProgress = 0.001f;
    }

    private void Update()
    {
        // With a 400-unit container and progress 0.25, offsetMax.x becomes -300, leaving the left
        // quarter visible.
        fillMaskRT.offsetMax = new Vector2(-(containerWidth * (1f - FillBarProgress)), fillMaskRT.offsetMax.y);
        fillElementRT.offsetMin -= new Vector2(Time.deltaTime * movementSpeed, 0);
    }
}
