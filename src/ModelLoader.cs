using UnityEngine;

public class ModelLoader : MonoBehaviour
{
    private static float modelScale = 0.003f;

    private static ModelLoader instance;
    
    #region Public Properties
    public static ModelLoader Instance { get { return instance; } }
    #endregion

    BundleLoader bundleLoader;

    bool checkBundlesToLoad;

    Texture2D texture;
    
    ModelSetter canvasGizmo;
    #region Public Methods

    void Awake ()
    {
        instance = instance != null ? instance : this;

        bundleLoader = gameObject.AddComponent<BundleLoader>();
        canvasGizmo = FindObjectOfType<ModelSetter>();
    }

    /// <summary>
    /// Method that start the load for localy-stored models
    /// </summary>
    /// <param name="name">Name of the bundle</param>
    public void LoadModel(string name)// starting function
    {
        StartCoroutine(AddModel(name));
    }

    public void LoadModel(string name, Texture2D texture) // starting function
    {
        StartCoroutine(AddModel(name, texture));
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Allow to load a model from localy stored by passing a texture
    /// </summary>
    /// <param name="name">Bundle name</param>
    /// <param name="texturePrev">Texture2D</param>
    /// <returns></returns>
    System.Collections.IEnumerator AddModel(string name, Texture2D texturePrev = null)
    {
        Transform pivot =  ModelsHolder.SelectPivot();
        yield return new WaitForSeconds(0.2f);
        
        texture = texturePrev == null ? Utils.GetCharacterTextureFromButton(name) : texturePrev;

        if (texture != null)
        {
            checkBundlesToLoad = bundleLoader.LoadBundle(name, pivot.gameObject, true, texture);
            if (checkBundlesToLoad)
            {
                GameObject go = pivot.transform.GetChild(0).gameObject;
                Utils.SetLayerRecursively(go, pivot.gameObject.layer);
                canvasGizmo.Init(go, texture);
                Utils.AddScannedCharacterToCanvas(name, texture, pivot.gameObject);
                Utils.ChangeARCamera(false);
            }
        }
    }
    #endregion
}
