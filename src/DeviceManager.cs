/*
 * Polls the screen size and orientation every frame and raises static events when they change.
 * Resolution is always checked, but device and screen orientation are tracked only while
 * AllowOrientationChange is true. Baselines come from Start, and the orientation events ignore
 * duplicate subscriptions in the same way as the view-change event.
 */
using UnityEngine;
using System;

public class DeviceManager : MonoBehaviour
{
    public static event Action<Vector2> OnResolutionChange;
    public static bool AllowOrientationChange;
    public static float CheckDelay = 0.25f; 

    /// <summary>
    /// Cleared in OnDestroy; the static state and subscribers remain after this component is gone.
    /// </summary>
    bool isAlive = true;

    private static event Action<DeviceOrientation> onDeviceOrientationChange;
    /// <summary>
    /// Adding first removes the same delegate, so each handler is subscribed at most once.
    /// </summary>
    public static event Action<DeviceOrientation> OnDeviceOrientationChange
    {
        add
        {
            onDeviceOrientationChange -= value;
            onDeviceOrientationChange += value;
        }
        remove
        {
            onDeviceOrientationChange -= value;
        }
    }

    private static event Action<ScreenOrientation> onScreenOrientationChange;
    public static event Action<ScreenOrientation> OnScreenOrientationChange
    {
        add
        {
            onScreenOrientationChange -= value;
            onScreenOrientationChange += value;
        }
        remove
        {
            onScreenOrientationChange -= value;
        }
    }

    [SerializeField]
    private DeviceOrientation simulateOrientation;

    private static Vector2 currentResolution;
    public static Vector2 CurrentResolution { get { return currentResolution; } }

    private static DeviceOrientation currentDeviceOrientation;
    public static DeviceOrientation CurrentDeviceOrientation { get { return currentDeviceOrientation; } }

    private static ScreenOrientation currentScreenOrientation;

    void Start()
    {
        currentResolution = new Vector2(Screen.width, Screen.height);

        currentDeviceOrientation = Input.deviceOrientation;
        currentScreenOrientation = Screen.orientation;
    }

    void Update()
    {
        if (!isAlive)
            return;

        // Both dimensions are compared with the last reported size, so a rotation that swaps width
        // and height also counts as a resolution change.
        if (currentResolution.x != Screen.width ||
            currentResolution.y != Screen.height)
        {
            currentResolution = new Vector2(Screen.width, Screen.height);

            if (OnResolutionChange != null)
                OnResolutionChange(currentResolution);
        }

         // While this is off, the stored orientations are not updated. Turning it on later fires
         // for the accumulated difference: for example, a device that started in portrait and was
         // rotated to landscape while tracking was off raises one landscape event on the next
         // frame.
         if (AllowOrientationChange)
        {
           
            DeviceOrientation deviceOrientation = Input.deviceOrientation;
            ScreenOrientation screenOrientation = Screen.orientation;

            if (currentDeviceOrientation != deviceOrientation)
            {
                currentDeviceOrientation = deviceOrientation;
                if (onDeviceOrientationChange != null)
                    onDeviceOrientationChange(currentDeviceOrientation);
            }

            if (currentScreenOrientation != screenOrientation)
            {
                currentScreenOrientation = screenOrientation;
                if (onScreenOrientationChange != null)
                    onScreenOrientationChange(currentScreenOrientation);
            }  
        }
    }

    /// <summary>
    /// Raises the screen event with the current orientation unconditionally and leaves the stored
    /// orientation unchanged, so the next Update can still fire its own event.
    /// </summary>
    public static void ForceUpdateOrientationChange()
    {
        if (onScreenOrientationChange != null)
            onScreenOrientationChange(Screen.orientation);
    }

    void OnDestroy()
    {
        isAlive = false;
    }
}
