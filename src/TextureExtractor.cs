/*
 * Captures the camera's view of a tracked coloring page as a flat texture.
 * SetTargetAndExtractTexture remembers the found marker, shows the extract button and starts a
 * coroutine. The coroutine waits for the end of the frame, then draws the marker's page area from
 * the video frame into a temporary render texture through a sampling material. It reads the result
 * back into extractedTexture and shows it in texDisplay. The marker is state shared between calls,
 * the one instance is exposed statically, and ResetExtractor clears the marker and hides the
 * result.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

//This script gets the video texture to be used for colouring.
public class TextureExtractor : MonoBehaviour
{
    [SerializeField]
    protected int textureWidth = 512;
    [SerializeField]
    protected int textureHeight = 512;
    public GameObject extractBttn;
    public RawImage texDisplay;

    [SerializeField]
    protected Texture2D extractedTexture;
    [SerializeField]
    protected Material sampleMaterial;

    private ARMarker targetMarker;
    private Rect textureRect;

    public System.Action _onExtractionFinished;

    public int TextureWidth
    {
        get { return textureWidth; }
    }

    public int TextureHeight
    {
        get { return textureHeight; }
    }

    public Texture2D ExtractedTexture
    {
        get { return extractedTexture; }
    }

    /// <summary>
    /// Set by whichever instance ran Awake last; null before any Awake.
    /// </summary>
    private static TextureExtractor _instance;
    public static TextureExtractor Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
        this.sampleMaterial = new Material(Shader.Find("Custom/Sample Background"));
        // Allocated once at the inspector size with mipmaps; Apply(true) after each read rebuilds
        // them.
        this.extractedTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, true);
        this.textureRect = new Rect(0, 0, textureWidth, textureHeight);
    }

    private void Start()
    {
        extractBttn.SetActive(false);
    }

    public void ExtractTarget()
    {
        // Needs targetMarker to be set first, because RunRender reads its NFT size.
        StartCoroutine(RunCameraRT());
    }

    /// <summary>
    /// This function starts the texture extraction process given a found marker
    /// </summary>
    /// <param name="marker"></param>
    public void SetTargetAndExtractTexture(ARMarker marker)
    {
        targetMarker = marker;
        extractBttn.SetActive(true);
        ExtractTarget();
    }

    /// <summary>
    /// Call this function to reset and hide the coloring page for the next one
    /// </summary>
    public void ResetExtractor()
    {
        targetMarker = null;
        extractBttn.SetActive(false);
        ClearTexDisplay();
    }

    /// <summary>
    /// Call this function to hide the previous texture
    /// </summary>
    private void ClearTexDisplay()
    {
        texDisplay.enabled = false;
        texDisplay.texture = null;
    }

    private IEnumerator RunCameraRT()
    {
        ARController.Log("Extracting Texture from Coloring Page.");

        //Wait until end of render frame to extract texture
        yield return new WaitForEndOfFrame();

        RunRender();
    }

    //This function extracts the target marker's rendered texture
    private void RunRender()
    {
        Texture videoTexture = ARController.Instance.VideoTexture0;
        // The previously active render texture is saved and restored at the end, so later
        // rendering is not left aimed at the temporary one.
        RenderTexture restorer = RenderTexture.active;
        RenderTexture temp = RenderTexture.GetTemporary(this.TextureWidth, this.TextureHeight);
        RenderTexture.active = temp;

        // Identity matrices and a viewport covering the whole temporary texture make quad vertices
        // in -1..1 fill it exactly.
        GL.PushMatrix();
        GL.LoadIdentity();
        GL.modelview = Matrix4x4.identity;
        GL.LoadProjectionMatrix(Matrix4x4.identity);
        GL.Viewport(textureRect);
        GL.Clear(true, true, Color.black);

        Matrix4x4 screenSpaceMatrix = Matrix4x4.identity;
        // Maps -1..1 to 0..1 in x and y (x' = 0.5x + 0.5, y' = 0.5y + 0.5), so -1 becomes 0 and 1
        // becomes 1, which puts projected points into texture space.
        screenSpaceMatrix.m00 = screenSpaceMatrix.m03 = screenSpaceMatrix.m13 = 0.5f;
        screenSpaceMatrix.m11 = 0.5f;

        float[] projectionMatrix = new float[16];
        PluginFunctions.arwGetProjectionMatrix(projectionMatrix);
        Matrix4x4 glProjMatrix = ARUtilityFunctions.MatrixFromFloatArray(projectionMatrix);

        // Scaling by (1, -1, 1) negates the projected y of the ARToolKit projection matrix.
        Matrix4x4 cumulativeProjectionMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, -1, 1)) * glProjMatrix;

        // The material gets the full chain from world space through the main camera's view and the
        // tracker's projection to 0..1 coordinates in the video texture.
        sampleMaterial.SetMatrix("_CameraTextureM", screenSpaceMatrix * cumulativeProjectionMatrix * Camera.main.worldToCameraMatrix);
        sampleMaterial.SetTexture("_CameraTexture", videoTexture);
        sampleMaterial.SetPass(0);

        float nftWidth = targetMarker.NFTWidth;
        float nftHeight = targetMarker.NFTHeight;

        Vector2 nftSize = new Vector2(nftWidth, nftHeight);

        // The quad fills the viewport. Each corner's TexCoord3 is a point on the page, with x
        // running 0 to width, z running 0 to height and y at 0. For example, the top-left vertex
        // (-1, 1) carries (0, 0, height).
        GL.Begin(GL.QUADS);
        GL.TexCoord3(0, 0, nftSize.y);
        GL.Vertex3(-1, 1, 0f);
        GL.TexCoord3(0, 0, 0);
        GL.Vertex3(-1, -1, 0f);
        GL.TexCoord3(nftSize.x, 0, 0f);
        GL.Vertex3(1, -1, 0f);
        GL.TexCoord3(nftSize.x, 0, nftSize.y);
        GL.Vertex3(1, 1, 0f);
        GL.End();
        GL.PopMatrix();

        // ReadPixels copies from the active render texture, which is still temp, so this must
        // happen before the previous target is restored.
        extractedTexture.ReadPixels(textureRect, 0, 0);
        extractedTexture.Apply(true);

        // Contents are discarded before the texture goes back to the temporary pool, so they are
        // not kept.
        temp.DiscardContents();
        RenderTexture.ReleaseTemporary(temp);
        RenderTexture.active = restorer;

        // Runs after the texture is filled but before texDisplay shows it.
        if (_onExtractionFinished != null)
            _onExtractionFinished();

        texDisplay.texture = extractedTexture;
        texDisplay.enabled = true;

        ARController.Log("Texture Extraction Finished.");
    }

    private static readonly Matrix4x4 TsrMatrix180Z = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(180, Vector3.back), Vector3.one);
    private static readonly Matrix4x4 TsrMatrixIdentity = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
}
