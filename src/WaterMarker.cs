/*
 * Once the AR controller reports it is running, stretches this RectTransform over the area the AR
 * camera draws into and zeroes its offsets, scale and depth.
 */
using System.Collections;
using UnityEngine;

public class WaterMarker : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(InitializeWaterMark());
    }

    IEnumerator InitializeWaterMark()
    {
        // Checks once a second rather than every frame.
        while (!ARController.Instance.Running)
        {
            yield return new WaitForSeconds(1f);
        }

        RectTransform watermark = GetComponent<RectTransform>();
        Rect cameraProjectingRect = Director.ARCamera.GetComponent<Camera>().rect;

        float maxX = cameraProjectingRect.width + cameraProjectingRect.x;
        float maxY = cameraProjectingRect.height + cameraProjectingRect.y;

        // The anchors mirror the camera viewport. A rect with x 0.1 and width 0.8 gives maxX 0.9
        // and anchorMin.x 0.1, so the watermark spans the same centred region.
        watermark.anchorMax = new Vector2(maxX, maxY);
        watermark.anchorMin = new Vector2(1 - maxX, 1 - maxY);
        watermark.offsetMax = watermark.offsetMin = Vector2.zero;
        watermark.localScale = Vector3.one;
        watermark.localPosition = new Vector3(watermark.localPosition.x, watermark.localPosition.y, 0);

        yield return null;
    }
}
