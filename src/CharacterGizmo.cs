/*
 * Draws an on-screen indicator that points toward a 3D character and shows its portrait while the
 * Play view is active, together with an optional radial countdown. Init must run after model3d,
 * camera and texture are assigned. It tracks model3d's first child and starts a coroutine that,
 * every 0.05 s, maps the model onto the canvas, clamps the indicator to rectLimitPosition, rotates
 * it toward the model and fades it. Update advances the countdown while countingDown is set by
 * ExecuteCountDownAnimation, and StopCountDown clears it.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CharacterGizmo : MonoBehaviour
{
	[SerializeField]
	private RectTransform canvasRectTransform;

	[SerializeField]
	private RectTransform rectLimitFade;

	[SerializeField]
	private RectTransform rectLimitPosition;

	public GameObject model3d;

	public Texture2D texture;

	public Camera camera;

	public Image gizmoImage;

	public Image modelImage;

	private Vector3 screenPos;

	private RectTransform gizmoRectTransform;

	private bool countingDown;

	private float waitTime = 3f;

	private bool modelHasBeenRecorded;

	private GameObject model;

	[SerializeField]
	private Image fillCountdown;

	[SerializeField]
	private Text textCountdown;

	public void Init()
	{
		model = model3d.transform.GetChild(0).gameObject;
		screenPos = camera.WorldToScreenPoint(model.transform.position);
		gizmoRectTransform = GetComponent<RectTransform>();
		StartCoroutine(UpdateGizmoPosition());
		modelImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
	}

	private IEnumerator UpdateGizmoPosition()
	{
		while (CanvasManager.CurrentView.ViewId == Views.Play)
		{
			yield return new WaitForSeconds(0.05f);
			if (null != model)
			{
				Vector2 viewportPosition = camera.WorldToViewportPoint(model.transform.position);
				// Turns viewport coordinates (0 to 1) into canvas coordinates centred on the
				// canvas. For a canvas 1000 wide, viewport x 0.75 gives 750 - 500 = 250.
				Vector2 worldObject_ScreenPosition = new Vector2(viewportPosition.x * canvasRectTransform.sizeDelta.x - canvasRectTransform.sizeDelta.x * 0.5f, viewportPosition.y * canvasRectTransform.sizeDelta.y - canvasRectTransform.sizeDelta.y * 0.5f);
				gizmoRectTransform.anchoredPosition = worldObject_ScreenPosition;
				// Each axis is clamped to the limit rect's edges separately, so an off-screen
				// model pins the indicator to the nearest border.
				if (!rectLimitPosition.rect.Contains(gizmoRectTransform.anchoredPosition))
				{
					if (gizmoRectTransform.anchoredPosition.x > rectLimitPosition.rect.xMax)
					{
						gizmoRectTransform.anchoredPosition = new Vector2(rectLimitPosition.rect.xMax, gizmoRectTransform.anchoredPosition.y);
					}
					else if (gizmoRectTransform.anchoredPosition.x < rectLimitPosition.rect.xMin)
					{
						gizmoRectTransform.anchoredPosition = new Vector2(rectLimitPosition.rect.xMin, gizmoRectTransform.anchoredPosition.y);
					}
					if (gizmoRectTransform.anchoredPosition.y > rectLimitPosition.rect.yMax)
					{
						gizmoRectTransform.anchoredPosition = new Vector2(gizmoRectTransform.anchoredPosition.x, rectLimitPosition.rect.yMax);
					}
					else if (gizmoRectTransform.anchoredPosition.y < rectLimitPosition.rect.yMin)
					{
						gizmoRectTransform.anchoredPosition = new Vector2(gizmoRectTransform.anchoredPosition.x, rectLimitPosition.rect.yMin);
					}
				}
				else
				{
					// This flag latches once the model has been inside the limits, and nothing
					// here resets it. Until then both images stay hidden.
					modelHasBeenRecorded = true;
				}
				// The angle is taken from the unclamped position relative to the canvas centre,
				// plus 90 degrees. A model straight to the right (y 0, x > 0) gives 0 + 90 = 90
				// degrees.
				gizmoRectTransform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(worldObject_ScreenPosition.y, worldObject_ScreenPosition.x) * 180f / Mathf.PI + 90f);
				if (modelHasBeenRecorded)
				{
					// When the model sits inside the fade area, the indicator fades out over 0.2 s
					// and any running countdown is cancelled.
					if (rectLimitFade.rect.Contains(worldObject_ScreenPosition))
					{
						gizmoImage.CrossFadeAlpha(0f, 0.2f, false);
						modelImage.CrossFadeAlpha(0f, 0.2f, false);
						StopCountDown();
					}
					else
					{
						gizmoImage.CrossFadeAlpha(1f, 0.2f, false);
						modelImage.CrossFadeAlpha(1f, 0.2f, false);
					}
				}
				else
				{
					// A duration of 0 hides the images immediately.
					gizmoImage.CrossFadeAlpha(0f, 0f, false);
					modelImage.CrossFadeAlpha(0f, 0f, false);
				}
			}
		}
		// Once the view is no longer Play, the loop ends, hides everything and stops the
		// countdown. Init has to be called again to resume tracking.
		gizmoImage.CrossFadeAlpha(0f, 0f, false);
		modelImage.CrossFadeAlpha(0f, 0f, false);
		StopCountDown();
		yield return null;
	}

	public void ExecuteCountDownAnimation(float time)
	{
		waitTime = time;
		countingDown = true;
	}

	public void StopCountDown()
	{
		countingDown = false;
		fillCountdown.fillAmount = 0f;
		textCountdown.text = string.Empty;
	}

	private void Update()
	{
		if (countingDown)
		{
			// The fill grows by deltaTime/waitTime each frame, so it takes waitTime seconds to
			// reach 1. The exact test for 1 relies on Image.fillAmount clamping to 1.
			fillCountdown.fillAmount += 1f / waitTime * Time.deltaTime;
			if (fillCountdown.fillAmount == 1f)
			{
				countingDown = false;
				textCountdown.text = string.Empty;
				fillCountdown.fillAmount = 0f;
			}
			else
			{
				// Shows the remaining whole seconds, rounded up: with waitTime 3 and fill 0.4,
				// ceil(1.8) shows 2.
				textCountdown.text = Mathf.CeilToInt(waitTime * (1f - fillCountdown.fillAmount)).ToString();
			}
			// Keeps the number upright even though the indicator itself is rotated.
			textCountdown.gameObject.transform.rotation = Quaternion.identity;
		}
	}
}
