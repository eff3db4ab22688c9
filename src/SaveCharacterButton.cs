/*
 * Renders only the layers in the mask through a temporary camera at (0, 0, -10) into an offscreen
 * texture, copies a 256 by 256 region into a PNG, and writes it to the temporary cache folder as
 * snapshot.png. It then destroys the camera and both textures, so nothing stays between calls.
 */
using UnityEngine;
using System.IO;

public class SaveCharacterButton : MonoBehaviour
{
    [SerializeField]
    private LayerMask mask;

    public void CreateSnapshot()
    {
        Camera cameraThumb = new GameObject("SnapshotCamera").AddComponent<Camera>();

        cameraThumb.cullingMask = mask;
        cameraThumb.transform.position = new Vector3(0, 0, -10);
        cameraThumb.transform.Rotate(0, 0, 0);
        cameraThumb.clearFlags = CameraClearFlags.Skybox;
        cameraThumb.backgroundColor = Color.gray;

        RenderTexture renderTexture = new RenderTexture(265, 265, 24);
        cameraThumb.targetTexture = renderTexture;
        cameraThumb.Render();
        // ReadPixels copies from whichever RenderTexture is active, so renderTexture must be made
        // active after rendering and before the read.
        RenderTexture.active = renderTexture;
        Texture2D screenShot = new Texture2D(256, 256, TextureFormat.RGB24, false);
        screenShot.ReadPixels(new Rect(0, 0, 256, 256), 0, 0);


        byte[] bytes = screenShot.EncodeToPNG();
        System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/snapshot.png", bytes);

        // Clearing the active texture and the camera target before destroying the camera leaves
        // later rendering pointed back at the screen.
        RenderTexture.active = null;
        cameraThumb.targetTexture = null;
        screenShot.Apply();
        Destroy(cameraThumb.gameObject);
        Destroy(renderTexture);
        Destroy(screenShot);
    }
}
