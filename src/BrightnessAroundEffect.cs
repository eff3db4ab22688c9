/*
 * Makes two glow images fade in, then pulse their opacity and vertical scale forever; StopEffect
 * ends the loops and shrinks both images to nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BrightnessAroundEffect : MonoBehaviour
{

	[SerializeField]
	private Image topBrightnessImage;
	[SerializeField]
	private Image bottomBrightnessImage;
	[SerializeField]
	private float appearTime;
	[SerializeField]
	private float scale;
	[SerializeField]
	private float loopTime;
	[SerializeField]
	private float exitTime;

	void OnEnable()
	{
		// Killing the shared ID first stops a re-enable from stacking a second set of endless
		// loops.
		DOTween.Kill("BrightnessScrollBar");
		// A zero-length fade sets alpha to 0 at once, before the fade-in over appearTime.
		topBrightnessImage.DOFade(0, 0);
		bottomBrightnessImage.DOFade(0, 0);
		topBrightnessImage.DOFade(1, appearTime);
		bottomBrightnessImage.DOFade(1, appearTime);
		// Each loop waits for the fade-in, then swings alpha between 1 and 0.2 forever.
		topBrightnessImage.DOFade(0.2f, loopTime).SetDelay(appearTime).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetId("BrightnessScrollBar");
		bottomBrightnessImage.DOFade(0.2f, loopTime).SetDelay(appearTime).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetId("BrightnessScrollBar");
		// Only the y scale pulses, towards the serialized scale value; x and z stay at 1.
		topBrightnessImage.gameObject.transform.DOScale(new Vector3(1, scale, 1), loopTime).SetDelay(appearTime).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetId("BrightnessScrollBar");
		bottomBrightnessImage.gameObject.transform.DOScale(new Vector3(1, scale, 1), loopTime).SetDelay(appearTime).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetId("BrightnessScrollBar");
	}

	public void StopEffect()
	{
		// Only the tweens tagged with this ID are killed before the images shrink over exitTime.
		DOTween.Kill("BrightnessScrollBar");
		topBrightnessImage.gameObject.transform.DOScale(Vector3.zero, exitTime);
		bottomBrightnessImage.gameObject.transform.DOScale(Vector3.zero, exitTime);
	} 
}
