/*
 * Help popup whose pages fade in on enable and whose content is resized to fit the screen shape.
 * OnEnable saves the parent RectTransform's offsets and, in landscape, zeroes them and shrinks the
 * content to 0.8. Start then polls ChangeContentSizes every 0.3 seconds, so a rotation switches
 * between that layout and the saved offsets with a 1.5 scale.
 */
using UnityEngine;

using DG.Tweening;


public class HelpPopup : PopupView
{
    [SerializeField] Vuetton closeButton;

    [SerializeField] private RectTransform rt_HelpContent;
    Vector2 v2_ScrollviewOffsetMin;
    Vector2 v2_ScrollviewOffsetMax;

    private CanvasGroup[] instructionPages;
    private void Start()
    {
        closeButton.OnPointerClickAction = () =>
        {
            this.Close();
        };

        InvokeRepeating("ChangeContentSizes", 0.0f, 0.3f);

    }

    void OnEnable()
    {
        // The CanvasGroup lookup runs once; later enables reuse the cached array.
        instructionPages = instructionPages ?? GetComponentsInChildren<CanvasGroup>();
        foreach (CanvasGroup page in instructionPages)
        {
            page.alpha = 0;
            page.DOFade(1.0f, 1f);
        }
        Debug.LogError("Size: " + Screen.width + "x" + Screen.height);

        // Saved before any change so the portrait branch can restore them.
        v2_ScrollviewOffsetMax = rt_HelpContent.parent.GetComponent<RectTransform>().offsetMax;
        v2_ScrollviewOffsetMin = rt_HelpContent.parent.GetComponent<RectTransform>().offsetMin;
        if (Screen.width > Screen.height)
        {
            rt_HelpContent.parent.GetComponent<RectTransform>().offsetMin = Vector2.zero;
            rt_HelpContent.parent.GetComponent<RectTransform>().offsetMax = Vector2.zero;

            rt_HelpContent.localScale = new Vector3(0.8f, 0.8f, 1f);
        }
    }

    void ChangeContentSizes()
    {
        if (Screen.width > Screen.height)
        {
            rt_HelpContent.parent.GetComponent<RectTransform>().offsetMin = Vector2.zero;
            rt_HelpContent.parent.GetComponent<RectTransform>().offsetMax = Vector2.zero;

            rt_HelpContent.localScale = new Vector3(0.8f, 0.8f, 1f);
        }
        else
        {
            // Checking the scale makes the portrait branch apply once per switch instead of on
            // every poll.
            if (rt_HelpContent.localScale.x != 1.5f)
            {
                rt_HelpContent.parent.GetComponent<RectTransform>().offsetMin = v2_ScrollviewOffsetMin;
                rt_HelpContent.parent.GetComponent<RectTransform>().offsetMax = v2_ScrollviewOffsetMax;

                rt_HelpContent.localScale = new Vector3(1.5f, 1.5f, 1f);
            }
        }
    }

    void OnDisable()
    {
    }
}
