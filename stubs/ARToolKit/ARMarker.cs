// Stand-in for the AR SDK's ARMarker and MarkerType: an NFT marker (a printed page) that the
// tracker loads; ARController reports it found when the player's feed (ARFeed) names its
// NFTDataName, and lost when it no longer does. Found, it drives its tracked object (the
// ARKeepTrackedObject whose MarkerTag is this Tag) as the SDK did.
using System;
using UnityEngine;

public enum MarkerType { Square, SquareBarcode, Multimarker, NFT }

public class ARMarker : MonoBehaviour
{
	// The frame is taken as the page seen at this resolution, which gives the page's size in metres.
	private const float FrameDotsPerMetre = 150f / 0.0254f;

	public static event Action<ARMarker> OnMarkerFound;
	public static event Action<ARMarker> OnMarkerLost;

	// How many markers the tracker has loaded.
	public static int LoadedMarkers { get; internal set; }

	public MarkerType MarkerType;
	public string Tag;
	public string NFTDataName;
	public bool Filtered;
	public float FilterSampleRate;
	public float FilterCutoffFreq;

	// The page's size in metres; known once the tracker has found it.
	public float NFTWidth { get; private set; }
	public float NFTHeight { get; private set; }

	internal bool Visible { get; private set; }
	internal bool Subscribed { get; private set; } = true;

	private ARKeepTrackedObject trackedObject;

	public ARKeepTrackedObject TrackedObject
	{
		get
		{
			if (trackedObject == null || trackedObject.MarkerTag != Tag)
			{
				LinkTrackedObject();
			}
			return trackedObject;
		}
	}

	public void SubscribeToMarkerUpdate()
	{
		Subscribed = true;
	}

	// Takes the marker out of tracking; lostNow reports a found marker lost at once instead of on the next frame.
	public void UnsubscribeToMarkerUpdate(bool lostNow)
	{
		Subscribed = false;
		if (lostNow && Visible)
		{
			Lose();
		}
	}

	internal void LinkTrackedObject()
	{
		trackedObject = null;
		foreach (ARKeepTrackedObject candidate in FindObjectsOfType<ARKeepTrackedObject>())
		{
			if (candidate.MarkerTag == Tag)
			{
				trackedObject = candidate;
				candidate.Marker = this;
				return;
			}
		}
	}

	internal void Find(Texture2D frame)
	{
		NFTWidth = frame.width / FrameDotsPerMetre;
		NFTHeight = frame.height / FrameDotsPerMetre;
		Visible = true;
		if (TrackedObject != null)
		{
			TrackedObject.ExtractAndLoad();
		}
		OnMarkerFound?.Invoke(this);
	}

	internal void Lose()
	{
		Visible = false;
		OnMarkerLost?.Invoke(this);
		if (TrackedObject != null)
		{
			TrackedObject.Reset();
		}
	}
}
