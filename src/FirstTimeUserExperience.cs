/*
 * Walks a tutorial through the elements array: each step waits until its element is active up the
 * hierarchy, then adds a Canvas drawn at sorting order 3 plus a GraphicRaycaster so it shows above
 * the rest and takes taps. Taps and certain game events call NextStep, which lowers the current
 * element and raises the next.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class FirstTimeUserExperience : MonoBehaviour 
{
	[SerializeField] private GameObject[] elements;
	private int currentElementShown;
	private Button backgroundBlocker;
	private bool mainScrollInit;
	private bool filterScrollInit;
	/// <summary>
	/// Index of the element whose showing enables the FilterSelected advance; 7 means the eighth
	/// element.
	/// </summary>
	private int filterScrollPosition = 7;

	private void Start()
	{
		backgroundBlocker = GetComponent<Button>();

		// Taps on this object's own Button, which covers the background, also advance the
		// tutorial.
		backgroundBlocker.onClick.AddListener(delegate 
		{
			StartCoroutine(NextStep());
		});

		StartCoroutine(FirstCall());

		GameEventManager.OnGameEvent += HandleOnGameEvent;
		CanvasManager.OnViewChanged += HandleOnViewChange; 

		foreach (GameObject element in elements)
		{
			Button btn = element.GetComponent<Button>();

			if (btn != null)
			{
				btn.onClick.AddListener(delegate
				{
					StartCoroutine(NextStep());
				});
			}
		}
	}

	private void OnDisable()
	{
		GameEventManager.OnGameEvent -= HandleOnGameEvent;
		CanvasManager.OnViewChanged -= HandleOnViewChange;
	}

	private void HandleOnViewChange(View currentView)
	{
		if(currentView.ViewId == Views.Main)
		{
			Debug.LogError("Main Screen Loaded");
		}
	}

	private void HandleOnGameEvent(GameEvent gameEvent)
	{
		// Book loads advance only after the first element is raised and while on Main; since &&
		// binds tighter than ||, BackgroundSelected advances on Play whenever it fires, while
		// FilterSelected also needs filterScrollInit.
		if(gameEvent.Type == GameEventType.ColorBookLoaded && mainScrollInit)
		{
			if(CanvasManager.CurrentView.ViewId == Views.Main)
			{
				StartCoroutine(NextStep());
			}
		}
		else if (gameEvent.Type == GameEventType.BackgroundSelected || gameEvent.Type == GameEventType.FilterSelected && filterScrollInit)
		{
			if(CanvasManager.CurrentView.ViewId == Views.Play)
			{
				StartCoroutine(NextStep());
			}
		}
	}

	IEnumerator FirstCall()
	{
		if(elements.Length > 0)
		{
			// Polls every quarter second because the element may sit under an inactive parent.
			while(!IsEnable(elements[currentElementShown]))
			{
				yield return new WaitForSeconds(0.25f);
			}

			Canvas elementCanvas = elements[currentElementShown].AddComponent<Canvas>();

			elementCanvas.overrideSorting = true;
			elementCanvas.sortingOrder = 3;
			elements[currentElementShown].AddComponent<GraphicRaycaster>();

			mainScrollInit = true;
		}

		yield return null;
	}

	IEnumerator NextStep()
	{
		// Until the current element has its Canvas, FirstCall or an earlier NextStep is still
		// waiting for it, and this tap is ignored.
		Canvas shown = elements[currentElementShown].GetComponent<Canvas>();
		if (shown == null)
		{
			yield break;
		}
		shown.overrideSorting = false;

		// After the last element the whole overlay deactivates, ending the tutorial.
		if(currentElementShown != elements.Length - 1)
		{
			currentElementShown++;

			while(!IsEnable(elements[currentElementShown]))
			{
				yield return new WaitForSeconds(0.25f);
			}

			Canvas elementCanvas = elements[currentElementShown].AddComponent<Canvas>();

			elementCanvas.overrideSorting = true;
			elementCanvas.sortingOrder = 3;

			elements[currentElementShown].AddComponent<GraphicRaycaster>();

			if (currentElementShown == filterScrollPosition)
			{
				filterScrollInit = true;
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// True only when obj and every ancestor have activeSelf set, checked recursively up to the
	/// root.
	/// </summary>
	private bool IsEnable(GameObject obj)
	{
		if (obj.activeSelf)
		{
			if (obj.transform.parent != null)
			{
				return IsEnable(obj.transform.parent.gameObject);
			}
			else
			{
				return true;
			}
		}
		else
		{
			return false;
		}
	}
}
