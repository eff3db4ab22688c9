/*
 * Asks the canvas manager to load the view chosen in the inspector. Subclasses can override
 * LoadView.
 */
using UnityEngine;

public class LoadViewButton : MonoBehaviour {

	[SerializeField]
	protected Views targetView;

	public virtual void LoadView () {
		CanvasManager.LoadView(targetView);
	}
}
