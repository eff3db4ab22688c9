/*
 * Plays an entrance on Start. The element snaps to the (distanceX, distanceY) anchored position,
 * then after delay seconds slides back over time seconds to where it sat when Awake ran.
 */
using DG.Tweening;
using UnityEngine;

public class EffectMove : MonoBehaviour
{
    [SerializeField]
    float distanceX;

    [SerializeField]
    float distanceY;

    float originalX;

    float originalY;

    [SerializeField]
    float time = 0.5f;

    [SerializeField]
    float delay = 1f;

    /// <summary>
    /// Awake runs before Start, so the original position is read before the snap moves it.
    /// </summary>
    void Awake()
    {
        this.originalX = GetComponent<RectTransform>().anchoredPosition.x;
        this.originalY = GetComponent<RectTransform>().anchoredPosition.y;
    }
    void Start()
    {
        GetComponent<RectTransform>().DOAnchorPos(new Vector2(distanceX, distanceY), 0).OnComplete(() =>
         {
             GetComponent<RectTransform>().DOAnchorPos(new Vector2(originalX, originalY), time).SetDelay(delay);
         });
    }
}
