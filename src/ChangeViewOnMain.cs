/*
 * Sets the Button on the same object to load the PageSelect view when clicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI; 

public class ChangeViewOnMain : MonoBehaviour
{
	void Start ()
	{
		GetComponent<Button> ().onClick.AddListener (delegate
			{
				CanvasManager.LoadView(Views.PageSelect);
			});
	}
}
