/*
 * Searches a transform's whole hierarchy, inactive children included, for the first transform with
 * an exactly matching name. It gives null when nothing matches, and it returns t itself when t's
 * own name matches.
 */
using UnityEngine;
using System.Linq;

public static class TransformExtended
{
    public static Transform GetChildTransformWithName(this Transform t, string childTransformName)
    {
        var componentsInChildren = t.GetComponentsInChildren<Transform>(true);
        return componentsInChildren.FirstOrDefault(x => x.name == childTransformName);
    }
}
