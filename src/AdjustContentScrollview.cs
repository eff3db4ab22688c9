/*
 * Holds spacing and orientation fields for a scroll view's content, and runs in edit mode too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class AdjustContentScrollview : MonoBehaviour {
    List<GameObject> contentElements = null;
    float contentHeight = 0f;
    int numberOfChildren = 0;
    [SerializeField]
    float spacing = 10;
    bool isPortrait = true;
    float lastAspectRatio = 0.0f;
}
