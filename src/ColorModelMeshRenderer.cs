/*
 * Wraps one renderer of a ColorModel and keeps a Mesh for it. A skinned mesh is baked into a new
 * Mesh placed on the object's MeshFilter, and re-baked at each frame end while IsBakingMesh is
 * set. Visibility callbacks tell the parent to start or cancel its return-to-origin countdown.
 * They do this only while the parent and all its ancestors are active and the Play view is
 * showing.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Color Alive/Color Model Mesh Renderer")]
public class ColorModelMeshRenderer : MonoBehaviour
{
	[SerializeField]
	protected Renderer modelRenderer;
	[SerializeField]
	protected SkinnedMeshRenderer skinnedMesh;
	[SerializeField]
	protected MeshFilter meshFilter;
	[SerializeField]
	protected Mesh mesh;

	public bool IsBakingMesh { get;  set; }
	
	public Renderer Renderer { get {  return modelRenderer; } }
	public Mesh Mesh { get { return mesh; } }
	public ColorModel Parent { get;  set; }

	private Vector3 defaultBoxColliderSize;
	private Vector3 defaultBoxColliderCenter;

	void Awake() 
	{
		modelRenderer = gameObject.GetOrAddComponent<Renderer>();

		skinnedMesh = gameObject.GetComponent<SkinnedMeshRenderer>();
		meshFilter = gameObject.GetOrAddComponent<MeshFilter>();

		// For a skinned mesh, a new Mesh is put on the filter and baked with the current pose;
		// otherwise the filter's own mesh is used.
		if (skinnedMesh != null) {
			mesh = new Mesh();
			meshFilter.mesh = mesh;
			skinnedMesh.BakeMesh(mesh);
		} else {
			mesh = meshFilter.mesh;
		}
	}

    void OnEnable()
    {
		StartCoroutine(BakeMeshCoroutine());
    }

    void OnDisable()
    {
		StopAllCoroutines();
    }
    
    void OnBecameVisible()
    {
        // Parent is assigned by ColorModel.SetComponents, so these callbacks rely on that having
        // run.
        if (IsEnable(Parent.gameObject) && CanvasManager.CurrentView != null && CanvasManager.CurrentView.ViewId == Views.Play)
        {
            Parent.StopRepositionModel();
        }
    }
    
    void OnBecameInvisible()
    {
        if (IsEnable(Parent.gameObject) && CanvasManager.CurrentView != null && CanvasManager.CurrentView.ViewId == Views.Play)
        {
            Parent.StartRepositionModel();
        }
    }

 	public void ToggleMeshCollider(bool enabled)
    {
	}

	public Vector3 RelativeScale { get; protected set; }
	
	IEnumerator BakeMeshCoroutine()
    {
		// The loop runs only for skinned meshes; for a plain mesh the coroutine ends at once.
		while (skinnedMesh != null) {
			
			if (IsBakingMesh) {
				skinnedMesh.BakeMesh(mesh);
			}

			if (Parent != null) {

				// RelativeScale is the inverse of the parent's scale, e.g. a parent scale of (2,
				// 4, 0.5) gives (0.5, 0.25, 2).
				RelativeScale = new Vector3(1.0f / Parent.transform.localScale.x, 1.0f / Parent.transform.localScale.y, 1.0f / Parent.transform.localScale.z);
			}
            
            yield return new WaitForEndOfFrame();
        }
	}

    /// <summary>
    /// Walks up the hierarchy and returns true only if the object and every ancestor are
    /// activeSelf.
    /// </summary>
    bool IsEnable(GameObject obj)
    {
        if (obj.activeSelf)
        {
            if(obj.transform.parent != null)
            {
                return IsEnable(obj.transform.parent.gameObject);
            }else{
                return true;
            }
        }
        return false;
    }
}
