/*
 * Hands newly loaded models to two CharacterGizmo slots and shows or hides their gizmo images.
 * Init fills the first slot unless it already holds a model, in which case it fills the second. In
 * either case it wires in the AR camera, shows the image and calls the gizmo's Init. Both images
 * start hidden.
 */
using UnityEngine;

public class ModelSetter : MonoBehaviour {

    public CharacterGizmo gizmoCharacter;
    public CharacterGizmo gizmoCharacterSecondModel;

    private void Start() {
        SetAlpha(false);
    }

    public void Init(GameObject trackedObject, Texture2D textureExtracted) {
        if (gizmoCharacter.model3d != null) {
            gizmoCharacterSecondModel.model3d = trackedObject;
            gizmoCharacterSecondModel.texture = textureExtracted;
            gizmoCharacterSecondModel.camera = Director.ARCamera.GetComponent<Camera>();
            SetAlpha(true, gizmoCharacterSecondModel);
            gizmoCharacterSecondModel.Init();
        }
        else {
            gizmoCharacter.model3d = trackedObject;
            gizmoCharacter.texture = textureExtracted;
            gizmoCharacter.camera = Director.ARCamera.GetComponent<Camera>();
            SetAlpha(true, gizmoCharacter);
            gizmoCharacter.Init();
        }
    }
    /// <summary>
    /// With no gizmo given, the call recurses for both slots. When hideFromMenu is true, only
    /// gizmos that have a texture change; when false, the given gizmo always changes.
    /// </summary>
    public void SetAlpha(bool alphaOn, CharacterGizmo gizmo = null, bool hideFromMenu = false) {
        if (gizmo != null) {
            if ((gizmo.texture != null && hideFromMenu) || !hideFromMenu)
                gizmo.gizmoImage.gameObject.SetActive(alphaOn);
        }
        else {
            SetAlpha(alphaOn, gizmoCharacter, hideFromMenu);
            SetAlpha(alphaOn, gizmoCharacterSecondModel, hideFromMenu);

        }
    }
}
