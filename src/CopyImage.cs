/*
 * Copies what the attached camera rendered into a texture on request. Setting grab makes the next
 * post-render read the pixels, and the flag is then cleared so only one frame is captured.
 */
using UnityEngine;

public class CopyImage : MonoBehaviour {
    public bool grab;
    public Texture2D grabTexture;

    // Use this for initialization
    void Start () {
        // Moves the viewport origin to the bottom-left corner and keeps its current size.
        GetComponent<Camera>().pixelRect = new Rect(0, 0, GetComponent<Camera>().pixelWidth, GetComponent<Camera>().pixelHeight);
        // An object named ARCamera sizes its texture to the full screen, and any other object uses
        // its camera's pixel size.
        if (gameObject.name == "ARCamera")
            grabTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        else
            grabTexture = new Texture2D(GetComponent<Camera>().pixelWidth, GetComponent<Camera>().pixelHeight, TextureFormat.RGB24, false);
    }

    void OnPostRender()
    {
        if (grab)
        {
            if(gameObject.name == "ARCamera")
                grabTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            else
                grabTexture.ReadPixels(new Rect(0, 0, GetComponent<Camera>().pixelWidth, GetComponent<Camera>().pixelHeight), 0, 0);
            // Apply pushes the pixels just read into the texture so they can be used.
            grabTexture.Apply();
            grab = false;
        }
    }
}
