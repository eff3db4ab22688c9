/*
 * Guides the scanning of a colouring page. Init shows the page's picture from Resources/Pages,
 * fades it to half opacity and pulses a frame in alpha and scale forever.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScanHelper : MonoBehaviour {
    [SerializeField]
    Image helpImage;

    [SerializeField]
    Image helpFrame;

    public ColorPageDefinition page;

    public void Init(){

        Debug.Log("page.ItemId = " + page.BundleFilename);
        Sprite mySprite = Resources.Load<Sprite>("Pages/"+ page.BundleFilename);
        // Keeps the existing sprite when no resource matches the bundle filename.
        if (mySprite != null)
            helpImage.sprite = mySprite;

        helpImage.DOFade(.5f, 1);
        helpFrame.DOFade(1, 1).SetLoops(-1, LoopType.Yoyo);
        helpFrame.transform.DOScale(new Vector3(1.2f,1.2f,1.2f), 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }

    public void CloseScanHelper(){
        Object.Destroy(gameObject);
    }

    public void DestroyThis(){
        helpImage.DOFade(0, .5f);
        // Destroys the object only after the half-second fade-out finishes, while CloseScanHelper
        // removes it at once.
        helpFrame.DOFade(0, .5f).OnComplete(() => {

            Object.Destroy(gameObject);



        });

        
    }
}
