/*
 * Makes the sprite fully opaque after 0.2 s, then fades it out over 2 s starting at 0.3 s.
 */
using UnityEngine;
using DG.Tweening;

public class Circle : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer sprite;

    // Start is called before the first frame update
    void Start()
    {
        sprite.DOFade(1, 0).SetDelay(0.2f);
        sprite.DOFade(0, 2).SetDelay(0.3f);
    }
}
