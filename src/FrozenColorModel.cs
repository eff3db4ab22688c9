/*
 * Shares one aurora effect among all enabled instances of this ColorModel subtype. The first
 * instance enabled while none exists instantiates the prefab under its own Camera's transform and
 * turns it to match the last screen orientation; each enable shows it, and it is hidden when the
 * last instance disables. Leaving the Play view destroys it, so the next enable builds a new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class FrozenColorModel : ColorModel 
{
	private static GameObject Aurora;
	private GameObject auroraPrefab;
	/// <summary>
	/// Enabled instances; its count decides when the shared aurora is hidden.
	/// </summary>
	private static List<FrozenColorModel> FrozenModels = new List<FrozenColorModel>();

	protected override void Awake() 
	{
		base.Awake();

		CanvasManager.OnViewChanged += HandleOnViewChanged;
		GameEventManager.OnGameEvent += HandleOnGameEvent;

		auroraPrefab = Resources.Load("Effects/AuroraBorealis") as GameObject;
	}

	private static void HandleOnGameEvent(GameEvent gameEvent)
	{

	}

	private static void HandleOnViewChanged(View currentView)
	{
		if (currentView.ViewId != Views.Play)
		{
			Destroy(Aurora);
		}
	}

	private void OnEnable()
	{
		if (Aurora == null && auroraPrefab != null)
		{
			Aurora = Instantiate(auroraPrefab);

			GameObject targetParent = GameObject.Find("RecordCamera");

			Aurora.transform.SetParent(GetComponent<Camera>().transform, false);

			// InitialARCameraRotation is indexed as LandscapeLeft 0, Portrait 1, LandscapeRight 2,
			// PortraitUpsideDown 3; any other orientation keeps the prefab's rotation.
			if (Director.LastScreenOrientation == ScreenOrientation.LandscapeLeft)
			{
				Aurora.transform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[0]);
			}
			else if (Director.LastScreenOrientation == ScreenOrientation.PortraitUpsideDown)
			{
				Aurora.transform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[3]);
			}
			else if (Director.LastScreenOrientation == ScreenOrientation.LandscapeRight)
			{
				Aurora.transform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[2]);
			}
			else if (Director.LastScreenOrientation == ScreenOrientation.Portrait)
			{
				Aurora.transform.localRotation = Quaternion.Euler(Director.InitialARCameraRotation[1]);
			}
		}

		if (Aurora != null)
		{
			Aurora.SetActive(true);
		}
		
		if (!FrozenModels.Contains(this))
		{
			FrozenModels.Add(this);
		}
	}

	private void OnDisable()
	{
		FrozenModels.Remove(this);

		if (FrozenModels.Count == 0 && Aurora != null)
		{
			Aurora.SetActive(false);
		}

		CanvasManager.OnViewChanged -= HandleOnViewChanged;
		GameEventManager.OnGameEvent -= HandleOnGameEvent;
	}
}
