/*
 * Hides a UI element at zero scale in Awake, then grows it to unit scale over scaleTime with
 * OutExpo easing, delayTime seconds after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


public class EffectScaleUp : MonoBehaviour {

    [SerializeField]
    private float delayTime;

    private RectTransform rectTransform;
    [SerializeField]
    private float scaleTime = 0.5f;

    //*
    //* *	// Unity Methods
    //* *	// -----------------------------------------
    //*/ 
    void Awake () {
        rectTransform = GetComponent<RectTransform>();

        rectTransform.DOScale(new Vector3(0, 0, 1), 0);
    }
    void Start()
    {
        StartCoroutine(ScaleUp());
    }

    IEnumerator ScaleUp ()
    {
        yield return new WaitForSeconds(delayTime);
        // The target is always (1, 1, 1), whatever scale the element was given in the editor.
        rectTransform.DOScale(new Vector3(1, 1, 1), scaleTime).SetEase(Ease.OutExpo);
    }
}
