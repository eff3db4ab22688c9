/*
 * Scrolls the main texture of this renderer's own material instance at 0.1 units a second
 * vertically and a third of that horizontally, backwards when reversed. After 3 seconds the offset
 * is (0.1, 0.3).
 */
using UnityEngine;

public class Aurora : MonoBehaviour {
    [SerializeField]
    private bool reversed;
    Material material;
    float offset;

    private void Awake()
    {
           material = GetComponent<Renderer>().material;
    }
    void Update()
    {
        if (!reversed)
        {
            offset += 0.1f * Time.deltaTime;
        }
        else
        {
            offset -= 0.1f * Time.deltaTime;
        }
        material.SetTextureOffset("_MainTex", new Vector2(offset/3, offset));
    }
}
