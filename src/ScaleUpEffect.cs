/*
 * Each time the object is enabled, it snaps to zero scale and then, after delay, grows to full
 * size with an exponential ease-out.
 */
using DG.Tweening;
using UnityEngine;

public class ScaleUpEffect : MonoBehaviour {
    [SerializeField] private float duration = .3f;
    [SerializeField] private float delay = .25f;
    private void OnEnable() {
        transform.localScale = new Vector3(0, 0, 0);
        transform.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutExpo).SetDelay(delay);
    }
}
