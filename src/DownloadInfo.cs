/*
 * Slides a download counter in while BundleManager reports bundles to download, showing progress
 * as current/total, and slides it out once the two counts match. Update polls the counts each
 * frame. Show and Hide return early if the panel is already in the wanted state. Hide clears
 * IsVisible before its slide starts, so the next frame already sees the panel as hidden.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DownloadInfo : MonoBehaviour
{
    [SerializeField]
    RectTransform rectTransform;

    [SerializeField]
    Text downloadStatus;

    [SerializeField]
    RectTransform content;

    float shownPositionX = -175F;
    /// <summary>
    /// Never assigned, so it is 0: the panel rests at x 0 when hidden and at -175 when shown.
    /// </summary>
    float hiddenPositionX;

    public bool IsVisible { get; protected set; }

    bool listenDownloads;

    void Start()
    {
        rectTransform.DOAnchorPos(new Vector2(hiddenPositionX, 0), 0);
        content.gameObject.SetActive(false);
        IsVisible = false;
    }

    void Update()
    {
        if (BundleManager.TotalBundlesToDownloadCount > 0 && !IsVisible)
        {
            Show();
        }

        if (IsVisible)
        {
            if (BundleManager.TotalBundlesToDownloadCount != 0)
            {
                this.downloadStatus.text = string.Format(
                    "{0}/{1}", BundleManager.CurrentBundlesDownloaded, BundleManager.TotalBundlesToDownloadCount);
            }

            // With a total of 0 the counts also match (0/0), so an empty queue hides the panel
            // without updating the text.
            if (BundleManager.CurrentBundlesDownloaded == BundleManager.TotalBundlesToDownloadCount)
            {
                Hide();
            }
        }
    }

    public void Show()
    {
        if (IsVisible)
        {
            return;
        }

        rectTransform.DOAnchorPos(new Vector2(hiddenPositionX, 0), 0);
        content.gameObject.SetActive(true);
        rectTransform.DOAnchorPosX(shownPositionX, 0.5F).SetEase(Ease.OutBack);


        IsVisible = true;
    }

    public void Hide()
    {
        if (!IsVisible)
        {
            return;
        }

        IsVisible = false;

        rectTransform.DOAnchorPosX(hiddenPositionX, 0.5F).SetEase(Ease.InBack).OnComplete(delegate
        {
            // Content is switched off only after the 0.5 s slide ends, so it stays visible while
            // moving out.
            content.gameObject.SetActive(false);
        });
    }
}
