/*
 * Renders the AR camera's video frame through the tracked marker's projection into a 512×512 RGB
 * texture, then emits it as a TextureExtracted event. Awake sets the singleton, builds the
 * sampling material and finds the AR camera. ExtractTarget settles which marker to use and calls
 * RunRenderFeed. RunRenderFeed draws one quad over the viewport into a temporary render texture
 * with GL, reads the pixels back, and restores the render target that was active before.
 */
using System.Collections;
using UnityEngine;

public class TargetExtractor : MonoBehaviour
{
    private static TargetExtractor _instance;
    /// <summary>
    /// Holds whichever instance ran Awake last.
    /// </summary>
    public static TargetExtractor Instance => _instance;

    protected Material sampleMaterial;
    protected Camera activeCamera;
    protected ARMarker marker;
    protected Texture videoTexture;
    protected Rect textureRect;
    private static readonly Matrix4x4 TsrMatrix180Z = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(180, Vector3.back), Vector3.one);
    private static readonly Matrix4x4 TsrMatrixIdentity = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);

    [SerializeField] protected GameObject extractionButton;
    [SerializeField] protected bool test;
    /// <summary>
    /// When set, Start initializes the Director and switches AR on itself.
    /// </summary>
    [SerializeField] protected bool initDirector;

    public bool ExtractFromColouringPage = true;

    protected int textureWidth = 512;
    protected int textureHeight = 512;
    protected Vector2 centerOffset = new Vector2(0, 50);
    protected float imageScale = .525f;

    private void Awake()
    {
        _instance = this;

        sampleMaterial = new Material(Shader.Find("Custom/Sample Background"));

        if (Director.ARCamera == null)
        {
            // Falls back to the first ARCamera in the scene when the Director has none.
            activeCamera = FindObjectOfType<ARCamera>().GetComponent<Camera>();
        }
        else
        {
            activeCamera = Director.ARCamera.GetComponent<Camera>();
        }

        textureRect = new Rect(0, 0, textureWidth, textureHeight);
    }

    private void Start()
    {
        if (initDirector)
        {
            Director.Initialize();
            Director.ToggleAR(true);
        }
    }

    public Texture2D ExtractTarget(ARMarker marker)
    {
        if (test)
        {
            // In test mode, an extraction also shows the extraction button, and ResetExtractor
            // hides it again.
            extractionButton.SetActive(true);
        }

        this.marker = marker;
        return ExtractTarget();
    }

    public void ResetExtractor()
    {
        if (test)
        {
            extractionButton.SetActive(false);
        }

        marker = null;
    }

    public Texture2D ExtractTarget()
    {
        // A marker that was set earlier is kept; only when none is set is the first ARMarker in
        // the scene used.
        if (marker == null)
        {
            marker = FindObjectOfType<ARMarker>();
        }

        return RunRenderFeed();
    }

    IEnumerator RunCameraRt()
    {
        // Waits until the frame has finished rendering. The returned texture is dropped, so
        // listeners get it only through the event.
        yield return new WaitForEndOfFrame();
        RunRenderFeed();
    }

    Texture2D RunRenderFeed()
    {
        Texture2D tex = new Texture2D(textureWidth, textureHeight, TextureFormat.RGB24, false);
        // The active target is saved here and restored only after ReadPixels, which reads from
        // whatever target is active.
        RenderTexture oldRenderTexture = RenderTexture.active;
        RenderTexture temporaryRenderTexture = RenderTexture.GetTemporary(textureWidth, textureHeight, 0);

        RenderTexture.active = temporaryRenderTexture;
        GL.PushMatrix();
        GL.LoadIdentity();
        GL.modelview = Matrix4x4.identity;
        GL.LoadProjectionMatrix(Matrix4x4.identity);
        GL.Viewport(textureRect);
        GL.Clear(true, true, Color.black);

        Matrix4x4 TsrMatrixScreen = Matrix4x4.identity;
        // Maps clip space from −1..1 to 0..1 as 0.5·v + 0.5 on x and y, so x = −1 gives 0 and x =
        // 1 gives 1.
        TsrMatrixScreen.m00 = TsrMatrixScreen.m03 = TsrMatrixScreen.m13 = 0.5f;
        TsrMatrixScreen.m11 = 0.5f;

        float[] projectionMatrixAsFloatArray = new float[16];
        PluginFunctions.arwGetProjectionMatrix(projectionMatrixAsFloatArray);
        Matrix4x4 TsrMatrixProjection = ARUtilityFunctions.MatrixFromFloatArray(projectionMatrixAsFloatArray);
        // Flips the y axis of the projection read from the AR plugin.
        TsrMatrixProjection = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, -1, 1)) * TsrMatrixProjection;

        Matrix4x4 cameraMatrix = TsrMatrixIdentity;
        // Composes world-to-camera, projection and the 0..1 mapping into one matrix for the
        // shader. cameraMatrix adds nothing, since it is the identity.
        sampleMaterial.SetMatrix("_CameraTextureM", TsrMatrixScreen * TsrMatrixProjection * cameraMatrix * activeCamera.worldToCameraMatrix);

        sampleMaterial.SetTexture("_CameraTexture", ARController.Instance.VideoTexture0);
        sampleMaterial.SetPass(0);

        // The marker's NFT size sets the quad's texture coordinates, 0..width on x and 0..height
        // on z.
        float pictureWidth = marker.NFTWidth;
        float pictureHeight = marker.NFTHeight;

        Vector2 scale = new Vector2(pictureWidth, pictureHeight);

        // With identity matrices, the corners at ±1 cover the whole 512×512 viewport.
        GL.Begin(GL.QUADS);

        GL.TexCoord3(0, 0, scale.y);
        GL.Vertex3(-1, 1, 0);

        GL.TexCoord3(0, 0, 0);
        GL.Vertex3(-1, -1, 0);

        GL.TexCoord3(scale.x, 0, 0);
        GL.Vertex3(1, -1, 0);

        GL.TexCoord3(scale.x, 0, scale.y);
        GL.Vertex3(1, 1, 0);

        GL.End();
        GL.PopMatrix();

        tex.ReadPixels(textureRect, 0, 0);
        // Uploads the pixels that were read back so the texture can be used.
        tex.Apply(true);

        temporaryRenderTexture.DiscardContents();
        RenderTexture.ReleaseTemporary(temporaryRenderTexture);
        RenderTexture.active = oldRenderTexture;

        GameEventManager.Emit(GameEventType.TextureExtracted, tex, marker);

        return tex;
    }
}
