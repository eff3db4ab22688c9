/*
 * A button that shows a saved character's preview. It counts as unlocked only when it is given
 * model data. Initialize sets the preview and dims it to half alpha when the data is null.
 * LoadPlayScreenWithModel opens the play view with that model and does nothing while the button is
 * locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class SavedCharacterButton : MonoBehaviour {
    [SerializeField] private Vuetton vuetton;
    [SerializeField] private Image previewImage;
    private SavedColorModelData modelData;

    public Vuetton Vuetton {
        get { return vuetton; }
        set { vuetton = value; }
    }

    public SavedColorModelData ModelData {
        get { return modelData; }
    }

    public bool IsUnlocked {
        get { return modelData != null; }
    }

    public Image PreviewImage {
        get { return previewImage; }
    }

    public void Initialize(SavedColorModelData modelData, Sprite preview) {
        this.modelData = modelData;
        previewImage.sprite = preview;
        if (this.modelData != null) {
            previewImage.color = Color.white;
        } else {
            previewImage.color = new Color(Color.white.r, Color.white.g, Color.white.b, .5f);
        }
    }

    public void LoadPlayScreenWithModel() {
        if (modelData == null) {
            return;
        }
        // The cast gives null if the loaded view is not a PlayScreen, and the next line then
        // throws.
        PlayScreen playScreen = CanvasManager.LoadView(Views.Play, null) as PlayScreen;
        playScreen.LoadSavedModel(modelData);
    }
}
