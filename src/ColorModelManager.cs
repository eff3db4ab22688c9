/*
 * Loads coloring models from asset bundles through BundleManager and records the bundle names it
 * loaded so that they can be unloaded together. A single load runs LoadBundle as a coroutine and
 * hands the result to OnBundleLoaded. That step instantiates the prefab, names it after the
 * bundle, requires a ColorModel component and re-resolves each material's shader by name.
 * PreloadModels loads every page bundle of a book in sequence without instantiating anything.
 * UnloadAllColorModels walks the recorded names and then empties the list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ColorModelManager : MonoBehaviour 
{
    #region Private properties

    /// <summary>
    /// Set in Start, so the instance is null for any caller that runs before this component starts;
    /// a second manager keeps the first one as the instance.
    /// </summary>
    private static ColorModelManager instance;
    private ColorBookDefinition currentPreloadedBook;
    private List<string> modelsLoaded = new List<string>();

    #endregion

    #region Public properties

    public static ColorModelManager Instance
    {
        get
        {
            return instance;
        }
    }

    #endregion

    #region Unity lifecycle

    void Start()
    {
        instance = instance ?? this;
    }

    #endregion

    #region Public API

    public bool DoesModelBundleExists(string name)
    {
        return BundleManager.Instance.DoesBundleExists(name);
    }

    public bool DoesModelBundleExists(ColorPageDefinition colorPage)
    {
        return BundleManager.Instance.DoesBundleExists(colorPage.BundleFilename);
    }

    public void LoadColorModel(string name, Action<ColorModel> onModelLoaded, Action onModelStartsLoading = null, Action<float> onProgress = null)
    {
        // Each load keeps its own callback, so overlapping loads each reach their own caller.
        StartCoroutine(BundleManager.Instance.LoadBundle(name, (bundle) => { OnBundleLoaded(bundle, name, onModelLoaded); }, onModelStartsLoading, onProgress, null));
    }

    public void LoadColorModel(ColorPageDefinition colorPage, Action<ColorModel> onModelLoaded, Action onModelStartsLoading = null, Action<float> onProgress = null)
    {
        LoadColorModel(colorPage.BundleFilename, onModelLoaded, onModelStartsLoading, onProgress);
    }

    /// <summary>
    /// Coroutine: each page bundle finishes loading before the next one starts, and onModelsLoaded
    /// runs only after the last page. onProgress is not passed on.
    /// </summary>
    public IEnumerator PreloadModels(ColorBookDefinition colorBook, Action onModelsLoaded = null, Action<float> onProgress = null)
    {
        currentPreloadedBook = colorBook;

        var pages = colorBook.ColorPages;
        for(int i = 0; i < pages.Count; i++)
        {
            // Declared inside the loop, so each callback captures its own page's name instead of
            // the last one.
            string bundleName = pages[i].BundleFilename;
            // The name is recorded on completion whatever the loaded object is, so
            // UnloadAllColorModels covers preloaded bundles too.
            yield return StartCoroutine(BundleManager.Instance.LoadBundle(bundleName, (o) => { modelsLoaded.Add(bundleName); }, null, null, null));
        }

        if (onModelsLoaded != null)
            onModelsLoaded();
    }

    private void OnBundleLoaded(UnityEngine.Object bundle, string bundleName, Action<ColorModel> onModelLoaded)
    {
        // A failed load reports null to the caller and records nothing.
        if (bundle == null)
        {
            if (onModelLoaded != null)
                onModelLoaded(null);

            return;
        }

        GameObject go = Instantiate(bundle) as GameObject;
        // The instance is named after the bundle, because UnloadColorModel(ColorModel) unloads by
        // the GameObject's name.
        go.name = bundleName;

        ColorModel model = go.GetComponent<ColorModel>();



        // A bundle without a ColorModel component has its instance destroyed, and the load fails
        // with an exception instead of calling back.
        if (model == null)
        {
            Destroy(go);
            throw new Exception("Loaded bundle doesn't have a color model");
        }

        var renderers = model.GetComponentsInChildren(typeof(Renderer), true);
        for (int i = 0; i < renderers.Length; i++)
        {
            // Reading Renderer.materials gives this renderer its own material instances, so the
            // shader swap does not touch shared materials.
            var materials = (renderers[i].GetComponent<Renderer>()).materials;
            foreach (var modelsMat in materials)
            {
                var shader = modelsMat.shader;
                // Each shader is replaced with the shader that Shader.Find returns for the same
                // name; when none is found, a message is logged.
                modelsMat.shader = Shader.Find(shader.name);
                if (modelsMat.shader == null)
                {
                    Debug.Log("Shader with the name " + shader.name + " not found. Check if shader exists in the project...");
                }
            }
        }
        // Records the bundle name, as PreloadModels does, so UnloadAllColorModels can unload it.
        Extended.AddUnique(modelsLoaded, bundleName);

        if (onModelLoaded != null)
            onModelLoaded(model);
    }

    public void UnloadColorModel(string name)
    {
        BundleManager.Instance.UnloadBundle(name);
    }

    public void UnloadColorModel(ColorPageDefinition colorPage)
    {
        UnloadColorModel(colorPage.BundleFilename);
    }

    /// <summary>
    /// Relies on the GameObject name that OnBundleLoaded set, so renaming the instance breaks the
    /// lookup.
    /// </summary>
    public void UnloadColorModel(ColorModel colorModel)
    {
        UnloadColorModel(colorModel.name);
    }

    /// <summary>
    /// Unloads by recorded name and then clears the list, so a second call does nothing.
    /// </summary>
    public void UnloadAllColorModels()
    {
        for (int i = 0; i < modelsLoaded.Count; i++ )
            UnloadColorModel(modelsLoaded[i]);

        modelsLoaded.Clear();
    }

    #endregion
}
