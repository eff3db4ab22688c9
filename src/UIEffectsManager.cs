/*
 * Plays one tween, chosen in the Inspector, when the object starts: an endless pulse or a
 * one-second rise into place.
 */
using UnityEngine;
using DG.Tweening;

public class UIEffectsManager : MonoBehaviour {

    public enum UIEffect
    {
        Pumping,
        ComeInFromTop,
    }
    [SerializeField] 
    AnimationCurve curve;
    [SerializeField]
    UIEffect effect;
	void Start () {

        switch(effect)
        {
            case UIEffect.Pumping:
                // Scales to 0.9 on every axis and back forever (-1 loops, yoyo), with timing
                // shaped by the curve.
                this.transform.DOScale(0.9f, 0.5f).SetEase(curve).SetLoops(-1, LoopType.Yoyo);
                break;
            case UIEffect.ComeInFromTop:
                Vector3 finalPosition = this.transform.localPosition;
                // Starts 500 below in local units and moves back to the original local position.
                this.transform.localPosition -= new Vector3(0, 500, 0);
                this.transform.DOLocalMove(finalPosition, 1.0f).SetEase(Ease.InOutExpo);
                break;
        }
        
    }
	
	
}
