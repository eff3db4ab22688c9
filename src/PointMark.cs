/*
 * Repeats a fill-and-fade pulse on an Image after the serialized delay: alpha snaps to 1, the fill
 * goes from 0 to 1 over one second, then the image fades out over the next second, and that fade's
 * completion starts the next cycle.
 */
using DG.Tweening;

using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class PointMark : MonoBehaviour
{
    [SerializeField]
    private float delay;

    private Image image;

    private void Start()
    {
        image = GetComponent<Image>();
        StartCoroutine(this.EjecuteEffectCoroutine());
    }

    private IEnumerator EjecuteEffectCoroutine()
    {
        yield return new WaitForSeconds(this.delay);
        this.EjecuteEffect();
    }

    private void EjecuteEffect()
    {
        this.image.fillAmount = 0f;

        this.image.DOFade(1f, 0f);
        this.image.DOFillAmount(1f, 1f);
        this.image.DOFade(0f, 1f).SetDelay(1f).OnComplete(() => this.EjecuteEffect());
    }
}
