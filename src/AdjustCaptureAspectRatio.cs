/*
 * Keeps an AspectRatioFitter matched to the displayed image's aspect ratio as the screen's aspect
 * ratio changes. A coroutine polls every 0.2 seconds and reconfigures the fitter only when the
 * screen ratio differs from the last one seen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdjustCaptureAspectRatio : MonoBehaviour
{
    [SerializeField]
    AspectRatioFitter aspectRatioFitter = null;
    [SerializeField]
    Image image = null;
    [SerializeField]
    RectTransform rectTransform = null;

    /// <summary>
    /// Starts at 0 so the first poll always differs and configures the fitter.
    /// </summary>
    private float screenAspectRatio = 0;
    private float imageAspectRatio = 0;
    private float tmpScreenAspectRatio = 1;

    void Start()
    {
        Debug.Log(image.sprite.texture.height + "x" + image.sprite.texture.width);
        StartCoroutine(AdjustAspectRatio());
    }

    IEnumerator AdjustAspectRatio()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            tmpScreenAspectRatio = (float)Screen.width / Screen.height;
            imageAspectRatio = (float)image.sprite.texture.width / image.sprite.texture.height;
            if (screenAspectRatio != tmpScreenAspectRatio)
            {
                screenAspectRatio = tmpScreenAspectRatio;
                Debug.Log("Screen: " + screenAspectRatio + "\tImage: " + imageAspectRatio);
                // If the screen is wider than the image, height drives width, otherwise width
                // drives height. Example: a 1080x1920 screen is 0.5625 and a 1920x1080 image is
                // about 1.78. The screen is narrower, so WidthControlsHeight is used.
                if (screenAspectRatio >= imageAspectRatio)
                {
                    aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
                }
                else
                {
                    aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
                }
                aspectRatioFitter.aspectRatio = imageAspectRatio;
            }
        }
    }


}
