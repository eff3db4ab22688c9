/*
 * Asset for one coloring page: it names the bundle that holds the page's model and the AR marker,
 * holds the preview and sample textures, and exposes them read-only. BookId is the only settable
 * value, and the owning book stamps it at runtime.
 */
using UnityEngine;

public class ColorPageDefinition : ScriptableObject
{
    #region Private properties

    [SerializeField]
    private string bundleFilename;

    [SerializeField]
    private string uniqueModelId;

    [SerializeField]
    private string markerName;

    [SerializeField]
    private Sprite preview;
    [SerializeField]
    private Texture2D coloredPageSample;

    [SerializeField]
    private Texture2D uncoloredPageSample;

    [SerializeField]
    private Texture2D gizmoPreview;

    #endregion

    #region Public properties
    public string MarkerName
    {
        get
        {
            // An empty markerName falls back to the asset's own name. A null markerName does not
            // equal string.Empty, so null is returned as is.
            return markerName == string.Empty ? name : markerName;
        }
    }
    public string UniqueModelId
    {
        get
        {
            return uniqueModelId;
        }
    }
    public Sprite Preview
    {
        get
        {
            return preview;
        }
    }
    /// <summary>
    /// An auto-property, so Unity does not serialize it; it holds a value only after
    /// ColorBookDefinition.OnEnable sets it.
    /// </summary>
    public string BookId
    {
        get;
        set;
    }
    public Texture2D ColoredPageSample
    {
        get
        {
            return coloredPageSample;
        }
    }
    public Texture2D UncoloredPageSample
    {
        get
        {
            return uncoloredPageSample;
        }
    }
    public Texture2D GizmoPreview
    {
        get { return gizmoPreview; }
    }
    public string BundleFilename
    {
        get
        {
            return bundleFilename;
        }
    }
    #endregion
}
