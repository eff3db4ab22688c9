/*
 * A component with no fields or behaviour.
 */
using UnityEngine;

public class InAppControls : MonoBehaviour {
	
}
