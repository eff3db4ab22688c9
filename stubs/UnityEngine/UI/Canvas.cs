// Stand-in for Unity's Canvas, CanvasGroup (UnityEngine) and GraphicRaycaster (UnityEngine.UI):
// plain data; a CanvasGroup that is not interactable or lets raycasts through stops UITap.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public bool overrideSorting;
		public int sortingOrder;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}
}

namespace UnityEngine.UI
{
	public class GraphicRaycaster : UIBehaviour
	{
	}
}
