/*
 * Tracks at most two colour models on screen, each in its own pivot slot, in static state shared
 * across the app. Loaders take a free slot from SelectPivot and register the loaded model with
 * SetModel, which also records its allowed scale range. The queries compare names or unique IDs
 * against both slots. RemoveCharacter unloads and destroys a model, slides any remaining one to
 * centre and re-aims the AR camera with DOTween. SetModelsScale enlarges the models and later
 * restores them.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ModelsHolder : MonoBehaviour
{
    [SerializeField]
    private Transform firstModelPivot;
    [SerializeField]
    private Transform secondModelPivot;

    private static ColorModel firstModel;
    private static ColorModel secondModel;

    private static Tweener cameraTween;

    /// <summary>
    /// Camera presets: only their x and z are used, and the camera keeps its current height.
    /// </summary>
    private static Vector3 CameraPositionSingleModel = new Vector3(0f, 0.13f, -0.7f);
    private static Vector3 CameraPositionTwoModels = new Vector3(0.1f, 0.13f, -0.7f);
    private static Vector3 CameraPositionSingleModelSecondPivot = new Vector3(0.2f, 0.13f, -0.7f);

    public static int MaxModels = 2;

    /// <summary>
    /// Set in Start by the first instance. The static pivot getters dereference it and throw if
    /// they are called before then.
    /// </summary>
    public static ModelsHolder Instance { get; protected set; }

    public static Transform FirstModelPivot { get { return Instance.firstModelPivot; } }
    public static Transform SecondModelPivot { get { return Instance.secondModelPivot; } }
    /// <summary>
    /// Counts slots whose model is not null. Unity's null check also treats a destroyed model as an
    /// empty slot.
    /// </summary>
    public static int ModelsCount
    {
        get
        {
            int modelsCount = 0;
            if (firstModel != null)
            {
                modelsCount++;
            }
            if (secondModel != null)
            {
                modelsCount++;
            }

            return modelsCount;
        }
    }

    #region Public Methods

    void Start()
    {
        Instance = Instance != null ? Instance : this;
    }

    /// <summary>
    /// Check if both slots (Are Bundles) has already allocated and is ready to work with both models
    /// </summary>
    /// <returns></returns>
    public static bool IsCharacterOnScreen()
    {
        return firstModel != null && secondModel != null;
    }

    /// <summary>
    /// Only the text before the first underscore is compared, matching the names trimmed in
    /// SetModel. For example, "bear_page1" matches a model named "bear". The comparison is ordinal,
    /// so case matters.
    /// </summary>
    public static bool IsCharacterOnScreen(string charName)
    {
        string[] splitedFileName = charName.Split('_');

        if ((firstModel != null) && (string.CompareOrdinal(firstModel.name, splitedFileName[0]) == 0)
            || (secondModel != null) && (string.CompareOrdinal(secondModel.name, splitedFileName[0]) == 0))
        {
            UnityEngine.Debug.LogError("Character is on screen.");
            return true;
        }
        else
        {
            UnityEngine.Debug.LogError("Character is not on screen.");
            return false;
        }
    }

    /// <summary>
    /// Check if the character coming from an ARMarker is on screen
    /// </summary>
    /// <param name="marker"></param>
    /// <returns></returns>
    public static bool IsCharacterOnScreen(ARMarker marker)
    {
        // A marker with no matching colour page is reported as on screen.
        var colorPage = Director.Instance.ColorBooksDatabase.GetPageByName(marker.NFTDataName);

        if (colorPage == null)
        {
            Debug.LogWarningFormat("ARMarker doesn't have a color page assigned with name {0}", marker.name);
            return true;
        }

        return IsCharacterOnScreen(colorPage.BundleFilename);
    }

    public static bool IsCharacterOnScreen(ColorPageDefinition colorPage)
    {
        return IsCharacterOnScreen(colorPage.BundleFilename);
    }

    /// <summary>
    /// Check if some of the 2 current loaded models have the same unique model ID
    /// </summary>
    /// <param name="uniqueId"></param>
    /// <returns></returns>
    public static bool IsCharacterWithUniqueIdOnScreen(string uniqueId)
    {
        // Compares against the ColorPageDefinition of each occupied slot; an empty slot never
        // matches.
        if (firstModel != null && firstModel.ColorPageDefinition.UniqueModelId.Equals(uniqueId)
            || secondModel != null && secondModel.ColorPageDefinition.UniqueModelId.Equals(uniqueId))
            return true;

        return false;
    }

    /// <summary>
    /// Get the number of character models on screen
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public static ColorModel GetCharacter(int number)
    {
        // Slots are numbered from 1; any other number gives null.
        switch (number)
        {
            case 1: return firstModel;
            case 2: return secondModel;
            default: return null;
        }
    }

    /// <summary>
    /// Select one pivot on the position set
    /// </summary>
    /// <returns></returns>
    public static Transform SelectPivot()
    {
        // The first slot is filled before the second. Null means both slots are taken.
        if (firstModel == null)
            return FirstModelPivot;
        else if (secondModel == null)
            return SecondModelPivot;

        return null;
    }

    /// <summary>
    /// Set a model on pivot
    /// </summary>
    /// <param name="pivot">Transform</param>
    /// <param name="model">Transform model</param>
    public static void SetModel(Transform pivot, ColorModel model)
    {
        // Frees memory held by earlier models before registering the new one. UnloadUnusedAssets
        // runs asynchronously.
        GC.Collect();
        Resources.UnloadUnusedAssets();

        if (pivot == FirstModelPivot)
        {
            firstModel = model;
            // Trims the name at the first underscore so that IsCharacterOnScreen can match it
            // against bundle names.
            firstModel.name = firstModel.name.Split('_')[0];
            // The range is half to twice the scale at placement, so a model placed at 0.4 is kept
            // between 0.2 and 0.8 by SetModelsScale.
            activeModel1MinScale = firstModel.transform.localScale.x * 0.5f;
            activeModel1MaxScale = firstModel.transform.localScale.x * 2f;
            FirstModelPivot.localPosition = new Vector3(0, 0, 0);
        }
        else
        {
            if (pivot == SecondModelPivot)
            {
                secondModel = model;
                secondModel.name = secondModel.name.Split('_')[0];
            }
            activeModel2MinScale = secondModel.transform.localScale.x * 0.5f;
            activeModel2MaxScale = secondModel.transform.localScale.x * 2f;
            // The second pivot sits 0.15 to the right of the first, which is at its origin.
            SecondModelPivot.localPosition = new Vector3(0.15f, 0, 0);
        }
    }

    /// <summary>
    /// The second slot is removed first. With it gone, UpdateModelsPositions slides the first model
    /// to centre before that model is removed too.
    /// </summary>
    public static void CleanModels()
    {
        RemoveCharacter(secondModel);
        RemoveCharacter(firstModel);
    }

    /// <summary>
    /// Unload the colorModel with its bundle
    /// </summary>
    /// <param name="number"></param>
    public static void RemoveCharacter(int number)
    {
        RemoveCharacter(GetCharacter(number));
    }

    public static void RemoveCharacter(ColorModel model)
    {
        if (model == null)
        {
            return;
        }
        ResetTrackedObject(model.ColorModelId);

        // The event fires before unloading and destroying, so listeners still receive a live
        // model.
        GameEventManager.Emit(GameEventType.ModelRemoved, model);
        UnityEngine.Debug.Log(" model removed = " + model.ColorModelId);

        Director.ColorModelManager.UnloadColorModel(model);

        // DestroyImmediate takes effect at once, so the null checks in UpdateModelsPositions and
        // ResetCameraPosition already see this slot as empty. Destroy would only act at the end of
        // the frame.
        UnityEngine.Object.DestroyImmediate(model.gameObject);

        UpdateModelsPositions();

        ResetCameraPosition();

        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Change the second model position when the first model is unloaded
    /// </summary>
    public static void UpdateModelsPositions()
    {
        // A lone remaining model slides to its pivot's centre over half a second. With two models
        // or none, nothing moves.
        if (firstModel != null && secondModel == null)
        {
            firstModel.transform.DOLocalMove(Vector3.zero, 0.5f);
        }
        else if (firstModel == null && secondModel != null)
        {
            secondModel.transform.DOLocalMove(Vector3.zero, 0.5f);
        }
    }

    /// <summary>
    /// Look up the TrackedObject that matches the bundle name
    /// </summary>
    /// <param name="bundleName"></param>
    private static void ResetTrackedObject(string bundleName)
    {
        List<ARKeepTrackedObject> arKeepTrackedObjects = ARManager.Instance.TrackedObjects;
        for (int i = 0; i < arKeepTrackedObjects.Count; i++)
        {
            ARKeepTrackedObject trackedObject = arKeepTrackedObjects[i];
            if (trackedObject.name.Equals(bundleName))
            {
            }
        }
    }

    /// <summary>
    /// Per slot, the scale before SetModelsScale enlarged the model; the scaleStart fields hold the
    /// scale right after.
    /// </summary>
    private static Vector3 lastScale1;
    private static Vector3 lastScale2;

    private static Vector3 scaleStart1;
    private static Vector3 scaleStart2;

    /// <summary>
    /// Filled by SetModel and read by SetModelsScale to clamp each slot's scale.
    /// </summary>
    private static float activeModel1MinScale;
    private static float activeModel1MaxScale;
    private static float activeModel2MinScale;
    private static float activeModel2MaxScale;

    #region Camera position
    /// <summary>
    /// Set the camera on center view
    /// </summary>
    public static void ResetCameraPosition(bool immediate = false)
    {
        Utils.ChangeARCameraOrientation(immediate);
        // immediate only removes the tween's duration; the 0.5 s start delay still applies.
        float moveTime = immediate ? 0 : 0.5f;

        Vector3 cameraPositionToSet;

        // Two models use the two-model preset. Otherwise the centred preset is used when the
        // second pivot has no children, and the preset shifted toward the second pivot when it
        // does.
        if (ModelsCount == 2)
        {
            cameraPositionToSet = CameraPositionTwoModels;
        }
        else if (ModelsCount != 2 && SecondModelPivot.childCount == 0)
        {
            cameraPositionToSet = CameraPositionSingleModel;
        }
        else
        {
            cameraPositionToSet = CameraPositionSingleModelSecondPivot;
        }

        var cameraTransform = Director.ARCamera.transform;
        var lastCamPos = cameraTransform.localPosition;

        Vector3 cameraTargetPosition = new Vector3(cameraPositionToSet.x, lastCamPos.y, cameraPositionToSet.z);

        // A running camera tween is rewound to its start and killed first, so two tweens never
        // drive the camera at once.
        if (cameraTween != null && cameraTween.IsActive())
        {
            cameraTween.Rewind();
            cameraTween.Kill();
        }

        cameraTween = cameraTransform.DOLocalMove(cameraTargetPosition, moveTime).SetDelay(0.5f);
    }

    /// <summary>
    /// Scale the models when its comming back from popup.
    /// </summary>
    /// <param name="upscale"></param>
    public static void SetModelsScale(bool upscale)
    {
        // Upscaling stores each model's current scale, multiplies it by 1.75, caps it at the slot
        // maximum and remembers the result. Downscaling restores the stored scale plus any change
        // made while enlarged, clamped to the range. For example, a model stored at 0.4, enlarged
        // to 0.7 and pinched to 0.75 returns to 0.45.
        if (upscale)
        {
            if (firstModel != null)
            {
                lastScale1 = firstModel.transform.localScale;
                firstModel.transform.localScale *= 1.75f;
                if (firstModel.transform.localScale.x > activeModel1MaxScale)
                    firstModel.transform.localScale = Vector3.one * activeModel1MaxScale;

                scaleStart1 = firstModel.transform.localScale;
            }

            if (secondModel != null)
            {
                lastScale2 = secondModel.transform.localScale;
                secondModel.transform.localScale *= 1.75f;
                if (secondModel.transform.localScale.x > activeModel2MaxScale)
                    secondModel.transform.localScale = Vector3.one * activeModel2MaxScale;

                scaleStart2 = secondModel.transform.localScale;
            }
        }
        else
        {
            if (firstModel != null)
            {
                var diff = firstModel.transform.localScale - scaleStart1;

                firstModel.transform.localScale = lastScale1 + diff;
                
                if (firstModel.transform.localScale.x < activeModel1MinScale)
                    firstModel.transform.localScale = Vector3.one * activeModel1MinScale;
                else if (firstModel.transform.localScale.x > activeModel1MaxScale)
                    firstModel.transform.localScale = Vector3.one * activeModel1MaxScale;
            }

            if (secondModel != null)
            {
                var diff = secondModel.transform.localScale - scaleStart2;

                secondModel.transform.localScale = lastScale2 + diff;

                if (secondModel.transform.localScale.x < activeModel2MinScale)
                    secondModel.transform.localScale = Vector3.one * activeModel2MinScale;
                else if (secondModel.transform.localScale.x > activeModel2MaxScale)
                    secondModel.transform.localScale = Vector3.one * activeModel2MaxScale;
            }
        }
    }
    #endregion
    #endregion
}
