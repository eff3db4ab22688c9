using UnityEngine;

/// <summary>
/// Scales the sprite uniformly so it covers the camera view, cropping on the longer axis rather
/// than leaving bars.
/// </summary>
public class SpriteToCamera : MonoBehaviour
{
    [SerializeField] Camera cameraObjective;
    [SerializeField] bool executeOnUpdate = false;

    private void Start()
    {
        Resize();
    }
    private void Update()
    {
        if (executeOnUpdate)
        {
            Resize();
        }
    }

    public void Resize()
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        if (sr == null) return;

        transform.localScale = new Vector3(1, 1, 1);

        float width = sr.sprite.bounds.size.x;
        float height = sr.sprite.bounds.size.y;
        float worldScreenHeight = cameraObjective.orthographicSize * 2.0f;
        // Example: orthographicSize 5 on a 1080 by 1920 screen gives a view 10 units high and 10 /
        // 1920 * 1080 = 5.625 units wide.
        float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
        //orthographicSize is half the size of the vertical viewing volume.
        //Multiply by 2 to get the whole height. Then divide by the number of pixels high the screen is, multiply by the number of pixels wide it is, to get the width.
        Vector3 scale = transform.localScale;
        scale.x = worldScreenWidth / width;
        transform.localScale = scale;
        scale = transform.localScale;
        scale.y = worldScreenHeight / height;
        transform.localScale = scale;

        // Taking the larger of the two scales makes the sprite fill both dimensions.
        float x = Mathf.Max(transform.localScale.x, transform.localScale.y);
        transform.localScale = new Vector3(x, x, transform.localScale.z);

        if (!cameraObjective.orthographic)
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, Mathf.Sqrt(Mathf.Pow((1.0f - Mathf.Sin(cameraObjective.fieldOfView)), 2.0f)) + 7.4f + cameraObjective.gameObject.transform.localPosition.z);
    }
}
