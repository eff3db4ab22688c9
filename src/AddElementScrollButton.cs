/*
 * One entry of the add-element scroll: it shows a preview image inside a frame, passes clicks from
 * its Vuetton to a callback, and uses its GameObject name as the id that AddElementScroll looks
 * up.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddElementScrollButton : MonoBehaviour {

    [SerializeField]
    RectTransform rectTransform;
    public RectTransform RectTransform { get { return rectTransform; } }

    [SerializeField]
    Mask mask;

    [SerializeField]
    Image preview;
    public Image Preview { get { return preview; } }

    [SerializeField]
    Image frame;

    [SerializeField]
    Vuetton vuetton;

    /// <summary>
    /// Renaming the GameObject changes the id, which is how parked buttons stop matching.
    /// </summary>
    public string ButtonId { get { return name; } set { name = value; } }
    public bool Highlighted { get; protected set; }

    public bool Interactable
    {
        get
        {
            return vuetton.GetComponent<Button>().interactable;
        }
        set
        {
            mask.showMaskGraphic = value;
        }
    }

    public void Initialize(Sprite preview, System.Action<AddElementScrollButton> onClick, string buttonId, Color32 backgroundColor = default(Color32))
    {
        // A null sprite keeps the current one, so data built from only an id leaves the preview
        // image unchanged.
        this.preview.sprite = preview ?? this.preview.sprite;
        this.preview.color = backgroundColor;

         vuetton.OnPointerClickAction = () => onClick(this);

        name = buttonId;
    }

    public void Highlight(bool highlight)
    {
        frame.color = highlight ? Color.yellow : Color.white;
        // HighlightButton reads this flag to decide whether a click toggles the highlight off.
        Highlighted = highlight;
    }
}
