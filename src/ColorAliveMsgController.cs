using UnityEngine;

public class ColorAliveMsgController : MonoBehaviour {
	public ColorAliveMsg msgCounter;

	/// <summary>
	/// Subscribes to CanvasManager.OnViewChanged while enabled and asks ColorAliveMsg to show its
	/// hint on a switch to the Main view, at most once while Director's colorAliveMsgCounted flag
	/// stays false.
	/// </summary>
	void OnEnable(){
		CanvasManager.OnViewChanged += OnViewChanged;
	}

	/// <summary>
	/// The event is static, so unsubscribing here stops it calling into a disabled or destroyed
	/// component.
	/// </summary>
	void OnDisable (){
		CanvasManager.OnViewChanged -= OnViewChanged;
	}

	void OnViewChanged (View view){
		Debug.LogError("ColorAliveMsgController view changed");
		if (view.ViewId == Views.Main) {
			Debug.LogError("ColorAliveMsgController view changed to Main");
			if (msgCounter != null && !Director.Instance.colorAliveMsgCounted) {
				msgCounter.ShowMsg ();
				Director.Instance.colorAliveMsgCounted = true;
			}
		}
	}
}
