/*
 * On start, finds the tagged transition panel and runs a fade that loads no scene.
 */
using UnityEngine;

public class Scene2 : MonoBehaviour {

	FadeSceneTransition fadeTransition;
	// Use this for initialization
	void Start () {
		fadeTransition = GameObject.FindGameObjectWithTag("SceneTransitionPanel").GetComponent<FadeSceneTransition>();	
		fadeTransition.MoveToScene (null);
	}		
}
