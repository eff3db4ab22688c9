/*
 * Exposes a serialized Component read-only through the FilterEffect property.
 */
using UnityEngine;

public class Filter : MonoBehaviour
{
	[SerializeField] private Component filterEffect;

	public Component FilterEffect { get { return filterEffect; } }
}
