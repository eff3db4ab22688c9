/*
 * Shows a sprite as a full-screen background for an AR camera and turns that camera on and off
 * with it. Awake registers the single instance and calls Clear, so nothing shows until
 * SetBackground or Init supplies a sprite. SetBackgroundTransform then scales the sprite to cover
 * the screen and turns the camera to a rotation picked by the last screen orientation. Clear
 * undoes this by restoring the rotation captured before that turn.
 */
using UnityEngine;

public class ARCanvas : MonoBehaviour
{
    public static ARCanvas Instance { get; private set; }
    public SpriteRenderer Background { get { return spriteRenderer; } }

    [SerializeField]
    private Camera cam;
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Camera rotation that Clear restores; Awake captures it first, and SetBackgroundTransform
    /// captures it again just before applying the orientation rotation.
    /// </summary>
    private Quaternion defaultRotation;

    private void Awake()
    {
        Instance = this;
        spriteRenderer = spriteRenderer ?? GetComponent<SpriteRenderer>();
        defaultRotation = cam.transform.localRotation;
        Clear();
    }

    public void Init(Sprite sprite)
    {
        spriteRenderer.enabled = true;
        spriteRenderer.color = Color.white;
        spriteRenderer.sprite = sprite;

        SetBackgroundTransform();
    }

    public void SetBackground(Sprite sprite)
    {
        if (sprite == null)
        {
            Clear();
        }
        else
        {
            Init(sprite);
        }
    }

    public void Clear()
    {
        spriteRenderer.color = Color.clear;
        spriteRenderer.sprite = null;
        cam.enabled = false;
        cam.transform.localRotation = defaultRotation;
    }

    private void SetBackgroundTransform()
    {
        if(spriteRenderer == null || spriteRenderer.sprite == null)
        {
            return;
        }

        cam.enabled = true;

        transform.localScale = new Vector3(1f, 1f, 1f);
        float width = spriteRenderer.sprite.bounds.size.x;
        float height = spriteRenderer.sprite.bounds.size.y;

        float worldScreenHeight = cam.orthographicSize * 2f;
        float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        Vector3 theScale = transform.localScale;

        // Per-axis factors that would stretch the sprite onto the view; e.g. orthographicSize 5 on
        // a 1920x1080 screen gives a 10 by about 17.78 world view, so an 8 by 6 sprite needs x
        // 2.22 and y 1.67.
        theScale.x = worldScreenWidth / width;
        transform.localScale = theScale;

        theScale = transform.localScale;
        theScale.y = worldScreenHeight / height;
        transform.localScale = theScale;

        // Using the larger factor (2.22 above) on both axes keeps the aspect ratio and covers the
        // whole screen, cropping the other axis rather than leaving gaps.
        float maxValue = Mathf.Max(transform.localScale.x, transform.localScale.y);
        transform.localScale = new Vector3(maxValue, maxValue, transform.localScale.z);

        if (!cam.orthographic)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y,
            Mathf.Sqrt(Mathf.Pow(1f - Mathf.Sin(cam.fieldOfView), 2)) + (7.4f +cam.gameObject.transform.localPosition.z));
        }

        defaultRotation = cam.transform.localRotation;

        // InitialARCameraRotation is indexed LandscapeLeft 0, Portrait 1, LandscapeRight 2,
        // PortraitUpsideDown 3; any other orientation leaves the camera rotation unchanged.
        switch (Director.LastScreenOrientation)
        {
            case ScreenOrientation.LandscapeLeft:
                cam.transform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[0]);
                break;
            case ScreenOrientation.LandscapeRight:
                cam.transform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[2]);
                break;
            case ScreenOrientation.Portrait:
                cam.transform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[1]);
                break;
            case ScreenOrientation.PortraitUpsideDown:
                cam.transform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[3]);
                break;
        }
    }
}
