using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ColorModelManager : MonoBehaviour 
{
    #region Private properties

    private static ColorModelManager instance;
    private ColorBookDefinition currentPreloadedBook;
    private Action<ColorModel> onModelLoaded;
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
        // The first instance to start stays the singleton; later ones do not replace it.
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
        // Only one callback is kept, so starting a second load before the first finishes sends
        // both results to the newer callback.
        this.onModelLoaded = onModelLoaded;
        StartCoroutine(BundleManager.Instance.LoadBundle(name, OnBundleLoaded, onModelStartsLoading, onProgress, null));
    }

    public void LoadColorModel(ColorPageDefinition colorPage, Action<ColorModel> onModelLoaded, Action onModelStartsLoading = null, Action<float> onProgress = null)
    {
        LoadColorModel(colorPage.BundleFilename, onModelLoaded, onModelStartsLoading, onProgress);
    }

    public IEnumerator PreloadModels(ColorBookDefinition colorBook, Action onModelsLoaded = null, Action<float> onProgress = null)
    {
        currentPreloadedBook = colorBook;

        var pages = colorBook.ColorPages;
        for(int i = 0; i < pages.Count; i++)
        {
            string bundleName = pages[i].BundleFilename;
            // Bundles load one after another; the name is added only if the bundle's load callback
            // runs.
            yield return StartCoroutine(BundleManager.Instance.LoadBundle(bundleName, (o) => { modelsLoaded.Add(bundleName); }, null, null, null));
        }

        if (onModelsLoaded != null)
            onModelsLoaded();
    }

    private void OnBundleLoaded(UnityEngine.Object bundle)
    {
        if (bundle == null)
        {
            if (onModelLoaded != null)
                onModelLoaded(null);

            return;
        }

        // The clone is renamed to the bundle name because UnloadColorModel(ColorModel) unloads by
        // the object's name.
        GameObject go = Instantiate(bundle) as GameObject;
        go.name = bundle.name;

        ColorModel model = go.GetComponent<ColorModel>();



        // An object without a ColorModel is destroyed before throwing, so no stray copy stays in
        // the scene.
        if (model == null)
        {
            Destroy(go);
            throw new Exception("Loaded bundle doesn't have a color model");
        }

        // Includes inactive children. Each shader is looked up again by name from the shaders
        // available at run time; a null result is only logged.
        var renderers = model.GetComponentsInChildren(typeof(Renderer), true);
        for (int i = 0; i < renderers.Length; i++)
        {
            var materials = (renderers[i].GetComponent<Renderer>()).materials;
            foreach (var modelsMat in materials)
            {
                var shader = modelsMat.shader;
                modelsMat.shader = Shader.Find(shader.name);
                if (modelsMat.shader == null)
                {
                    Debug.Log("Shader with the name " + shader.name + " not found. Check if shader exists in the project...");
                }
            }
        }
        // Records the model id, while PreloadModels records bundle file names, so this list can
        // hold both kinds of name.
        Extended.AddUnique(modelsLoaded, model.ColorModelId);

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

    public void UnloadColorModel(ColorModel colorModel)
    {
        UnloadColorModel(colorModel.name);
    }

    public void UnloadAllColorModels()
    {
        for (int i = 0; i < modelsLoaded.Count; i++ )
            UnloadColorModel(modelsLoaded[i]);

        modelsLoaded.Clear();
    }

    #endregion
}
