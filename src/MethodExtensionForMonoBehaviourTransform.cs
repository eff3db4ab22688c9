/*
 * Extension helpers that fetch a component or add it when it is absent, return an existing
 * reference or look one up, and switch a GameObject's active state.
 */
using UnityEngine;

public static class MethodExtensionForMonoBehaviourTransform
{
    /// <summary>
    /// Gets or add a component. Usage example:
    /// BoxCollider boxCollider = transform.GetOrAddComponent<BoxCollider>();
    /// </summary>
    /// <returns>The or add component.</returns>
    /// <param name="child">Child.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static T GetOrAddComponent<T>(this Component child) where T : Component
    {
        // Unity's null check also treats a destroyed component as missing, and in that case a new
        // one is added.
        T result = child.GetComponent<T>();
        if (result == null)
        {
            result = child.gameObject.AddComponent<T>();
        }
        return result;
    }

    public static T GetOrAddComponent<T>(this GameObject child) where T : Component
    {
        T result = child.GetComponent<T>();
        if (result == null)
        {
            result = child.AddComponent<T>();
        }
        return result;
    }

    /// <summary>
    /// Returns the given reference when it is set. Otherwise it looks the component up on the same
    /// GameObject and throws UnityException if none exists.
    /// </summary>
    public static T GetComponentReference<T>(this Component child, T component) where T : Component
    {
        if (component != null)
        {
            return component;
        }
        T comp = child.GetComponent<T>();
        if (comp == null)
        {
            throw new UnityException("Missing component");
        }
        component = comp;
        return comp;
    }

    public static void Activate(this GameObject obj)
    {
        obj.SetActive(true);
    }

    public static void Deactivate(this GameObject obj)
    {
        obj.SetActive(false);
    }
}
