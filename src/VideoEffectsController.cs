/*
 * Switches a camera image effect by integer index across a list of cameras. Activate records the
 * previous index; then, for every camera, it asks ApplyEffect for the component matching the old
 * index and disables it, then for the new index and enables it. ApplyEffect maps indexes to
 * components already on each camera. Indexes 7 to 12 share one RetroPixel component and write its
 * settings before returning it. Index 0 and any unknown index mean no effect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using AlpacaSound;

public class VideoEffectsController : MonoBehaviour
{
    [SerializeField]
    List<GameObject> CamerasList;

    public int ActualEffect
    {
        get;
        set;
    }

    int previousEffect;

    [SerializeField]
    Color gbColor;

    void Start()
    {
        // Starting at 0 means the first Activate has nothing to disable.
        ActualEffect = 0;
    }

    public void Activate(int type)
    {
        previousEffect = ActualEffect;
        ActualEffect = type;

        foreach (GameObject tmpCamera in CamerasList)
        {
            // Disabling comes before enabling so that, when old and new indexes share RetroPixel,
            // the new settings win. For 7 then 9, RetroPixel is configured for 7 and disabled,
            // then reconfigured for 9 and enabled, ending enabled with the settings for 9.
            Component effect = ApplyEffect(previousEffect, tmpCamera);
            // A null result, from index 0, an unknown index, or a camera lacking the component for
            // indexes 1 to 6 or 13, leaves that camera unchanged.
            if (effect != null)
                (effect as Behaviour).enabled = false;

            effect = ApplyEffect(ActualEffect, tmpCamera);
            if (effect != null)
                (effect as Behaviour).enabled = true;
        }
    }

    private Component ApplyEffect(int type, GameObject camera)
    {
        switch (type)
        {
            case 0:
                return null;
            case 1:
                return camera.GetComponent<Grayscale>();
            case 2:
                return camera.GetComponent<SepiaTone>();
            case 3:
                return camera.GetComponent<MotionBlur>();
            case 4:
                return camera.GetComponent<NoiseAndGrain>();
            case 5:
                return camera.GetComponent<VignetteAndChromaticAberration>();
            case 6:
                return camera.GetComponent<Fisheye>();
            case 7:
                // Indexes 7 to 12 require a RetroPixel on every camera in the list, since they
                // write its colour count and resolution directly.
                camera.GetComponent<RetroPixel>().numColors = 2;
                camera.GetComponent<RetroPixel>().horizontalResolution = 100;
                camera.GetComponent<RetroPixel>().verticalResolution = 100;
                camera.GetComponent<RetroPixel>().color1 = Color.white;  //Color blanco
                return camera.GetComponent<RetroPixel>();
            case 8:
                camera.GetComponent<RetroPixel>().numColors = 2;
                camera.GetComponent<RetroPixel>().horizontalResolution = 2048;
                camera.GetComponent<RetroPixel>().verticalResolution = 2048;
                camera.GetComponent<RetroPixel>().color1 = Color.white;  //Color blanco
                return camera.GetComponent<RetroPixel>();
            case 9:
                camera.GetComponent<RetroPixel>().numColors = 2;
                camera.GetComponent<RetroPixel>().horizontalResolution = 100;
                camera.GetComponent<RetroPixel>().verticalResolution = 100;
                camera.GetComponent<RetroPixel>().color1 = gbColor;  //Color gameboy
                return camera.GetComponent<RetroPixel>();
            case 10:
                camera.GetComponent<RetroPixel>().numColors = 2;
                camera.GetComponent<RetroPixel>().horizontalResolution = 2048;
                camera.GetComponent<RetroPixel>().verticalResolution = 2048;
                // Only index 10 sets color0, so after index 10 the black color0 stays in place for
                // the other RetroPixel indexes.
                camera.GetComponent<RetroPixel>().color0 = Color.black;
                camera.GetComponent<RetroPixel>().color1 = gbColor;  //Color gameboy
                return camera.GetComponent<RetroPixel>();
            case 11:
                camera.GetComponent<RetroPixel>().numColors = 8;
                camera.GetComponent<RetroPixel>().horizontalResolution = 100;
                camera.GetComponent<RetroPixel>().verticalResolution = 100;
                camera.GetComponent<RetroPixel>().color1 = Color.white;  //Color blanco
                return camera.GetComponent<RetroPixel>();
            case 12:
                camera.GetComponent<RetroPixel>().numColors = 8;
                camera.GetComponent<RetroPixel>().horizontalResolution = 2048;
                camera.GetComponent<RetroPixel>().verticalResolution = 2048;
                camera.GetComponent<RetroPixel>().color1 = Color.white;  //Color blanco
                return camera.GetComponent<RetroPixel>();
            case 13:
                return camera.GetComponent<EdgeDetection>();

            default:
                return null;
        }
    }
}
