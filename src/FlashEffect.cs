/*
 * Shows a full-screen flash over the canvas that fades out and is then destroyed, after which an
 * optional callback runs. Trigger reuses a FlashEffect already under the canvas, even an inactive
 * one, or else loads and instantiates a prefab from Resources.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class FlashEffect : MonoBehaviour
{
    [SerializeField] CanvasGroup canvasGroup;

    static FlashEffect prefab;
    static FlashEffect instance;

    private void Start()
    {
        canvasGroup = canvasGroup ?? GetComponent<CanvasGroup>();
    }

    public static void Trigger(Action onComplete = null)
    {
        instance = instance ?? CanvasManager.Instance.GetComponentInChildren<FlashEffect>(true);

        if(instance == null)
        {
            prefab = prefab ?? Resources.Load<FlashEffect>("Prefabs/ScreenshotAndEffects/FlashEffect");

            // Without a prefab the callback still runs at once, so callers waiting on it carry on.
            if(prefab == null)
            {
                if(onComplete != null)
                    onComplete();
                
                Debug.LogWarning("Flash effect prefab not found");
                return;
            }

            instance = Instantiate(prefab);
        }

        instance.transform.SetParent(CanvasManager.Instance.transform, false);
        instance.gameObject.SetActive(true);
        instance.canvasGroup.alpha = 1f;
        instance.canvasGroup.blocksRaycasts = true;
        instance.canvasGroup.ignoreParentGroups = true;
		
        // The flash blocks input while it fades from 1 to 0 over 0.9 seconds.
        instance.canvasGroup.DOFade(0f, .9f).OnComplete(() =>
        {
            instance.canvasGroup.blocksRaycasts = false;
            DestroyImmediate(instance.gameObject);

            if(onComplete != null)
                onComplete();
        });
    }
}
