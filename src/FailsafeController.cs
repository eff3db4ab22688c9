using System.Collections;
using UnityEngine;
using DG.Tweening;

public class FailsafeController : MonoBehaviour
{
	[SerializeField] private PlayScreen playScreen;
	[SerializeField] private GameObject helper;
	[SerializeField] private float waitTime = 10f;

	private Coroutine waitCoroutine = null;
	private Tween waitTween = null;
	private PromptPopup promptPopup;
	private BookAndPagesPopup bookAndPagesPopup;
	public BookAndPagesPopup BookAndPagesPopup { get { return bookAndPagesPopup; } }

	private void Start()
	{
		// Initialize variables
		playScreen = playScreen ?? GetComponentInParent<PlayScreen>() ?? FindObjectOfType<PlayScreen>();
	}

	private void OnEnable()
	{
		// Subscribe to events
		ARMarker.OnMarkerFound += HandleOnMarkerFound;
		ARMarker.OnMarkerLost += HandleOnMarkerLost;
		GameEventManager.OnGameEvent += HandleOnGameEvent;
	}

	private void OnDisable()
	{
		waitCoroutine = null;

		// Unsubscribe from events
		ARMarker.OnMarkerFound -= HandleOnMarkerFound;
		ARMarker.OnMarkerLost -= HandleOnMarkerLost;
		GameEventManager.OnGameEvent -= HandleOnGameEvent;
	}

	private void HandleOnGameEvent(GameEvent gameEvent)
	{
		if (gameEvent.Type == GameEventType.ModelLoaded)
		{
			StopAllCoroutines();
			ClosePopup();
		}
		else if (gameEvent.Type == GameEventType.ModelRemoved)
		{
			WaitToShowFailsafe();
		}
	}

	private void HandleOnMarkerFound(ARMarker marker)
	{
		StopAllCoroutines();

		if (promptPopup != null)
		{
			promptPopup.Close();
		}
	}

	private void HandleOnMarkerLost(ARMarker marker)
	{
		WaitToShowFailsafe();
	}

	// Event handler
	// Executes when the timer completes
	private void HandleOnWaitEnded()
	{
		ShowPopup();
	}

	// Attaches or resets the Failsafe timer to waitTime
	public void WaitToShowFailsafe()
	{
		if (waitCoroutine != null)
		{
			StopCoroutine(waitCoroutine);
		}

		waitCoroutine = StartCoroutine(WaitToShowPopup());
	}

	private IEnumerator WaitToShowPopup()
	{
		// Feature is disabled or timer is infinite
		if (waitTime <= 0)
		{
			yield break;
		}

		yield return new WaitForSeconds(waitTime);

		ShowPopup();
	}

	// Checks if a popup can show, if not, wait to show
	// If it's able to show, it will lock the device in portrait orientation and show the popup
	// when the popup is closed, the device orientation will go back to it's previous state
	public void ShowPopup()
	{
		if (!CanShowPopup() )
		{
			WaitToShowFailsafe();
			return;
		}

		StopAllCoroutines();

		Director.ToggleAutoRotation(false, 0);

		if (Director.LastScreenOrientation == ScreenOrientation.LandscapeLeft || Director.LastScreenOrientation == ScreenOrientation.LandscapeRight)
		{
			Screen.orientation = ScreenOrientation.Portrait;
			DeviceManager.ForceUpdateOrientationChange();
		}

		promptPopup = CanvasManager.PopupHolder.ShowPrompt(Localization.GetText("Did Your Page Scan?"), () =>
		{
			StartCoroutine(WaitToShowPopup());
			Director.ToggleAutoRotation(ARCanvas.Instance.Background.sprite == null, 0);
			Screen.orientation = ScreenOrientation.AutoRotation;
		},
		() =>
		{
			playScreen.ToggleUI(false);
			playScreen.ToggleMarkerTrackerUpdate(false);
			ARManager.Instance.ToggleTracking(false);

			bookAndPagesPopup = CanvasManager.PopupHolder.ShowPopup<BookAndPagesPopup>(null);

			bookAndPagesPopup.OnClosed = p =>
			{
				bookAndPagesPopup = null;
				playScreen.ToggleUI(true);
				ARManager.Instance.SubscribeMarkersToARUpdate();
				playScreen.ToggleMarkerTrackerUpdate(true);
				ARManager.Instance.ToggleTracking(true);
				WaitToShowFailsafe();

			};
		});
	}

	public bool CanShowPopup()
	{
		// Looks for other popups open
		if (CanvasManager.PopupHolder.CurrentPopup != null)
		{
			return false;
		}

		// Avoid loop when at record mode
		if (playScreen.IsInRecordMode)
		{
			return false;
		}

		// Don't show screen when model is visible
		if (ModelsHolder.ModelsCount > 0)
		{
			return false;
		}

		return true;
	}

	public void ClosePopup()
	{
		if (promptPopup != null)
		{
			promptPopup.Close();
		}

		if (bookAndPagesPopup != null)
		{
			bookAndPagesPopup.Close();
		}
	}
}
