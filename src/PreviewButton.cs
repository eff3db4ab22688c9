/*
 * Holds serialized references to a Vuetton and two images for a preview button and exposes them as
 * properties. Only the preview image can be replaced from outside.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreviewButton : MonoBehaviour {
    [SerializeField] private Vuetton vuetton;
    [SerializeField] private Image previewImage;
    [SerializeField] private Image frame;

    public Image PreviewImage { get { return previewImage; } set { previewImage = value; } }

    public Vuetton Vuetton { get { return vuetton; } }
    public Image Frame { get { return frame; } }

    private void Start () {
        vuetton = vuetton ?? GetComponent<Vuetton>();
    }
}
