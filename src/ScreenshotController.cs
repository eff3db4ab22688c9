/*
 * Captures images of what is rendered, either the whole screen at DeviceManager's current
 * resolution or the output of one chosen camera. TakeScreenshot hides the ModelSetter gizmo,
 * announces the capture and reads the frame buffer at end of frame. TakeScreenshotFromCamera hooks
 * Camera.onPostRender until the target camera renders, can save the image through NativeToolkit,
 * and then hands the texture to the caller. DeleteScreenshot removes a file and shows the gizmo
 * again unless previous is set.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class ScreenshotController : MonoBehaviour
{
    private ModelSetter canvasGizmo;
    private Texture2D screenshot;
    private Camera targetCamera;
    /// <summary>
    /// Assigned in Start, so any access before then sees null.
    /// </summary>
    public static ScreenshotController Instance { get; protected set; }
    private Texture2D camTexture;
    private bool textureGrabbed = false;
    private string imageName;
    private string screenshotName = "Evmevan";

    public Texture2D Screenshot
    {
        // Reads through Instance rather than from this object.
        get { return Instance.screenshot; }
    }

    void Start()
    {
        Instance = this;
        canvasGizmo = FindObjectOfType<ModelSetter>();
    }

    void OnEnable()
    {
        NativeToolkit.OnImageSaved += HandleOnImageSaved;
    }

    void OnDisable()
    {
        NativeToolkit.OnImageSaved -= HandleOnImageSaved;
    }

    void HandleOnImageSaved(string savedImageName)
    {
    }

    public void TakeScreenshot(System.Action<Texture2D> onScreenshot)
    {
        canvasGizmo.SetAlpha(false, null, false);
        GameEventManager.Emit(GameEventType.ScreenshotPrepared, gameObject);
        StartCoroutine(TakeScreenshotCoroutine(onScreenshot));
    }

    IEnumerator TakeScreenshotCoroutine(System.Action<Texture2D> onScreenshot)
    {
        // Waiting for end of frame lets rendering finish, with the gizmo already hidden, before
        // ReadPixels copies the frame.
        yield return new WaitForEndOfFrame();

        Instance.screenshot = new Texture2D((int)DeviceManager.CurrentResolution.x, (int)DeviceManager.CurrentResolution.y, TextureFormat.RGB24, false);
        Instance.screenshot.ReadPixels(new Rect(0, 0, (int)DeviceManager.CurrentResolution.x, (int)DeviceManager.CurrentResolution.y), 0, 0);
        Instance.screenshot.Apply();

        // The callback fires one frame end after the capture.
        yield return new WaitForEndOfFrame();
        onScreenshot(Instance.screenshot);
    }

    public void TakeScreenshotFromCamera(Camera targetCamera, System.Action<Texture2D> onScreenshot, bool save = true)
    {
        this.targetCamera = targetCamera;
        textureGrabbed = false;
        // The handler hears every camera's post-render but copies pixels only for targetCamera.
        Camera.onPostRender += OnCameraPostRender;
        StartCoroutine(WaitForTexture(onScreenshot, save));
    }

    IEnumerator WaitForTexture(System.Action<Texture2D> onScreenshot, bool save = true)
    {
        while (!textureGrabbed)
        {
            yield return new WaitForEndOfFrame();
        }

        Camera.onPostRender -= OnCameraPostRender;

        if (save)
        {
            // The name is screenshotName followed by the local time and UTC offset in parentheses.
            imageName = string.Format("{0}({1})", screenshotName, System.DateTime.Now.ToString("yyyy-MM-ddTHH':'mm':'sszzz"));
            NativeToolkit.SaveImage(camTexture, imageName, "jpg");
            GameEventManager.Emit(GameEventType.ScreenshotSaved, gameObject);
        }

        onScreenshot(camTexture);
        textureGrabbed = false;
    }

    private void OnCameraPostRender(Camera cam)
    {
        if (targetCamera == null || targetCamera != cam)
        {
            return;
        }

        // A new texture is made for each capture, sized to the camera's pixel rect. Setting the
        // flag below ends the wait loop.
        camTexture = new Texture2D(cam.pixelWidth, cam.pixelHeight, TextureFormat.RGB24, false);
        camTexture.ReadPixels(new Rect(0, 0, cam.pixelWidth, cam.pixelHeight), 0, 0);
        camTexture.Apply();
        textureGrabbed = true;
    }

    public void DeleteScreenshot(string screenshotPath, bool previous = false)
    {
        try
        {
            // Any failure to delete is ignored, and the gizmo is still restored afterwards.
            File.Delete(screenshotPath);
        }
        catch (System.Exception)
        {
            
        }

        if (!previous)
        {
            canvasGizmo.SetAlpha(true, null, true);
        }
    }

    public void Clean()
    {
        // Clears both texture references held by Instance.
        Instance.screenshot = null;
        Instance.camTexture = null;
    }
}
