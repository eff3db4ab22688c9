/*
 * Holds ARToolKit tracking settings in a ScriptableObject asset that is loaded lazily from
 * Resources and reached through Instance. Getters only return the stored value. Each setter stores
 * the value and pushes it to the live ARController singleton, or to every marker that singleton
 * currently holds, so a change takes effect at once. Every setter touches ARController.Instance,
 * so the controller must exist before any setting is changed.
 */
using UnityEngine;

/// <summary>
/// 核心配置。
/// </summary>
public class ARConfig : ScriptableObject

{
    [SerializeField]
    private ARController.ARToolKitThresholdMode thresholdMode;
    [SerializeField]
    private bool allMarkersFiltered = false;
    [SerializeField]
    private MarkerType currentTrackedMarkerType = MarkerType.NFT;
    /// <summary>
    /// Reaches the controller only while it is in manual threshold mode; see the Threshold setter.
    /// </summary>
    [SerializeField]
    private int threshold = 200;
    [SerializeField]
    private float borderSize = 0.25f;
    [SerializeField]
    private float filterSampleRate = 30f;
    [SerializeField]
    private float filterCutOffFreq = 15f;

    /// <summary>
    /// Cached asset; it stays null until Init loads it successfully.
    /// </summary>
    private static ARConfig instance;

    public static ARConfig Instance
    {
        get
        {
            Init();
            return instance;
        }
    }

    /// <summary>
    /// 初始化配置
    /// </summary>
    public static void Init()
    {
        if (instance == null)
        {
            // If no ARConfig asset exists at this Resources path, the cast yields null. Instance
            // then returns null, and each later access tries the load again.
            instance = Resources.Load("Configuration/ARConfig") as ARConfig;
            ARController.Log("ARConfig initialized.");
        }
    }

    /// <summary>
    /// 阈值模式
    /// </summary>
    public ARController.ARToolKitThresholdMode ThresholdMode
    {
        get { return thresholdMode; }
        set
        {
            thresholdMode = value;
            ARController.Instance.VideoThresholdMode = thresholdMode;
            ARController.Log("Thresholdmode switched to " + thresholdMode.ToString("G") + ".");
        }
    }

    /// <summary>
    /// 阈值
    /// </summary>
    public int Threshold
    {
        get { return threshold; }
        set
        {
            // This tests the controller's current mode, not the stored thresholdMode field. In any
            // other mode the new value is dropped silently and the old one is kept.
            if (ARController.Instance.VideoThresholdMode == ARController.ARToolKitThresholdMode.Manual)
            {
                threshold = value;
                ARController.Instance.VideoThreshold = threshold;
            }
        }
    }

    /// <summary>
    /// 边框大小
    /// </summary>
    public float BorderSize
    {
        get { return borderSize; }
        set
        {
            borderSize = value;
            ARController.Instance.BorderSize = borderSize;
            ARController.Log("Tracked Bordersize for Square Markers change to " + borderSize + ".");
        }
    }

    /// <summary>
    /// 识别的Marker类型。
    /// </summary>
    public MarkerType CurrentTrackedMarkerType
    {
        get { return currentTrackedMarkerType; }
        set
        {
            currentTrackedMarkerType = value;
            // The field is assigned before SetTrackedObjects runs, so anything that call reads
            // from this config already sees the new type.
            ARController.Instance.SetTrackedObjects();
            ARController.Log("CurrentTrackedMarkerType switched to " + currentTrackedMarkerType.ToString("G") + ".");
        }
    }

    /// <summary>
    /// 是否应用滤波算法。
    /// </summary>
    public bool Filtered {
        get { return allMarkersFiltered; }
        set
        {
            allMarkersFiltered = value;
            // Only markers the controller holds right now are updated; markers added later do not
            // get this value from here.
            foreach (ARMarker marker in ARController.Instance.Markers)
            {
                marker.Filtered = allMarkersFiltered;
            }
        }
    }

    /// <summary>
    /// 滤波算法的采样频率。
    /// </summary>
    public float FilterSampleRate {
        get { return filterSampleRate; }
        set
        {
            filterSampleRate = value;
            foreach (ARMarker marker in ARController.Instance.Markers)
            {
                marker.FilterSampleRate = filterSampleRate;
            }
        }
    }

    /// <summary>
    /// 滤波算法的截断频率。
    /// </summary>
    public float FilterCutOffFreq {
        get { return filterCutOffFreq; }
        set
        {
            filterCutOffFreq = value;
            foreach (ARMarker marker in ARController.Instance.Markers)
            {
                marker.FilterCutoffFreq = filterCutOffFreq;
            }
        }
    }
}
