/*
 * Fires one of two inspector-assigned UnityEvents when the screen switches between portrait and
 * landscape. It listens to DeviceManager only while enabled, maps the four screen orientations
 * onto two values and invokes an event only when that value changes.
 */
using UnityEngine;
using UnityEngine.Events;

public class OrientationListener : MonoBehaviour
{
    [SerializeField]
    private UnityEvent onLandscape;
    [SerializeField]
    private UnityEvent onPortrait;

    /// <summary>
    /// Starts as Portrait, so a first portrait report fires nothing.
    /// </summary>
    private Orientation CurrentOrientation = Orientation.Portrait;

    public enum Orientation
    {
        Landscape,
        Portrait
    }

    private void OnEnable()
    {
        // Subscribing on enable and unsubscribing on disable keep callbacks from reaching a
        // disabled or destroyed listener.
        DeviceManager.OnScreenOrientationChange += HandleScreenOrientationChange;
    }

    private void OnDisable()
    {
        DeviceManager.OnScreenOrientationChange -= HandleScreenOrientationChange;
    }

    private void HandleOnResolutionChange(Vector2 resolution)
    {
        // A square resolution matches neither branch and leaves the orientation unchanged.
        if (resolution.x > resolution.y)
        {
            InvokeEvent(Orientation.Landscape);
        }
        else if (resolution.x < resolution.y)
        {
            InvokeEvent(Orientation.Portrait);
        }
    }

    private void HandleScreenOrientationChange(ScreenOrientation currentOrientation)
    {
        // Any other value, such as AutoRotation, is ignored.
        if (currentOrientation == ScreenOrientation.Portrait
            || currentOrientation == ScreenOrientation.PortraitUpsideDown)
        {
            InvokeEvent(Orientation.Portrait);
        }
        else if (currentOrientation == ScreenOrientation.LandscapeLeft
            || currentOrientation == ScreenOrientation.LandscapeRight)
        {
            InvokeEvent(Orientation.Landscape);
        }
    }

    private void InvokeEvent(Orientation orientation)
    {
        // Repeated reports that map to the same value, such as LandscapeLeft followed by
        // LandscapeRight, fire nothing.
        if (orientation == CurrentOrientation)
        {
            return;
        }

        CurrentOrientation = orientation;
        switch (CurrentOrientation)
        {
            case Orientation.Landscape:
                if (onLandscape != null)
                {
                    onLandscape.Invoke();
                }

                break;
            case Orientation.Portrait:
                if (onPortrait != null)
                {
                    onPortrait.Invoke();
                }

                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }
}
