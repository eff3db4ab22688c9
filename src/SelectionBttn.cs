/*
 * Toggles a button's filled look, with one static reference to the last toggled button shared by
 * every instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectionBttn : MonoBehaviour {
	public Image buttnTex;

	private bool
	selected;

	private static SelectionBttn
	lastSelectedBttn;

	private BundleLoader
	bundleLoader;

	/// <summary>
	/// Before applying the value, the last toggled button's flag and fill are flipped. For example,
	/// after A is toggled on, toggling B flips A off and B on, and toggling A again turns A off and
	/// clears the reference.
	/// </summary>
	bool Selected {
		set {
			if (lastSelectedBttn != null) {
				lastSelectedBttn.selected = !lastSelectedBttn.selected;
				lastSelectedBttn.buttnTex.fillCenter = !lastSelectedBttn.buttnTex.fillCenter;
			}
			selected = value;
			buttnTex.fillCenter = value;
			if (lastSelectedBttn == this) {
				lastSelectedBttn = null;
			} else {
				lastSelectedBttn = this;
			}
		}
	}

	void Start () {
		bundleLoader = FindObjectOfType<BundleLoader> ();
	}

	public void Toggle() {
		Selected = !selected;
	}
}
