/*
 * Starts up to three endless yoyo tweens on Start: scale to the given factor, anchored position to
 * (posX, posY), and z rotation to the given angle. Each runs only when its duration is positive,
 * so a duration of 0 turns that motion off.
 */
using DG.Tweening;
using UnityEngine;

public class EffectsFTUE : MonoBehaviour
{
    [SerializeField]
    float scale;

    [SerializeField]
    float scaleSeconds;

    [SerializeField]
    float posX;

    [SerializeField]
    float posY;

    [SerializeField]
    float posSeconds;

    [SerializeField]
    float rotation;

    [SerializeField]
    float rotationSeconds;

    void Start()
    {
        if (this.scaleSeconds > 0)
        {
            // z scale stays 1, so only the flat x and y size pulses.
            transform.DOScale(new Vector3(scale, scale, 1f), scaleSeconds).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        }

        if (this.posSeconds > 0)
        {
            transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(posX, posY), posSeconds).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuart);
        }

        if (this.rotationSeconds > 0)
        {
            transform.DOLocalRotate(new Vector3(0, 0, rotation), rotationSeconds).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        }
    }
}
