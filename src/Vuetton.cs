/*
 * A lightweight button that runs one assigned action on pointer click and another on pointer down,
 * through Unity's event system interfaces.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class Vuetton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
    protected Action _onPointerClickAction;
    public Action OnPointerClickAction
    {
        get
        {
            return _onPointerClickAction;
        }

        set
        {
            // Assigning replaces any earlier handler instead of adding to it, so each button runs
            // only the last action set. Using += through the property still combines handlers.
            _onPointerClickAction = null;
            _onPointerClickAction = value;
        }
    }

    protected Action _onPointerDownAction;
    public Action OnPointerDownAction
    {
        get
        {
            return _onPointerDownAction;
        }

        set
        {
            _onPointerDownAction = null;
            _onPointerDownAction = value;
        }
    }

    //---------------------------------------------------------------
    // IPointerClickHandler

    public virtual void OnPointerClick(PointerEventData pData)
    {
        // When no action is assigned, clicks do nothing.
        if (_onPointerClickAction != null)
            _onPointerClickAction();
    }

    //---------------------------------------------------------------
    // IPointerDownHandler

    public virtual void OnPointerDown(PointerEventData pData)
    {
        if (_onPointerDownAction != null)
            _onPointerDownAction();
    }
}
