using UnityEngine;
using UnityEngine.SceneManagement;
/// <summary>
/// Loads the SelectIp scene as soon as this object starts.
/// </summary>
public class GoToSelectIP : MonoBehaviour {

	// Use this for initialization
	void Start () {
		SceneManager.LoadScene ("SelectIp");
	}
	
}
