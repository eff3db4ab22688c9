/*
 * Writes the application version into the assigned Text when the scene starts, and does nothing if
 * no Text is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionLabel : MonoBehaviour {

	public Text labelVersion;

	// Use this for initialization
	void Start () 
	{
		if(labelVersion != null)
		{
			labelVersion.text = Application.version;
		}
	}
}
