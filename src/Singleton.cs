using UnityEngine;

/// <summary>
/// Base of the app's one-of-a-kind MonoBehaviours.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
}
