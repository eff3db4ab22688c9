// Stand-in for the AR SDK's ARController (ARToolKit for Unity, as the project's modified copy is
// called): starts and stops the video and the tracker, holds the markers, shows the player's camera
// frame in VideoTexture0 (rows in the tracker's order: the image's top row first) and, each frame
// (from ARRunner), reports the marker that the player names (ARFeed) found or lost, driving its
// tracked object as the SDK did.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ARController : MonoBehaviour
{
	public enum ARToolKitThresholdMode { Manual, Median, Otsu, Adaptive, Bracketing }

	public static ARController Instance { get; private set; }

	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public ARToolKitThresholdMode VideoThresholdMode { get; set; }
	public int VideoThreshold { get; set; }
	public float BorderSize { get; set; }
	public bool UseNativeGLTexturingIfAvailable { get; set; }
	public string videoCParamName0 = "camera_para";
	public bool UpdateCameraTexture { get; set; } = true;

	public bool Running { get; private set; }
	public bool TrackerActive { get; private set; }
	public bool Ready { get { return Running && TrackerActive; } }
	public List<ARMarker> Markers { get; } = new List<ARMarker>();
	public Texture2D VideoTexture0 { get; private set; }
	public GameObject VideoSource0 { get { return videoSource; } }

	private GameObject videoSource;
	private bool useVideoBackground = true;
	private bool detecting = true;
	private int shownFrame = -1;
	private Action onStarted;

	public bool UseVideoBackground
	{
		get { return useVideoBackground; }
		set
		{
			useVideoBackground = value;
			if (videoSource != null)
			{
				videoSource.SetActive(value);
			}
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	public void StartAR()
	{
		Running = true;
		ARRunner.Ensure();
		SetupVideoSource(false);
	}

	public void StopAR()
	{
		StopTracking();
	}

	// Loads the markers into the tracker and starts it; onStarted runs on a later frame, once it runs.
	public void StartTracking(ARMarker[] markers, Action onStarted = null)
	{
		if (markers != null)
		{
			Markers.Clear();
			Markers.AddRange(markers);
		}
		this.onStarted = onStarted;
		ARMarker.LoadedMarkers = Markers.Count;
		TrackerActive = true;
		StartAR();
	}

	public void StartTracking(Action onStarted, ARMarker[] markers)
	{
		StartTracking(markers, onStarted);
	}

	// Stops the tracker and the video: Running, TrackerActive and Ready go false, a found marker is lost.
	public void StopTracking()
	{
		Running = TrackerActive = false;
		onStarted = null;
		ARMarker.LoadedMarkers = 0;
		foreach (ARMarker marker in Markers.ToArray())
		{
			if (marker != null && marker.Visible)
			{
				marker.Lose();
			}
		}
	}

	public void StartTrackingMarkers()
	{
		detecting = true;
	}

	public void StopTrackingMarkers()
	{
		detecting = false;
	}

	// Links each marker again to the tracked object that carries its tag.
	public void SetTrackedObjects()
	{
		foreach (ARMarker marker in Markers)
		{
			if (marker != null)
			{
				marker.LinkTrackedObject();
			}
		}
	}

	// One camera (the player's feed) serves both sides; this (re)builds the video background.
	public void SetupVideoSource(bool front)
	{
		if (VideoTexture0 == null)
		{
			VideoTexture0 = ARFeed.Frame != null ? new Texture2D(ARFeed.Frame.width, ARFeed.Frame.height) : new Texture2D(Screen.width, Screen.height);
		}
		if (videoSource == null)
		{
			videoSource = new GameObject("Video source 0");
			var renderer = videoSource.AddComponent<MeshRenderer>();
			renderer.material = new Material(Shader.Find("Unlit/Texture"));
			renderer.material.mainTexture = VideoTexture0;
			videoSource.SetActive(useVideoBackground);
		}
	}

	public void SetupVideoConfiguration(bool front)
	{
	}

	// One frame of the video and the tracker.
	internal void Tick()
	{
		if (!Running)
		{
			return;
		}
		if (UpdateCameraTexture && ARFeed.Frame != null && shownFrame != ARFeed.Version)
		{
			ShowFrame(ARFeed.Frame);
			shownFrame = ARFeed.Version;
		}
		if (onStarted != null && TrackerActive)
		{
			Action started = onStarted;
			onStarted = null;
			started();
		}
		foreach (ARMarker marker in Markers.ToArray())
		{
			if (marker == null)
			{
				continue;
			}
			bool seen = TrackerActive && detecting && marker.Subscribed && ARFeed.MarkerName != null && ARFeed.MarkerName == marker.NFTDataName;
			if (seen && !marker.Visible)
			{
				marker.Find(ARFeed.Frame);
			}
			else if (!seen && marker.Visible)
			{
				marker.Lose();
			}
			if (marker.Visible && marker.TrackedObject != null)
			{
				marker.TrackedObject.UpdateTracking();
			}
		}
	}

	// Copies the frame with its rows reversed: the tracker's row 0 is the image's top row.
	private void ShowFrame(Texture2D frame)
	{
		int w = frame.width, h = frame.height;
		if (VideoTexture0 == null || VideoTexture0.width != w || VideoTexture0.height != h)
		{
			VideoTexture0 = new Texture2D(w, h);
			if (videoSource != null)
			{
				videoSource.GetComponent<MeshRenderer>().material.mainTexture = VideoTexture0;
			}
		}
		Color32[] src = frame.GetPixels32();
		var dst = new Color32[src.Length];
		for (int y = 0; y < h; y++)
		{
			Array.Copy(src, (h - 1 - y) * w, dst, y * w, w);
		}
		VideoTexture0.SetPixels32(dst);
		VideoTexture0.Apply();
	}
}
