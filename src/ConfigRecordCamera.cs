/*
 * Sets this camera and a child camera up for recording the AR view, then undoes the setup.
 * ConfigCamera saves each camera's rect, clip planes and depth, clears both to black and sets the
 * camera pose by the last screen orientation. It then attaches under this camera either the live
 * video quad or a background quad showing the current background sprite, together with a
 * watermark, sized by the video texture's aspect ratio. resetVideoTransform restores the values
 * that were saved, so it relies on ConfigCamera having run first, since that call assigns cam and
 * videoSourceGO.
 */
using UnityEngine;

public class ConfigRecordCamera : MonoBehaviour
{
    float screenWidth, screenHeight;

    /// <summary>
    /// The aspect ratio is width divided by height; for example, 1280 / 720 gives about 1.78.
    /// </summary>
    float videoTextureWidth, videoTextureHeight, videoTextureAspectRatio;

    float viewPortPosition;

    float viewPortSize;

    /// <summary>
    /// The previous camera settings are kept here for resetVideoTransform to restore.
    /// </summary>
    float prevCamDepth;

    Rect prevCamRect, prevChildCamRect;

    float prevCamNCP, prevCamFCP, prevChildCamNCP, prevChildCamFCP;

    /// <summary>
    /// The recording uses a narrow 0.01 to 10 clip range, and a depth of 10 puts the child camera
    /// at 9.
    /// </summary>
    private static float nearClipPlaneCam = 0.01f;

    private static float farClipPlaneCam = 10;

    private static float videoSourceScaleZ = 0.01f;

    private static float cameraDepth = 10;

    GameObject videoSourceGO;

    Camera cam;

    [SerializeField]
    Camera childCam;

    /// <summary>
    /// The live video quad's world position, rotation and local scale are saved before it is
    /// reparented.
    /// </summary>
    Vector3 prevVidSrcPos, prevVidSrcRot, prevVidSrcScale;

    public GameObject androidBG;

    public GameObject androidWatermark;

    /// <summary>
    /// Records that a landscape setup enlarged the models, so that the reset shrinks them only in
    /// that case.
    /// </summary>
    bool modelsUpscaled;

    public void ConfigCamera()
    {
        cam = GetComponent<Camera>();

        CameraClearFlags prevCamCCF = cam.clearFlags;

        CameraClearFlags prevChildCamCCF = childCam.clearFlags;

        Color prevCamBkgColor = cam.backgroundColor;

        Color prevChildCamBkgColor = childCam.backgroundColor;

        // Solid black clearing leaves every area outside the quad black in the recording.
        cam.clearFlags = childCam.clearFlags = CameraClearFlags.SolidColor;

        cam.backgroundColor = childCam.backgroundColor = Color.black;

        prevCamRect = cam.rect;

        prevChildCamRect = childCam.rect;

        prevCamNCP = cam.nearClipPlane;

        prevCamFCP = cam.farClipPlane;

        prevChildCamNCP = childCam.nearClipPlane;

        prevChildCamFCP = childCam.farClipPlane;

        cam.nearClipPlane = childCam.nearClipPlane = nearClipPlaneCam;

        cam.farClipPlane = childCam.farClipPlane = farClipPlaneCam;

        float prevChildCamDepth = childCam.depth;

        //camera configuration
        prevCamDepth = cam.depth;

        cam.depth = cameraDepth;

        // One depth below, the child camera draws first and this camera draws over it.
        childCam.depth = cam.depth - 1;

        //Get the screen aspect and original/current video textures aspect, to keep ratio of video
        screenWidth = Screen.width;

        screenHeight = Screen.height;

        videoTextureWidth = ARController.Instance.VideoTexture0.width;
        videoTextureHeight = ARController.Instance.VideoTexture0.height;
        videoTextureAspectRatio = videoTextureWidth / videoTextureHeight;

        //parent transformations
        float zoomFactor = 0;

        // Landscape orientations also enlarge the models. The rotation index is 0 for
        // LandscapeLeft, 1 for Portrait, 2 for LandscapeRight and 3 for PortraitUpsideDown; any
        // other orientation leaves the pose unchanged.
        switch (Director.LastScreenOrientation)
        {
            case ScreenOrientation.LandscapeLeft:
            {
                ModelsHolder.SetModelsScale(true);

                modelsUpscaled = true;

                Director.ARCamera.transform.localPosition = new Vector3(0, 0, -0.7f);
                
                cam.transform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[0]);
            }
                break;
            case ScreenOrientation.LandscapeRight:
            {
                ModelsHolder.SetModelsScale(true);

                modelsUpscaled = true;

                Director.ARCamera.transform.localPosition = new Vector3(0, 0, -0.7f);
                
                cam.transform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[2]);
            }
                break;
            case ScreenOrientation.Portrait:
            {
                Director.ARCamera.transform.localPosition = new Vector3(0, 0, -0.7f);

                cam.transform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[1]);
            }
                break;
            case ScreenOrientation.PortraitUpsideDown:
            {
                Director.ARCamera.transform.localPosition = new Vector3(0, 0, -0.7f);
                
                cam.transform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[3]);
            }
                break;
        }

        //we address video related android-only procedures
        if (ARCanvas.Instance.Background.sprite == null)
        {
            videoSourceGO = ARController.Instance.VideoSource0;

            //store prev transforms to restore them later
            prevVidSrcPos = videoSourceGO.transform.position;

            prevVidSrcRot = videoSourceGO.transform.eulerAngles;

            prevVidSrcScale = videoSourceGO.transform.localScale;

            androidWatermark.transform.SetParent(null, false);

            //assign the source to the camera we created
            videoSourceGO.transform.SetParent(transform, false);

            // Passing false keeps the local transform, so the quad and the watermark sit in this
            // camera's local space.
            androidWatermark.transform.SetParent(transform, false);

            if (Director.LastScreenOrientation == ScreenOrientation.Portrait || Director.LastScreenOrientation == ScreenOrientation.PortraitUpsideDown)
            {
                // Because the product is multiplied by the sign of z, it equals |z| × aspect × 10;
                // for example, z = -0.05 with an aspect of 1.5 gives 0.75.
                zoomFactor = (transform.localPosition.z * (videoTextureAspectRatio * 10)) * Mathf.Sign(transform.localPosition.z);

                videoSourceGO.transform.localPosition = new Vector3(0, 0, zoomFactor);

                videoSourceGO.transform.localEulerAngles = new Vector3(0, 0, -270);

                Vector3 vidSrcScale = videoSourceGO.transform.localScale;

                // The back camera mirrors x and every portrait view flips y; upside down inverts
                // both flips again.
                float xScale = SetCameraParams.Instance().isFront ? 1 : -1;

                float yScale = -1;

                if (Director.LastScreenOrientation == ScreenOrientation.PortraitUpsideDown)
                {
                    xScale *= -1;

                    yScale *= -1;
                }

                // Width becomes the aspect ratio, so for an aspect of 1.78 the x scale is ±1.78,
                // while y keeps its size and takes only the sign flip.
                vidSrcScale.x = videoTextureAspectRatio * xScale;

                vidSrcScale.y *= yScale;

                vidSrcScale.z = videoSourceScaleZ;

                videoSourceGO.transform.localScale = vidSrcScale;

                androidWatermark.transform.localPosition = new Vector3(-0.5f, -0.75f, zoomFactor);

                androidWatermark.transform.localScale = new Vector3(1, videoTextureAspectRatio, 1);
            }
            else if (Director.LastScreenOrientation == ScreenOrientation.LandscapeLeft || Director.LastScreenOrientation == ScreenOrientation.LandscapeRight)
            {
                // Landscape uses a factor of 5.5; for example, |z| = 0.1 with an aspect of 1.78
                // gives about 0.98.
                zoomFactor = (transform.localPosition.z * (videoTextureAspectRatio * 5.5f)) * Mathf.Sign(transform.localPosition.z);

                videoSourceGO.transform.localPosition = new Vector3(0, 0, zoomFactor);

                Vector3 vidSrcScale = videoSourceGO.transform.localScale;

                // The mirroring is the reverse of portrait: here the front camera flips x, and
                // LandscapeRight inverts both axes.
                float xScale = SetCameraParams.Instance().isFront ? -1 : 1;

                float yScale = 1;

                if (Director.LastScreenOrientation == ScreenOrientation.LandscapeRight)
                {
                    xScale *= -1;

                    yScale *= -1;
                }

                vidSrcScale.x = videoTextureAspectRatio * xScale;

                vidSrcScale.y *= yScale;

                vidSrcScale.z = videoSourceScaleZ;

                videoSourceGO.transform.localScale = vidSrcScale;

                androidWatermark.transform.localPosition = new Vector3(-0.75f, -0.5f, zoomFactor);

                androidWatermark.transform.localScale = new Vector3(videoTextureAspectRatio, 1, 1);
            }
        }
        else
        {
            //stop source texture updating, disable prev quad
            ARController.Instance.UpdateCameraTexture = false;

            ARController.Instance.VideoSource0.SetActive(false);

            //prepare bg sprite
            androidBG.GetComponent<Renderer>().material.SetTexture("_MainTex", ARCanvas.Instance.Background.sprite.texture);

            androidBG.SetActive(true);

            videoSourceGO = androidBG;

            //transformations
            if (Director.LastScreenOrientation == ScreenOrientation.Portrait || Director.LastScreenOrientation == ScreenOrientation.PortraitUpsideDown)
            {
                zoomFactor = (transform.localPosition.z * (videoTextureAspectRatio * 5)) * Mathf.Sign(transform.localPosition.z);

                // The watermark shares the background's position and scale, so the two stay
                // aligned.
                androidWatermark.transform.localPosition = videoSourceGO.transform.localPosition = new Vector3(0, 0, zoomFactor);

                Vector3 bgSrcScale = videoSourceGO.transform.localScale;

                bgSrcScale.x = 1;

                bgSrcScale.y = videoTextureAspectRatio;

                bgSrcScale.z = 1;

                androidWatermark.transform.localScale = videoSourceGO.transform.localScale = bgSrcScale;
            }
            else if (Director.LastScreenOrientation == ScreenOrientation.LandscapeLeft || Director.LastScreenOrientation == ScreenOrientation.LandscapeRight)
            {
                zoomFactor = (transform.localPosition.z * (videoTextureAspectRatio * 5)) * Mathf.Sign(transform.localPosition.z);

                androidWatermark.transform.localPosition = videoSourceGO.transform.localPosition = new Vector3(0, 0, zoomFactor);

                Vector3 bgSrcScale = videoSourceGO.transform.localScale;

                // Both axes grow by half the zoom; for example, an aspect of 1.78 and a zoom of
                // 0.89 give x = 2.225 and y = 1.445.
                bgSrcScale.x = videoTextureAspectRatio + (zoomFactor * 0.5f);

                bgSrcScale.y = 1 + (zoomFactor * 0.5f);

                bgSrcScale.z = 1;

                androidWatermark.transform.localScale = videoSourceGO.transform.localScale = bgSrcScale;
            }
        }

        androidWatermark.SetActive(true);

        // Both cameras are enabled only after all setup is done.
        childCam.enabled = cam.enabled = true;
    }

    public void resetVideoTransform()
    {
        //restore camera parents and cameras dimension
        cam.depth = prevCamDepth;

        // The child depth is computed again as one below the restored depth.
        childCam.depth = cam.depth - 1;

        cam.rect = prevCamRect;

        childCam.rect = prevChildCamRect;

        cam.nearClipPlane = prevCamNCP;

        cam.farClipPlane = prevCamFCP;

        childCam.nearClipPlane = prevChildCamNCP;

        childCam.farClipPlane = prevChildCamFCP;

        //restore src types
        androidWatermark.SetActive(false);

        childCam.enabled = cam.enabled = false;

        // The restore path follows which object ConfigCamera chose as the source.
        if (videoSourceGO == ARController.Instance.VideoSource0)
        {
            //restore the original src to its original transforms
            videoSourceGO.transform.SetParent(null, false);

            videoSourceGO.transform.position = prevVidSrcPos;

            videoSourceGO.transform.eulerAngles = prevVidSrcRot;

            videoSourceGO.transform.localScale = prevVidSrcScale;
        }
        else
        {
            androidBG.SetActive(false);

            // Undoes the still-image path: the background hides, and live texture updates and the
            // video quad come back.
            ARController.Instance.UpdateCameraTexture = true;

            ARController.Instance.VideoSource0.SetActive(true);
        }

        if (modelsUpscaled)
        {
            ModelsHolder.SetModelsScale(false);

            modelsUpscaled = false;
        }
    }
}
