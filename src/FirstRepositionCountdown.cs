/*
 * Shows a radial countdown that fills over a given number of seconds, updating its number every
 * frame, and hides itself when full or when StopCountdown is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstRepositionCountdown : MonoBehaviour
{
	[SerializeField]
	private GameObject countdown;

	[SerializeField]
	private Image fillCountdown;

	[SerializeField]
	private Text textCountdown;

	private float waitTime;

	private bool countingDown;

	public void StartCountdown(float time)
	{
		fillCountdown.fillAmount = 0f;
		waitTime = time;
		countingDown = true;
		countdown.SetActive(true);
	}

	public void StopCountdown()
	{
		fillCountdown.fillAmount = 0f;
		waitTime = 0f;
		countingDown = false;
		countdown.SetActive(false);
	}

	private void Update()
	{
		if (countingDown)
		{
			// The fill reaches 1 after waitTime seconds; with a time of 0 the step becomes
			// infinite, the fill clamps to 1 and the countdown ends on the first frame.
			fillCountdown.fillAmount += 1f / waitTime * Time.deltaTime;
			if (fillCountdown.fillAmount == 1f)
			{
				countingDown = false;
				textCountdown.text = string.Empty;
				fillCountdown.fillAmount = 0f;
				countdown.SetActive(false);
			}
			else
			{
				// Whole seconds remaining, rounded up: with time 5 and fill 0.5, ceil(2.5) shows
				// 3.
				textCountdown.text = Mathf.CeilToInt(waitTime * (1f - fillCountdown.fillAmount)).ToString();
			}
		}
	}
}
