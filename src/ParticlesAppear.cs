/*
 * Makes the sprite opaque at 0.5 s and fades it out over 2 s starting at 0.6 s; with autoDestroy
 * set, the object is destroyed at 1.7 s, before that fade ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ParticlesAppear : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer sprite;

    public bool autoDestroy = true;

    // Start is called before the first frame update
    void Start()
    {
        sprite.DOFade(1, 0).SetDelay(0.5f);
        sprite.DOFade(0, 2).SetDelay(0.6f);
        if(autoDestroy){
            StartCoroutine(DestroyThis());
        }
    }

    private IEnumerator DestroyThis()
    {
        yield return new WaitForSeconds(1.7f);
        Destroy(this.gameObject);
    }
}
