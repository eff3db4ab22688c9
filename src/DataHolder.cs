/*
 * Attaches an arbitrary object to a GameObject through an untyped Data property, which readers
 * must cast back.
 */
using UnityEngine;

public class DataHolder : MonoBehaviour
{
	public object Data { get; set; }
}
