/*
 * Shows or hides a tutorial hint object and can make its Image blink with DOTween fades.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialScrollItem : MonoBehaviour
{
    [SerializeField]
    private GameObject tutorialElement;
    public bool tutorial
    {
        // The property reads and writes the hint's own active state directly.
        get => tutorialElement.activeSelf;
        set => tutorialElement.SetActive(value);
    }

    public void startFlashing() 
    {
        // Nine separate tweens, each 0.3 s long and started 0.3 s apart by their delays, alternate
        // alpha between 0.1 and 0.5. They end fully transparent after 2.7 s, while the object
        // stays active.
        tutorialElement.GetComponent<Image>().DOFade( 0.1f, 0.3f);
        tutorialElement.GetComponent<Image>().DOFade( 0.5f, 0.3f).SetDelay(0.3f);
        tutorialElement.GetComponent<Image>().DOFade( 0.1f, 0.3f).SetDelay(0.6f);
        tutorialElement.GetComponent<Image>().DOFade( 0.5f, 0.3f).SetDelay(0.9f);
        tutorialElement.GetComponent<Image>().DOFade( 0.1f, 0.3f).SetDelay(1.2f);
        tutorialElement.GetComponent<Image>().DOFade( 0.5f, 0.3f).SetDelay(1.5f);
        tutorialElement.GetComponent<Image>().DOFade( 0.1f, 0.3f).SetDelay(1.8f);
        tutorialElement.GetComponent<Image>().DOFade( 0.5f, 0.3f).SetDelay(2.1f);
        tutorialElement.GetComponent<Image>().DOFade( 0f, 0.3f).SetDelay(2.4f);
        
    }
}
