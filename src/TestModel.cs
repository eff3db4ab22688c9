/*
 * Spawns the model prefab at this object's position, plays its touch animation after 6 seconds and
 * destroys it 8 seconds later, so a new instance appears every 14 seconds.
 */
using UnityEngine;
using System.Collections;

public class TestModel : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine(TestModelLoop());
	}

	[SerializeField]
	GameObject model;

	IEnumerator TestModelLoop(){

		while(true){
			GameObject modelInstance = Instantiate(model);

			modelInstance.transform.localPosition = this.transform.localPosition;

			yield return new WaitForSeconds(6);

			// The prefab must carry a ColorModel component.
			modelInstance.GetComponent<ColorModel>().PerformTouchAnimation();

			yield return new WaitForSeconds(8);

			Destroy(modelInstance);
		}
	}
}
