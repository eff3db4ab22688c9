/*
 * Pops up with a scale-and-fade animation, then closes itself after timeToClose seconds, or
 * earlier when the panel is tapped. Message and Cover expose the text and image for the caller to
 * fill in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class UnlockBookPopup : PopupView {

	[SerializeField]
	Text message;

	[SerializeField]
	Image cover;

    [SerializeField]
    Button panel;

    [SerializeField]
    float timeToClose = 5f;

    float offset = 400;
    
    float animDuration = .5f;

    public Text Message { get { return message; } }
	public Image Cover  { get { return cover; } }



    void Start()
    {
        panel.onClick.AddListener(() => 
        {
            Close();
        });
    }

    /// <summary>
    /// Alpha and scale are reset first so each showing starts invisible. The elastic scale and the
    /// fade both last animDuration, but only the fade is awaited before OnShowFinished.
    /// </summary>
    protected override IEnumerator ShowAnimation()
    {
        canvasGroup.alpha = 0f;

        transform.DOScale(Vector3.zero, 0f);
        transform.DOScale(Vector3.one, animDuration).SetEase(Ease.OutElastic);

        yield return canvasGroup.DOFade(1f, animDuration).WaitForCompletion();

        OnShowFinished();
    }
    protected override void OnShowFinished()
    {
        base.OnShowFinished();

        // The auto-close countdown starts only once the show animation has ended, so with the
        // default of 5 the popup closes about 5 seconds after it finished appearing.
        StartCoroutine(CloseDelayed(timeToClose));
    }


    protected override IEnumerator CloseAnimation()
    {
        yield return transform.DOScale(Vector3.zero, animDuration).SetEase(Ease.InQuint).WaitForCompletion();

        OnCloseFinished();
    }

    IEnumerator CloseDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);

        Close();
    }
}
