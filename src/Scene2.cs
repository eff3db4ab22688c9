/*
 * On start, finds the tagged transition panel and runs a fade that loads no scene.
 */
using UnityEngine;

public class Scene2 : MonoBehaviour {

	FadeSceneTransition fST;
	// Use this for initialization
	void Start () {
		fST = GameObject.FindGameObjectWithTag("SceneTransitionPanel").GetComponent<FadeSceneTransition>();	
		fST.MoveToScene (null);
	}		
}
