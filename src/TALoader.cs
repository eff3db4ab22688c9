/*
 * Exposes three TextAsset fields for the inspector and has no behaviour of its own.
 */
using UnityEngine;

public class TALoader : MonoBehaviour
{


    public TextAsset ta0, ta1, ta2;
}
