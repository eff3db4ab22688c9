/*
 * Fires inspector-configured UnityEvents on the enable, awake, start, disable and destroy
 * callbacks, each optionally after a delay. Every callback goes through Invoke, which either
 * raises the event at once or waits first (a coroutine, or a delayed call for disable and destroy).
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Basic calls to certain events.
/// </summary>
public class SimpleEventExposer : MonoBehaviour
{
    /// <summary>
    /// One configurable hook: the event to raise and how many seconds to wait before raising it.
    /// </summary>
    [System.Serializable]
    public class ExposedEvent
    {
        public UnityEvent OnEvent;
        public float Delay;
    }

    [SerializeField] protected ExposedEvent onEnable;
    [SerializeField] protected ExposedEvent onAwake;
    [SerializeField] protected ExposedEvent onStart;
    [SerializeField] protected ExposedEvent onDisable;
    [SerializeField] protected ExposedEvent onDestroy;

    private void OnEnable()
    {
        Invoke(onEnable);
    }

    private void Awake()
    {
        Invoke(onAwake);
    }

    private void Start()
    {
        Invoke(onStart);
    }


    private void OnDisable()
    {
        Invoke(onDisable);
    }

    private void OnDestroy()
    {
        Invoke(onDestroy);
    }

    /// <summary>
    /// A Delay of zero or less raises the event synchronously. A positive Delay defers it to a
    /// coroutine on this component, and that coroutine stops if the GameObject is deactivated or
    /// destroyed before the wait ends. The disable and destroy hooks run as the object goes
    /// inactive or away, when it can run no coroutine, so their wait runs on a delayed call.
    /// </summary>
    protected void Invoke(ExposedEvent e)
    {
        if (e.OnEvent == null) return;
        
        if (e.Delay > 0 && (e == onDisable || e == onDestroy))
        {
            DOVirtual.DelayedCall(e.Delay, e.OnEvent.Invoke, false);
        }
        else if (e.Delay > 0)
        {
            StartCoroutine(InvokeAfterDelay(e, e.Delay));
        }
        else
        {
            e.OnEvent.Invoke();
        }
    }

    protected IEnumerator InvokeAfterDelay(ExposedEvent e, float delay)
    {
        yield return new WaitForSeconds(delay);
        e.OnEvent.Invoke();
    }
}
