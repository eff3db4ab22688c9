/*
 * Adds a click or tap on the required collider as one more delayable event, raised through the
 * base Invoke.
 */
using UnityEngine;

/// <summary>
/// Basic calls to certain events.
/// </summary>
[RequireComponent(typeof(Collider))]
public class TouchEventExposer : SimpleEventExposer
{
    [SerializeField] protected ExposedEvent onMouseDown;

    private void OnMouseDown()
    {
        Invoke(onMouseDown);
    }
}
