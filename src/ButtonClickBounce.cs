/*
 * Shrinks the object to 95% of its scale and back, 0.15 s each way, when BounceAnimation is
 * called. Calls made while a bounce is running are ignored.
 */
using UnityEngine;
using DG.Tweening;

public class ButtonClickBounce : MonoBehaviour
{
    private bool isBouncing = false;

    public void BounceAnimation()
    {
        if(!isBouncing)
        {
            isBouncing = true; // avoids double click events
            gameObject.transform.DOScale(transform.localScale*.95f, .15f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear).OnComplete(()=> { isBouncing = false; });
        }
    }
}
