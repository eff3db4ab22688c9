/*
 * After a 0.3 s delay that ignores time scale, sets this object's height to the sum of the two
 * text areas' heights and the logo's height, keeping its width. This repeats on every enable.
 */
using DG.Tweening;
using UnityEngine;

public class DynamicTextTool : MonoBehaviour
{
    public RectTransform FirstTextLoc;

    public RectTransform logo;

    public RectTransform SecondTextLoc;

    void OnEnable()
    {
        DOVirtual.DelayedCall(0.3f, () =>
        {
            float totalHeight = FirstTextLoc.rect.height + logo.rect.height + SecondTextLoc.rect.height;
            RectTransform ownRect = GetComponent<RectTransform>();
            ownRect.sizeDelta = new Vector2(ownRect.sizeDelta.x, totalHeight);
        }, true);
    }
}
