/*
 * Fades a full-screen image in or out and, once the fade ends, optionally loads a scene. Awake
 * fixes the direction from the active scene's name: one scene starts clear and fades toward
 * opaque, another starts opaque and fades to clear. Any other scene keeps the default target of
 * zero. MoveToScene ignores calls while a fade is running, shows the image and starts the
 * coroutine, which steps alpha each frame and stops at a cutoff.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FadeSceneTransition : MonoBehaviour {
    private Image imgVisuals;

    public bool inTransition;
    private string currentSceneName;
    private float sceneTransitionTargetAlpha;
    private float transitionAlphaCutOff;
    public float sceneTransitionSpeed = 2.0f;

    /// <summary>
    /// Setting the alpha also hides the image and picks the fade: an alpha of 0 targets 1, and any
    /// other value targets 0.
    /// </summary>
    private float ImageVisualAlpha {
        set {
            var tempColor = imgVisuals.color;
            tempColor.a = value;
            imgVisuals.color = tempColor;
            imgVisuals.enabled = false;
            if (value == 0.0f) {
                sceneTransitionTargetAlpha = 1.0f;
                transitionAlphaCutOff = 0.969f; // cutoff value when fading to black
            } else {
                sceneTransitionTargetAlpha = 0.0f;
                transitionAlphaCutOff = 0.31f; // cutoff value when fading in from black
            }
        }
    }


    private void Awake() {
        imgVisuals = GetComponent<Image>();

        if (SceneManager.GetActiveScene().name == "ABDLDecomp")
        {
            ImageVisualAlpha = 0.0f;
        }
        else if (SceneManager.GetActiveScene ().name == "ABLoader")
        {
            ImageVisualAlpha = 1.0f;
        }

    }

    public void MoveToScene(string sceneName) {
        if (inTransition) {
            return;
        }
        imgVisuals.enabled = true;
        inTransition = true;
        currentSceneName = sceneName;
        StartCoroutine(DoTransition());
    }

    IEnumerator DoTransition() {
        Color tempColor = imgVisuals.color;
        // At speed 2 and 60 frames a second, alpha moves about 0.033 per frame. Fading from 1, it
        // stops after about 21 frames, once alpha reaches 0.31 or lower, and then snaps to the
        // target.
        float fadeDir = sceneTransitionTargetAlpha == 1.0f ? 1.0f : -1.0f;

        while (true) {
            tempColor.a += Time.deltaTime * sceneTransitionSpeed * fadeDir;
            imgVisuals.color = tempColor;

            if (fadeDir == -1.0f) {
                if (tempColor.a <= transitionAlphaCutOff) {
                    tempColor.a = sceneTransitionTargetAlpha;
                    break;
                }
            } else {
                if (tempColor.a >= transitionAlphaCutOff) {
                    tempColor.a = sceneTransitionTargetAlpha;
                    break;
                }
            }
            yield return null;
        }
        imgVisuals.color = tempColor;
        inTransition = false;
        // With no scene name the image is hidden after the fade. With a name the scene loads and
        // the image stays shown.
        if (!string.IsNullOrEmpty(currentSceneName)) {
            SceneManager.LoadScene(currentSceneName);
        } else {
            imgVisuals.enabled = false;
        }
    }
}
